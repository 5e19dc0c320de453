// Stand-in for the game's rewarded-ad handler (AdHandler, on top of an ad network SDK): every ad counts as watched.
using System;
using UnityEngine;

public class AdHandler
{
    private static AdHandler instance;

    static AdHandler()
    {
        Engine.Resetting += () => instance = null;
    }

    public static AdHandler Instance
    {
        get { return instance ?? (instance = new AdHandler()); }
    }

    /// <summary>How many rewarded ads the game asked to show.</summary>
    public int AdsShown { get; private set; }

    /// <summary>Shows a rewarded ad: records it and reports it watched to the end (finished = true).</summary>
    public void ViewAdCustomCallback(Action<bool> finished)
    {
        AdsShown++;
        Debug.Log("Ads: rewarded ad shown and watched");
        if (finished != null) finished(true);
    }
}
