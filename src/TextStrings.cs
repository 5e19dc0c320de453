/// <summary>
/// Text strings
/// </summary>
public class TextStrings
{
    /// <summary>
    /// Labels are chosen by array index: five rank labels and three type labels.
    /// </summary>
    public static string[] SquadRanks = { "РЯДОВОЙ", "БОЕЦ", "ОФИЦЕР", "ЗАМ. КОМАНДИРА", "КОМАНДИР" };
    public static string[] SquadTypes = { "ОТКРЫТЫЙ", "МОДЕРИРУЕМЫЙ", "ЗАКРЫТЫЙ" };
}
