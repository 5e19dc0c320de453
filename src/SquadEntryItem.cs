using System;
using Sfs2X.Entities.Data;

/// <summary>
/// Squad row of FindJoinSquadMenuController, built on the older SquadEntry row: it reads one entry
/// of the getSquadList reply and reports a click with the squad's id.
/// </summary>
public class SquadEntryItem : SquadEntry
{
    /// <summary>
    /// Called with the squad id when the row is clicked; the default does nothing.
    /// </summary>
    public Action<int> OnClick = (squadId) => { };

    /// <summary>
    /// Keys: id, name, emblemIcon, squadType (1-based, as getSquadInfo sends it), membersCount,
    /// level (gives the member limit through ServerData.SquadLevels) and totalScore.
    /// </summary>
    public void DisplaySquadInfo(SFSObject squad)
    {
        int level = squad.GetInt("level");
        SetupSquadData(
            squad.GetInt("id"),
            "",
            squad.GetInt("emblemIcon"),
            squad.GetUtfString("name"),
            squad.GetInt("squadType") - 1,
            squad.GetInt("membersCount"),
            SmartFoxConnection.ServerData.SquadLevels[level].MaxMembers,
            squad.GetInt("totalScore"));

        // SquadEntry reports a click through OnSelect; it is passed on with the id.
        OnSelect = () => OnClick(squadId);
    }
}
