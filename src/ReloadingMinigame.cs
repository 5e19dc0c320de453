/*
 * Runs a timing bar for reloading: a slider sweeps from x -100 to 100 over MinigameDuration
 * seconds, and a tap through AttemptReload succeeds if the slider is inside the safe zone. Reset
 * starts a round. Either overload of SetupSafeZoneIndicator sets the zone bounds that
 * AttemptReload compares against.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReloadingMinigame : MonoBehaviour {

    public PlayerHUD playerHUD;

    public Image SafeZoneIndicator;
    public Image ReloadSlider;
    public float MinigameDuration = 1.55f;
    public float SafeZoneWidth = 10f;

    private float timeMinigameStart;

    public float SafeZoneStartFrame;
    public float SafeZoneEndFrame;

    public float safeZoneIndicatorStart;
    public float safeZoneIndicatorEnd;

    private float minigameEndAnimationNormalizedTime;

    [HideInInspector]
    public GunMecanim ReloadingGun;
	
	void Update () {

        // Position is linear in elapsed time; halfway through 1.55 s the slider sits at 0.5 * 200
        // - 100 = 0.
        ReloadSlider.transform.localPosition = new Vector3((Time.time - timeMinigameStart)/MinigameDuration * 200 - 100, 0, 0);

        // Timing out ends the minigame through the HUD without reporting success or failure to the
        // gun.
        if(Time.time - timeMinigameStart > MinigameDuration) { 
            playerHUD.FinishReloadingMinigame();
        }
	}

    public void Reset() {
        timeMinigameStart = Time.time;
        ReloadSlider.transform.localPosition = new Vector3(-100, 0, 0);
        
        // Sets a centered zone twice SafeZoneWidth wide; a width of 10 gives bounds 90..110.
        SetupSafeZoneIndicator(SafeZoneWidth * 2);
    }

    public void SetupSafeZoneIndicator(int safeZoneStartFrame, int safeZoneEndFrame, int minigameEndFrame, float minigameEndNormalizedTime) {
        this.SafeZoneStartFrame = safeZoneStartFrame;
        this.SafeZoneEndFrame = safeZoneEndFrame;

        this.minigameEndAnimationNormalizedTime = minigameEndNormalizedTime;

        // Frames map onto the 200-unit bar. For example, zone frames 10..20 of 40 give width 50,
        // left edge -50 and bounds 50..100.
        float width = (this.SafeZoneEndFrame - this.SafeZoneStartFrame) / (float)minigameEndFrame * 200;
        float posX = (this.SafeZoneStartFrame / (float)minigameEndFrame) * 200 - 100;

        SafeZoneIndicator.transform.localScale = new Vector3(width, 1, 1);
        SafeZoneIndicator.transform.localPosition = new Vector3(posX, 0, 0);

        // The bounds are in the 0..200 space that AttemptReload shifts the slider into before
        // comparing; only the indicator is drawn in -100..100.
        this.safeZoneIndicatorStart = (this.SafeZoneStartFrame / (float)minigameEndFrame) * 200;
        this.safeZoneIndicatorEnd = (this.SafeZoneEndFrame / (float)minigameEndFrame) * 200;
    }

    public void SetupSafeZoneIndicator(float safeZoneWidth) {
        safeZoneIndicatorStart = (100-safeZoneWidth/2);
        safeZoneIndicatorEnd = (100 + safeZoneWidth/2);

        // Only the scale changes here, so the indicator keeps whatever position it already had.
        SafeZoneIndicator.transform.localScale = new Vector3(safeZoneWidth, 1, 1);
    }

    public void AttemptReload() {
        float fillerXPos = ReloadSlider.transform.localPosition.x + 100;

        // Both bounds are inclusive.
        if(fillerXPos >= safeZoneIndicatorStart && fillerXPos <= safeZoneIndicatorEnd) {
            ReloadingGun.ReloadMinigameSuccess();
        } else {
            ReloadingGun.ReloadMinigameFailure();
        }

        playerHUD.FinishReloadingMinigame();
    }
}
