/*
 * Drives a quarter-circle zoom slider from touch or from step changes, keeping the result in value
 * between 0 and 1 and notifying the HUD on each change. Update claims one finger for the slider
 * and publishes its id to the mobile input controller; ClearTouchSliderInput releases the claim
 * and resets that id to -1.
 */
using UnityEngine;

public class RadialScopeSlider : MonoBehaviour
{
    public GameObject sliderHandleContainer;
    public GameObject sliderHandle;
    public PlayerHUD playerHUD;

    public float value;

    private UnityEngine.UI.GraphicRaycaster ray;
    private bool isPointerDown;

    /// <summary>
    /// -1 means no finger owns the slider.
    /// </summary>
    private int sliderFingerId = -1;
    private bool touchActivated = false;
    FPSInputControllerMobile mobileController;

    void Awake()
    {
        mobileController = FindObjectOfType<FPSInputControllerMobile>();
        ray = GetComponentInParent<UnityEngine.UI.GraphicRaycaster>();
    }

    void Update()
    {
        if (mobileController.IsAimingLocked())
            return;

        bool hasActiveTouch = false;
        foreach (Touch touch in Input.touches)
        {
            Vector2 mousePosition = touch.position;

            RectTransform rect = (RectTransform) sliderHandle.transform;
            float width = rect.rect.width;
            float height = rect.rect.height;
            // A touch counts if it lies within 1.75 handle widths and heights of the handle, or if
            // it is the finger already tracking the slider, since && binds tighter than ||.
            if (mousePosition.x >= sliderHandle.transform.position.x - width * 1.75f
                && mousePosition.x <= sliderHandle.transform.position.x + width * 1.75f
                && mousePosition.y >= sliderHandle.transform.position.y - height * 1.75f
                && mousePosition.y <= sliderHandle.transform.position.y + height * 1.75f
                || touchActivated && touch.fingerId == sliderFingerId)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    ClearTouchSliderInput();
                    break;
                }

                if (!touchActivated)
                {
                    touchActivated = true;
                    sliderFingerId = touch.fingerId;
                }

                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, mousePosition, ray.eventCamera, out localPos);


                // Finding the angle there
                float angle = Mathf.Atan2(-localPos.y, localPos.x) * 180 / Mathf.PI + 180;
                // The angle runs from 0 to 360. Only the quadrant giving 0 to 0.25 varies: for
                // example, local point (-1, 1) gives 45 degrees, 0.125, handle 45 and value
                // (45-15.5)/74.5, about 0.40.
                float normalizedValue = angle / 360;

                // Values from 0.75 up snap to the minimum and values from 0.25 to 0.75 snap to the
                // maximum, so dragging past either end pins the handle there.
                if (normalizedValue >= 0.75f)
                    normalizedValue = 0f;
                else if (normalizedValue >= 0.25f)
                    normalizedValue = 0.25f;


                float scaledVal = normalizedValue / 0.25f;
                float handlePos = scaledVal * 90;

                float minPos = 15.5f;
                // The handle cannot rotate below 15.5, which maps to value 0; 90 maps to 1.
                if (handlePos <= minPos)
                    handlePos = minPos;

                float minPosMaxPosDif = 90 - minPos;
                sliderHandleContainer.transform.localRotation = Quaternion.Euler(0, 0, 90 + handlePos);
                value = (handlePos - minPos) / minPosMaxPosDif;
                playerHUD.OnZoom();

                mobileController.zoomSliderTouchingFingerId = sliderFingerId;

                if (touch.fingerId == sliderFingerId)
                {
                    hasActiveTouch = true;
                    break;
                }
            }
        }

        // Clears the claim when the tracked finger is absent or lifted.
        if (!hasActiveTouch)
            ClearTouchSliderInput();
    }

    public void ChangeZoomValue(float amount)
    {
        value += amount;
        if (value < 0)
            value = 0;
        if (value > 1)
            value = 1;

        float minPos = 15.5f;
        float minPosMaxPosDif = 90 - minPos;

        // This is the inverse of the touch mapping: value 0.5 gives 0.5*74.5+15.5 = 52.75, a
        // rotation of 142.75.
        float handlePos = value * minPosMaxPosDif + minPos;
        sliderHandleContainer.transform.localRotation = Quaternion.Euler(0, 0, 90 + handlePos);
        playerHUD.OnZoom();
    }

    void ClearTouchSliderInput()
    {
        touchActivated = false;
        sliderFingerId = -1;
        mobileController.zoomSliderTouchingFingerId = -1;
    }

    void OnDisable()
    {
        ClearTouchSliderInput();
    }
}
