using UnityEngine;

/// <summary>
/// Touch input of the player: a dragging finger aims (scaled by the "AimingNoZoom" / "AimingZoom"
/// settings), two fingers pinch the zoom when "TwoFingerZoom" is on, and the HUD's action buttons
/// shoot and zoom through here. The finger on the zoom slider never aims.
/// </summary>
public class FPSInputControllerMobile : MonoBehaviour
{
    /// <summary>
    /// After a respawn, shots are ignored this long, so the tap that respawned does not fire.
    /// </summary>
    public float RespawnInputDelay = 0.5f;

    /// <summary>
    /// Share of the zoom slider a pinch across the full screen height changes.
    /// </summary>
    public float PinchZoomSpeed = 1f;

    /// <summary>
    /// Finger holding the radial zoom slider, or -1 (set by RadialScopeSlider).
    /// </summary>
    [HideInInspector] public int zoomSliderTouchingFingerId = -1;

    private FPSController fpsController;
    private GunHanddle gunHanddle;
    private float respawnTime = -1000f;
    private float aimingZoom;
    private float aimingNoZoom;
    private bool twoFingerZoom;
    private float lastPinchDistance = -1f;

    void Awake()
    {
        fpsController = GetComponent<FPSController>();
        gunHanddle = GetComponent<GunHanddle>();

        aimingZoom = PlayerPrefs.GetFloat("AimingZoom", 1f);
        aimingNoZoom = PlayerPrefs.GetFloat("AimingNoZoom", 1f);
        twoFingerZoom = PlayerPrefs.GetInt("TwoFingerZoom", 0) == 1;
    }

    void Update()
    {
        Touch[] touches = Input.touches;

        int aimingTouches = 0;
        Touch first = new Touch();
        Touch second = new Touch();
        foreach (Touch touch in touches)
        {
            if (touch.fingerId == zoomSliderTouchingFingerId)
            {
                continue;
            }
            if (aimingTouches == 0)
            {
                first = touch;
            }
            else if (aimingTouches == 1)
            {
                second = touch;
            }
            aimingTouches++;
        }

        if (aimingTouches >= 2 && twoFingerZoom && IsZooming())
        {
            PinchZoom(first, second);
            return;
        }
        lastPinchDistance = -1f;

        if (aimingTouches == 0 || fpsController.aimingLocked || first.phase != TouchPhase.Moved)
        {
            return;
        }

        float sensitivity = IsZooming() ? aimingZoom : aimingNoZoom;
        fpsController.Aim(new Vector2(first.deltaPosition.x * sensitivity, first.deltaPosition.y * sensitivity));
    }

    private void PinchZoom(Touch first, Touch second)
    {
        float distance = (first.position - second.position).magnitude;
        if (lastPinchDistance >= 0f)
        {
            float amount = (distance - lastPinchDistance) / Screen.height * PinchZoomSpeed;
            if (PlayerHUD.Instance.VerticalZoomSliderOn)
            {
                IngameComponentGetter.Instance.VerticalZoomSlider.value += amount;
            }
            else
            {
                IngameComponentGetter.Instance.ScopeSlider.ChangeZoomValue(amount);
            }
        }
        lastPinchDistance = distance;
    }

    public void DoShoot()
    {
        if (Time.time < respawnTime + RespawnInputDelay)
        {
            return;
        }

        gunHanddle.Shoot();
    }

    public void DoZoom()
    {
        gunHanddle.Zoom();
    }

    public bool IsZooming()
    {
        return gunHanddle.CurrentGun.Zooming;
    }

    public void MarkRespawnTime()
    {
        respawnTime = Time.time;
    }

    public bool IsAimingLocked()
    {
        return fpsController.aimingLocked;
    }
}
