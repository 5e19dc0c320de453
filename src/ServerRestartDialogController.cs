/*
 * Shows a minutes:seconds countdown to the server restart. The remaining time is recomputed from
 * the clock each time the dialog is enabled, then ticked down once per second by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerRestartDialogController: MonoBehaviour
{
    [SerializeField] private Text textRestartCountdown;
    private double secondsToRestart;
    
    
    private void OnEnable() 
    { 
        InitTimer();
    }
    
    private void InitTimer()
    {
        // Milliseconds since 1970 in UTC. ServerRestartTimestamp is read on the same scale, so
        // dividing the difference by 1000 gives seconds.
        double currServerTimestampMs = System.DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalMilliseconds;
        secondsToRestart = (SmartFoxConnection.ServerData.ServerRestartTimestamp - currServerTimestampMs) / 1000;
        // Disabling the component alone leaves its countdown running, so it is stopped before a new one starts.
        StopAllCoroutines();
        StartCoroutine(TimerCoroutine());
    }
    
    IEnumerator TimerCoroutine()
    {
        // The text first changes one second after enabling. A start of 2.5 ticks to 1.5, 0.5 and
        // then -0.5, which shows 0:00 and ends the loop.
        while (secondsToRestart > 0)
        {
            yield return new WaitForSeconds(1);
            --secondsToRestart;
            UpdateTimer(secondsToRestart);
        }
    }
    
    private void UpdateTimer(double time)
    {
        if (time < 0)
        {
            time = 0;
        }
        
        // Minutes wrap at 60, so 3725 seconds shows 2:05 and the hour is dropped.
        int timerMinutes = Mathf.FloorToInt((float)time / 60F) % 60;
        int timerSeconds = (int)(time % 60);
        
        textRestartCountdown.text = timerMinutes + ":" + timerSeconds.ToString("D2");
    }
}
