/*
 * Rotates a model with a one-finger drag. Horizontal motion turns it about y, and when
 * CanRotateXAxis is set, vertical motion tilts it within ±25 degrees. The first finger to begin
 * claims the drag, and other fingers are ignored until it ends. With shouldSnapBack set,
 * ResetRotation tweens the model back to its starting rotation three seconds after the last touch,
 * and input stays locked until the tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class TouchControlModelRotator : MonoBehaviour {
    public bool RotationActive = true;
    
    public bool CanRotateXAxis;
    private float xAngleLimit = 25f;

    /// <summary>
    /// A value of -1 means no snap-back is scheduled.
    /// </summary>
    private float snapBackTime = -1;

    /// <summary>
    /// Degrees per second, since the tween is speed-based.
    /// </summary>
    [SerializeField]
    private int snapBackSpeed = 300;

    private Vector3 initRotation;

    [HideInInspector]
    public bool ShouldRotateNormally = false;

    [SerializeField]
    private bool shouldSnapBack = false;

    /// <summary>
    /// A value of -1 means no finger owns the drag.
    /// </summary>
    private int rotatingFingerId = -1;

    private Vector2 curDragPosition = Vector2.zero;
    private Vector2 oldDragPosition = Vector2.zero;

    private Rotator modelRotator;

    private float deltaX;
    private float deltaY;

    private float initDeltaY;
    private bool rotationLocked;

    void Awake() {
        this.initDeltaY = transform.localRotation.eulerAngles.y;
        this.deltaY = this.initDeltaY;

        initRotation = transform.rotation.eulerAngles;

        modelRotator = GetComponent<Rotator>();
    }

    void Update() {
        Vector2 deltaPosition = Vector2.zero;

        if (RotationActive && !this.rotationLocked && Input.touchCount > 0) {
            foreach (Touch touch in Input.touches) {
                if (rotatingFingerId > -1 && touch.fingerId != rotatingFingerId)
                    continue;

                if (shouldSnapBack) {
                    snapBackTime = Time.time + 3.0f;
                }

                // A zero drag position also counts as a start, so a touch already down when
                // tracking resets is picked up without a jump.
                if (touch.phase == TouchPhase.Began || curDragPosition == Vector2.zero) {
                    rotatingFingerId = touch.fingerId;

                    curDragPosition = touch.position;
                    oldDragPosition = curDragPosition;

                    continue;
                } else if (touch.phase == TouchPhase.Ended) {
                    rotatingFingerId = -1;

                    curDragPosition = Vector2.zero;
                    oldDragPosition = Vector2.zero;

                    continue;
                }

                curDragPosition = touch.position;

                deltaPosition = curDragPosition - oldDragPosition;
                oldDragPosition = curDragPosition;

                // Eight pixels per degree: an 80-pixel drag to the right changes yaw by -10
                // degrees.
                this.deltaY -= deltaPosition.x / 8f;

                // Keeps yaw within -360..360 by one wrap per step.
                if (this.deltaY >= 360f) {
                    this.deltaY -= 360f;
                } else if(this.deltaY <= -360f){ 
                    this.deltaY += 360f;
                }

                if(CanRotateXAxis) {
                    this.deltaX += deltaPosition.y / 8f;
                    this.deltaX = Mathf.Clamp(this.deltaX, -xAngleLimit, xAngleLimit);
                }

                transform.localRotation = Quaternion.Euler(new Vector3(this.deltaX, this.deltaY, 0f));
            }
        } else {
            // With no touches, or while inactive or locked, the finger is released, and a
            // scheduled snap-back runs once its time passes.
            this.rotatingFingerId = -1;

            if (snapBackTime > -1 && Time.time >= snapBackTime) {
                this.ResetRotation();
            }
        }
    }

    public void ResetRotation() {
        this.deltaX = 0;
        this.deltaY = this.initDeltaY;

        // Blocks touch input until the tween's OnComplete clears the lock.
        this.rotationLocked = true;

        transform.DORotate(initRotation, snapBackSpeed, RotateMode.Fast).SetSpeedBased().SetEase(Ease.Linear).OnComplete(() => {
            this.rotationLocked = false;
        });

        this.snapBackTime = -1;
    }
}
