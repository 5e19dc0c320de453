using System;
using Sfs2X.Entities.Data;

/// <summary>
/// Player row of the friend and player rankings, built on the older PersonalRankingEntry row: it
/// reads one ranking entry from the server and reports a click with the player's id.
/// </summary>
public class RankingPersonalEntryItem : PersonalRankingEntry
{
    /// <summary>
    /// Called with the user id when the row is clicked; the default does nothing.
    /// </summary>
    public Action<int> OnClick = (id) => { };

    /// <summary>
    /// Keys as the event ranking rows read them: id, ranking, rank, avatarId, name, squadName,
    /// score; isOnline and flagId (1-based; the first flag when absent) when the entry carries them.
    /// </summary>
    public void DisplayRankingEntryInfo(SFSObject rankingEntry)
    {
        SetupEntryData(
            rankingEntry.GetInt("id"),
            rankingEntry.ContainsKey("isOnline") && rankingEntry.GetBool("isOnline"),
            rankingEntry.GetInt("ranking"),
            rankingEntry.GetInt("rank"),
            rankingEntry.ContainsKey("flagId") ? rankingEntry.GetInt("flagId") : 1,
            rankingEntry.GetInt("avatarId"),
            rankingEntry.GetUtfString("name"),
            rankingEntry.GetUtfString("squadName"),
            rankingEntry.GetInt("score"));

        // PersonalRankingEntry reports a click through PointerClick; it is passed on to OnClick.
        PointerClick = (id) => OnClick(id);
    }
}
