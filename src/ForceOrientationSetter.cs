/*
 * On Awake, applies the chosen orientation to the Screen and limits autorotation to match it:
 * AutoRotation allows all four directions, Portrait both portrait directions, and LandscapeLeft
 * both landscape sides. Any other value leaves the screen settings as they were.
 */
using UnityEngine;

public class ForceOrientationSetter : MonoBehaviour
{
    public ScreenOrientation orientationToSet = ScreenOrientation.AutoRotation;

    void Awake()
    {
        if (orientationToSet == ScreenOrientation.AutoRotation)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else if (orientationToSet == ScreenOrientation.Portrait)
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else if (orientationToSet == ScreenOrientation.LandscapeLeft)
        {
            // Both landscape sides stay allowed, so the device can still flip to LandscapeRight.
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
