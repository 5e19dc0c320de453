/*
 * Counts down to the end of the current squad event and shows the local user's event rank and
 * score. Each enable works out the remaining seconds from the event's end date in Unix
 * milliseconds and starts a once-a-second countdown. The coroutine handle isn't kept.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SquadEventDescriptionController : MonoBehaviour
{
    public Text EventTimer;

    public Text EventRanking;

    public Text EventScore;

    private double secondsToEventEnd;
    private Coroutine countdown;

    private void OnEnable()
    {
        double currentServerTime = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        secondsToEventEnd = (SmartFoxConnection.ServerData.CurrentSquadEvent.EndDate - currentServerTime) / 1000d;
        StartCoroutine(CountdownToEventEnd());
        // A rank of zero or less means no rank yet, so "-" and a score of 0 are shown.
        if (SmartFoxConnection.LoggedInUser.SquadEventRank > 0)
        {
            this.EventRanking.text = SmartFoxConnection.LoggedInUser.SquadEventRank.ToString();
            this.EventScore.text = SmartFoxConnection.LoggedInUser.SquadEventScore.ToString();
        }
        else
        {
            this.EventRanking.text = "-";
            this.EventScore.text = "0";
        }
    }

    private void UpdateEventTimer()
    {
        if (secondsToEventEnd < 0)
        {
            secondsToEventEnd = 0;
        }
        // Example with 93,784 s: days = 1, hours = FloorToInt(26.05 % 24) = 2, minutes = 1563 % 60
        // = 3, seconds = 4. Days are above zero, so only days and hours show.
        int days = Mathf.FloorToInt((float)secondsToEventEnd / (60 * 60 * 24));
        int hours = Mathf.FloorToInt((float)secondsToEventEnd / (60 * 60) % 24);
        int minutes = Mathf.FloorToInt((float)secondsToEventEnd / 60) % 60;
        int seconds = (int)(secondsToEventEnd % 60);
        if (days > 0)
        {
            EventTimer.text = days + LocalizationManager.GetTranslation("Timer/days") + " " + hours + LocalizationManager.GetTranslation("Timer/hours");
        }
        else if (hours > 0)
        {
            EventTimer.text = hours + LocalizationManager.GetTranslation("Timer/hours") + " " + minutes + LocalizationManager.GetTranslation("Timer/minutes");
        }
        else
        {
            EventTimer.text = minutes + LocalizationManager.GetTranslation("Timer/minutes") + " " + seconds + LocalizationManager.GetTranslation("Timer/seconds");
        }
    }

    private IEnumerator CountdownToEventEnd()
    {
        UpdateEventTimer();
        // Stops once the value reaches zero or less. The negative value is shown as zero.
        while (secondsToEventEnd > 0)
        {
            yield return new WaitForSeconds(1);
            secondsToEventEnd--;
            UpdateEventTimer();
        }
    }
}
