/// <summary>
/// In-game currency of a price, as the int CurrencyType fields carry it. Same values as
/// Constants.INGAME_CURRENCY_*.
/// </summary>
public enum CurrencyType
{
    IngameMoney = Constants.INGAME_CURRENCY_MONEY,
    Diamond = Constants.INGAME_CURRENCY_RUBIES,
}
