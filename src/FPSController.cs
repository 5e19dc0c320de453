using UnityEngine;

/// <summary>
/// First-person view of the player: turns FPSmain (yaw and pitch) by the aim input, adds the gun's
/// kick and the zoomed sway to the camera, and shows or hides the gun model.
/// </summary>
public class FPSController : MonoBehaviour
{
    /// <summary>
    /// The view root that turns; the camera is its child.
    /// </summary>
    public GameObject FPSmain;
    public Camera FPSCamera;

    public float sensitivityX = 0.1f;
    public float sensitivityY = 0.1f;
    public float minimumY = -60f;
    public float maximumY = 60f;

    /// <summary>
    /// Set by the gun: unzoomed or zoomed aiming sensitivity.
    /// </summary>
    [HideInInspector] public float sensitivityXMult = 1f;
    [HideInInspector] public float sensitivityYMult = 1f;

    /// <summary>
    /// Set by the gun while zooming: the view sways by the gun's ZoomNoise.
    /// </summary>
    [HideInInspector] public bool Noise;

    /// <summary>
    /// No turning at all (death view, leave dialog, round over).
    /// </summary>
    [HideInInspector] public bool cameraLocked;

    /// <summary>
    /// No aiming by the player (tutorial messages).
    /// </summary>
    [HideInInspector] public bool aimingLocked;

    private Vector2 aimInput;
    private Vector3 forceRotation;
    private Vector3 noiseRotation;
    private Vector3 noiseTarget;
    private float nextNoiseTime;
    private float stunEndTime;
    private bool gunHidden;
    private GunHanddle gunHanddle;

    void Awake()
    {
        gunHanddle = GetComponent<GunHanddle>();

        if (FPSmain == null && IngameComponentGetter.Instance != null)
        {
            FPSmain = IngameComponentGetter.Instance.FPSMain;
        }
        if (FPSCamera == null && FPSmain != null)
        {
            FPSCamera = FPSmain.GetComponentInChildren<Camera>();
        }
    }

    void Update()
    {
        if (!cameraLocked && !aimingLocked && Time.time >= stunEndTime && (aimInput.x != 0f || aimInput.y != 0f))
        {
            Vector3 angles = FPSmain.transform.localEulerAngles;
            float pitch = angles.x > 180f ? angles.x - 360f : angles.x;
            float yaw = angles.y + aimInput.x * sensitivityX * sensitivityXMult;
            pitch = Mathf.Clamp(pitch - aimInput.y * sensitivityY * sensitivityYMult, minimumY, maximumY);
            FPSmain.transform.localRotation = Quaternion.Euler(pitch, yaw, 0f);
        }
        // The input is what moved since the last frame.
        aimInput = Vector2.zero;

        UpdateCameraOffset();
    }

    /// <summary>
    /// Kick and casing roll recover at the gun's KickRecoverySpeed; the sway drifts to a new random
    /// point within the gun's ZoomNoise twice a second.
    /// </summary>
    private void UpdateCameraOffset()
    {
        // The offset turns the camera inside FPSmain, so it needs a camera below FPSmain.
        if (FPSCamera == null || FPSmain == null || FPSCamera.gameObject == FPSmain)
        {
            return;
        }

        float recovery = gunHanddle != null && gunHanddle.CurrentGun != null && gunHanddle.CurrentGun.KickRecoverySpeed > 0f ? gunHanddle.CurrentGun.KickRecoverySpeed : 5f;
        forceRotation = Vector3.Lerp(forceRotation, Vector3.zero, Time.deltaTime * recovery);

        if (Noise && gunHanddle != null && gunHanddle.CurrentGun != null)
        {
            if (Time.time >= nextNoiseTime)
            {
                float noise = gunHanddle.CurrentGun.ZoomNoise;
                noiseTarget = new Vector3(Random.Range(-noise, noise), Random.Range(-noise, noise), 0f);
                nextNoiseTime = Time.time + 0.5f;
            }
        }
        else
        {
            noiseTarget = Vector3.zero;
        }
        noiseRotation = Vector3.Lerp(noiseRotation, noiseTarget, Time.deltaTime * 2f);

        FPSCamera.transform.localRotation = Quaternion.Euler(forceRotation + noiseRotation);
    }

    /// <summary>
    /// Aim input of this frame (a touch drag); zero stops the view.
    /// </summary>
    public void Aim(Vector2 input)
    {
        aimInput = input;
    }

    public void ClearCameraInput()
    {
        aimInput = Vector2.zero;
        forceRotation = Vector3.zero;
        noiseRotation = Vector3.zero;
        noiseTarget = Vector3.zero;
        stunEndTime = 0f;
        if (FPSCamera != null)
        {
            FPSCamera.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Turns the camera by this much at once; it then recovers (kick, casing roll).
    /// </summary>
    public void CameraForceRotation(Vector3 rotation)
    {
        forceRotation += rotation;
    }

    /// <summary>
    /// Ignores aiming for this many seconds.
    /// </summary>
    public void Stun(float seconds)
    {
        stunEndTime = Time.time + seconds;
    }

    public void HideGun()
    {
        gunHidden = true;
        SetGunVisible(false);
    }

    public void ShowGun()
    {
        gunHidden = false;
        SetGunVisible(true);
    }

    /// <summary>
    /// Shows the gun when visible is true, unless HideGun hid it (the zoom hides it this way).
    /// </summary>
    public void HideGun(bool visible)
    {
        SetGunVisible(visible && !gunHidden);
    }

    public void TurnOffThermalVision()
    {
        ThermoVisionController.Instance.TurnOff();
    }

    private void SetGunVisible(bool visible)
    {
        if (gunHanddle == null || gunHanddle.CurrentGun == null)
        {
            return;
        }

        foreach (Renderer gunRenderer in gunHanddle.CurrentGun.GetComponentsInChildren<Renderer>(true))
        {
            gunRenderer.enabled = visible;
        }
    }
}
