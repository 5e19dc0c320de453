/*
 * Shows the current event's state for the logged-in user: a countdown to the event end, the user's
 * rank and score, the league name and the score needed for the next league. It also shows a marker
 * when a reward has been earned but not claimed. The remaining time is computed once on enable
 * from the server's end date, then decreased locally each second by a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EventDescriptionController : MonoBehaviour
{
    public Text EventTimer;
    public Text EventRanking;
    public Text EventScore;
    public Text CurrentLeague;
    public Text NextLeagueScore;
    [SerializeField]
    private GameObject markerUnclaimedRewards;

    private double secondsToEventEnd;
    private Coroutine countdown;

    private void OnEnable()
    {
        // Milliseconds since the Unix epoch in UTC. EndDate is used on the same scale, so dividing
        // the difference by 1000 gives seconds.
        double currentTime = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        this.secondsToEventEnd = (SmartFoxConnection.ServerData.CurrentEvent.EndDate - currentTime) / 1000.0;
        StartCoroutine(CountdownToEventEnd());

        // A rank of zero or less means the user has no placing yet, shown as a dash with a score
        // of zero.
        if(SmartFoxConnection.LoggedInUser.EventRank > 0)
        {
            this.EventRanking.text = SmartFoxConnection.LoggedInUser.EventRank + "";
            this.EventScore.text = SmartFoxConnection.LoggedInUser.EventScore + "";
        }
        else
        {
            this.EventRanking.text = "-";
            this.EventScore.text = "0";
        }

        if (CurrentLeague != null)
        {
            DisplayLeagueInfo();
        }

        CheckUnclaimedRewards();
    }

    public void CheckUnclaimedRewards()
    {
        markerUnclaimedRewards.SetActive(false);
        // Only rewards of the user's current league are checked. The marker shows if any of them
        // has been reached by score and is not yet in ClaimedEventRewards.
        foreach (ServerEventScoreReward leagueReward in SmartFoxConnection.ServerData.CurrentEvent.LeagueScoreRewards[SmartFoxConnection.LoggedInUser.League])
        {
            if (!SmartFoxConnection.LoggedInUser.ClaimedEventRewards.Contains(leagueReward.Id) && SmartFoxConnection.LoggedInUser.EventScore >= leagueReward.Score)
            {
                markerUnclaimedRewards.SetActive(true);
                break;
            }
        }
    }

    private void DisplayLeagueInfo()
    {
        this.CurrentLeague.text = I2.Loc.LocalizationManager.GetTranslation("Event/league_" + SmartFoxConnection.LoggedInUser.League);
        // Thresholds are indexed by league, so the next league's entry exists only when League + 1
        // is inside the list. Past the top league, or for a negative threshold, a dash is shown.
        if (SmartFoxConnection.LoggedInUser.League + 1 < SmartFoxConnection.ServerData.LeagueThresholds.Count)
        {
            int nextLeagueScore = SmartFoxConnection.ServerData.LeagueThresholds[SmartFoxConnection.LoggedInUser.League + 1];
            this.NextLeagueScore.text = (nextLeagueScore >= 0) ? nextLeagueScore + "" : "-";
        }
        else
        {
            this.NextLeagueScore.text = "-";
        }
    }

    private void UpdateEventTimer()
    {
        if (this.secondsToEventEnd < 0)
        {
            this.secondsToEventEnd = 0;
        }
        // Example: 90061 seconds give 1 day, 1 hour, 1 minute and 1 second, and with days present
        // only days and hours are shown. Below one day the timer shows hours and minutes, and
        // below one hour it shows minutes and seconds.
        int days = Mathf.FloorToInt((float)this.secondsToEventEnd / 86400.0f);
        int hours = Mathf.FloorToInt((float)this.secondsToEventEnd / 3600.0f % 24);
        int minutes = Mathf.FloorToInt((float)this.secondsToEventEnd / 60.0f) % 60;
        int seconds = (int)(this.secondsToEventEnd % 60);
        if(days > 0)
        {
            this.EventTimer.text = days + I2.Loc.LocalizationManager.GetTranslation("Timer/days") + " " + hours + I2.Loc.LocalizationManager.GetTranslation("Timer/hours");
            return;
        }
        if(hours > 0)
        {
            this.EventTimer.text = hours + I2.Loc.LocalizationManager.GetTranslation("Timer/hours") + " " + minutes + I2.Loc.LocalizationManager.GetTranslation("Timer/minutes");
            return;
        }
        this.EventTimer.text = minutes + I2.Loc.LocalizationManager.GetTranslation("Timer/minutes") + " " + seconds + I2.Loc.LocalizationManager.GetTranslation("Timer/seconds");
    }

    private IEnumerator CountdownToEventEnd()
    {
        UpdateEventTimer();
        while (secondsToEventEnd > 0)
        {
            yield return new WaitForSeconds(1.0f);
            secondsToEventEnd -= 1;
            UpdateEventTimer();
        }
    }


}
