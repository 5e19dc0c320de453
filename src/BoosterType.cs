/// <summary>
/// Booster ids as the battle sends them with useBooster. Same values as Constants.BOOSTER_*.
/// </summary>
public enum BoosterType
{
    Adrenaline = Constants.BOOSTER_ADRENALINE,
    OneShot = Constants.BOOSTER_ONESHOT,
    Tracker = Constants.BOOSTER_TRACKER,
}
