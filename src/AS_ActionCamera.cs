using UnityEngine;

/// <summary>
/// The bullet camera (AS_ActionPreset.ActionCam). While an action runs (ActionBullet) its camera
/// shows the shot: it sits where the presets put it or follows an object with CameraOffset, looks at
/// ObjectLookAt or lookAtPosition, eases its field of view to FOVTarget, and slows time. It counts in
/// real time, so slow motion does not stretch the action.
/// </summary>
public class AS_ActionCamera : MonoBehaviour
{
    /// <summary>
    /// Distance from the point that SetPositionDistance keeps.
    /// </summary>
    public float Distance = 3f;

    [HideInInspector] public bool InAction;
    [HideInInspector] public bool Follow;
    [HideInInspector] public bool Detected;
    [HideInInspector] public bool HitTarget;
    [HideInInspector] public GameObject ObjectLookAt;
    [HideInInspector] public GameObject ObjectFollowing;
    [HideInInspector] public Vector3 lookAtPosition;
    [HideInInspector] public Vector3 CameraOffset;
    [HideInInspector] public float FOVTarget = 60f;

    /// <summary>
    /// Share of the way to its place the camera moves each frame (1 jumps there).
    /// </summary>
    [HideInInspector] public float LengthMult = 1f;

    private Camera actionCamera;
    private float defaultFOV = 60f;
    private float actionTimer;
    private Vector3 positionTarget;
    private bool fovSmooth;
    private float fovSpeed = 1f;
    private float timeScaleTarget = 1f;
    private float timeScaleSpeed = 1f;

    void Awake()
    {
        actionCamera = GetComponent<Camera>();
        if (actionCamera)
        {
            defaultFOV = actionCamera.fieldOfView;
            actionCamera.enabled = false;
        }
        FOVTarget = defaultFOV;
        positionTarget = transform.position;
    }

    void Update()
    {
        if (InAction)
        {
            actionTimer -= Time.unscaledDeltaTime;
            if (actionTimer <= 0f)
            {
                EndAction();
                return;
            }
        }

        if (Time.timeScale != timeScaleTarget)
        {
            float timeScale = Mathf.Lerp(Time.timeScale, timeScaleTarget, Time.unscaledDeltaTime * timeScaleSpeed);
            float gap = timeScaleTarget - timeScale;
            Time.timeScale = gap < 0.01f && gap > -0.01f ? timeScaleTarget : timeScale;
        }

        GameObject followed = ObjectFollowing ? ObjectFollowing : ObjectLookAt;
        if (Follow && followed)
        {
            positionTarget = followed.transform.position + CameraOffset;
        }
        transform.position = Vector3.Lerp(transform.position, positionTarget, LengthMult);

        Vector3 lookTarget = ObjectLookAt ? ObjectLookAt.transform.position : lookAtPosition;
        Vector3 lookDirection = lookTarget - transform.position;
        if (lookDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(lookDirection);
        }

        if (actionCamera)
        {
            actionCamera.fieldOfView = fovSmooth ? Mathf.Lerp(actionCamera.fieldOfView, FOVTarget, fovSpeed) : FOVTarget;
        }
    }

    /// <summary>
    /// Shows the action for this many seconds from now.
    /// </summary>
    public void ActionBullet(float time)
    {
        // The camera object must run its Update to end the action and restore time.
        gameObject.SetActive(true);
        InAction = true;
        actionTimer = time;
        if (actionCamera)
        {
            actionCamera.enabled = true;
        }
    }

    /// <summary>
    /// Eases time toward this scale at this rate.
    /// </summary>
    public void Slowmotion(float timeScale, float speed)
    {
        timeScaleTarget = timeScale;
        timeScaleSpeed = speed;
    }

    /// <summary>
    /// Sets this time scale at once; time then eases back to normal at this rate.
    /// </summary>
    public void SlowmotionNow(float timeScale, float speed)
    {
        Time.timeScale = timeScale;
        timeScaleTarget = 1f;
        timeScaleSpeed = speed;
    }

    public void SetPosition(Vector3 position)
    {
        SetPosition(position, false);
    }

    /// <summary>
    /// Moves the camera there; smooth lets it travel at LengthMult, otherwise it jumps.
    /// </summary>
    public void SetPosition(Vector3 position, bool smooth)
    {
        positionTarget = position;
        if (!smooth)
        {
            transform.position = position;
        }
    }

    public void SetPositionDistance(Vector3 point)
    {
        SetPositionDistance(point, false);
    }

    /// <summary>
    /// Places the camera Distance away from the point, on the side it is on now.
    /// </summary>
    public void SetPositionDistance(Vector3 point, bool smooth)
    {
        SetPosition(point + (transform.position - point).normalized * Distance, smooth);
    }

    public void SetFOV(float fov, bool smooth, float speed)
    {
        FOVTarget = fov;
        fovSmooth = smooth;
        fovSpeed = speed;
    }

    public void ResetFOV()
    {
        FOVTarget = defaultFOV;
    }

    private void EndAction()
    {
        InAction = false;
        Follow = false;
        Detected = false;
        HitTarget = false;
        ObjectLookAt = null;
        ObjectFollowing = null;
        LengthMult = 1f;
        timeScaleTarget = 1f;
        Time.timeScale = 1f;
        ResetFOV();
        fovSmooth = false;
        if (actionCamera)
        {
            actionCamera.enabled = false;
        }
    }
}
