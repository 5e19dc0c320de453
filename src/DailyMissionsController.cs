/*
 * Fills each daily mission row each time the panel is enabled and steps back through the menu on
 * close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionsController : MonoBehaviour
{
    public List<DailyMissionEntry> DailyMissions;

    private void OnEnable()
    {
        // Row i shows the logged-in user's mission i, and the loop count comes from the row list,
        // so the user's list must have at least that many missions.
        for (int i = 0; i < DailyMissions.Count; i++)
        {
            DailyMissions[i].DisplayMissionInfo(SmartFoxConnection.LoggedInUser.DailyMissions[i]);
        }
    }

    public void OnClose()
    {
        MainMenuSwitcher.Instance.BackStepMenu();
    }
}
