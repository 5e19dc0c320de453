/// <summary>
/// Shared enumerations for digit formats, graphics setup stages and quality levels, powerup kinds,
/// tutorial stages and UI effects, plus a leaderboard id constant.
/// </summary>
public enum DigitType
{
    eSingleNubmer,
    eIpNumber,
    eTwoNumberWithCharecter,
    eJustDate,
    eCoordinates,
    /// <summary>
    /// Alias sharing eSingleNubmer's value, so both names compare equal and cannot be separate
    /// switch cases.
    /// </summary>
    eOneNumber = eSingleNubmer
}
public static class GPGSIds
{
    public const string leaderboard_who_is_better = "LEADERBOARD_ID_PLACEHOLDER";
}
public enum GraphicControlStage
{
    eOnAwake,
    eOnStart,
    eOnEnable,
}
public enum GraphicsQualityVariants
{
    eLow,
    eMedium,
    eHigh,
}
public enum PowerupType {
	POWERUP_HEALTH,
	POWERUP_ADRENALINE,
	POWERUP_ONESHOT,
	POWERUP_TRACKER,
	POWERUP_ENERGY,
	POWERUP_MONEY,
	POWERUP_DIAMOND
};
public enum TutorialStage {
    IntroMessage1,
    IntroMessage2,
    DetectEnemy,
    UseZoom,
    ZoomIn,
    Shoot,
    PostShootMessage,
    UseTracker,
    UseAdrenaline,
    UseOneshot,
    KillEnemy,
    Finished
}
public enum UIEffectType
{
    eFire
}
