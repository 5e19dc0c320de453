/*
 * Scales a model with a two-finger pinch while ViewingActive is set, clamping it between 1 and 2
 * times its size. ResetZooming tweens it back to scale 1 over 0.25 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class TouchControlModelZooming : MonoBehaviour {
    private static float baseZoomScale = 1f;
    private static float minZoomScale = 1f;
    private static float maxZoomScale = 2f;

    public bool ViewingActive;

    void Update() {
        if (Input.touchCount == 2 && ViewingActive) {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // The change in finger distance since the last frame, positive when the fingers
            // spread.
            float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

            // Normalized by screen height: spreading 108 pixels on a 1080-pixel screen adds 0.1 to
            // the scale.
            this.ChangeModelScale(deltaMagnitudeDiff / Screen.height);
        }
    }

    public void ResetZooming() {
        this.transform.DOScale(Vector3.one * TouchControlModelZooming.baseZoomScale, 0.25f);
    }

    private void ChangeModelScale(float value) {
        // Reads only x and writes a uniform scale, so any non-uniform scale becomes uniform.
        float currentModelScale = this.transform.localScale.x;

        currentModelScale += value;

        currentModelScale = Mathf.Clamp(currentModelScale, TouchControlModelZooming.minZoomScale, TouchControlModelZooming.maxZoomScale);

        this.transform.localScale = Vector3.one * currentModelScale;
    }
}
