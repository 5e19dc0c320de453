using System;

/// <summary>
/// Squad row of the older FindSquadController, built on the older SquadEntry row: it shows a
/// SquadData from ServerData.UserSquads and reports a click through OnClick.
/// </summary>
public class SquadSearchEntryController : SquadEntry
{
    /// <summary>
    /// The default does nothing, so a click before a handler is set is harmless.
    /// </summary>
    public Action OnClick = () => { };

    public void DisplaySquadData(SquadData squad)
    {
        SetupSquadData(squad.SquadId, "", squad.Emblem, squad.SquadName, squad.SquadType,
            squad.MembersCount, squad.MaxMembers, squad.TotalScore);

        // OnClick is set after this call, so it is read when the click happens.
        OnSelect = () => OnClick();
    }
}
