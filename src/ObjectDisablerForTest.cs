/*
 * A test helper that can cap the frame rate at start and toggles objects on each call: either the
 * lens of the first listed object's GunMecanim, or every listed object together with the vignette
 * effect.
 */
using UnityEngine;

public class ObjectDisablerForTest : MonoBehaviour
{
    public GameObject[] objectsToDisable;
    public VignetteCustom vignettePostEffect;
    public bool isNeedDisableLense;
    public bool isNeedLimitFrameRate;
    public int frameLimit = 30;

    void Start()
    {
        if (isNeedLimitFrameRate)
        {
            Application.targetFrameRate = frameLimit;
            // vSync has to be off, or it takes priority over targetFrameRate.
            QualitySettings.vSyncCount = 0;
        }
    }

    public void ChangeObjectsState()
    {
        if(isNeedDisableLense)
        {
            // This needs at least one entry in objectsToDisable, with a GunMecanim in its
            // children.
            var lens = objectsToDisable[0].GetComponentInChildren<GunMecanim>().lens;
            lens.SetActive(!lens.activeSelf);
        }
        else
        {
            foreach (GameObject o in objectsToDisable)
                o.SetActive(!o.activeSelf);
            if (vignettePostEffect)
                vignettePostEffect.enabled = !vignettePostEffect.enabled;          
        }
    }
}
