/*
 * Keeps one persistent object that starts the Facebook SDK, reports app activation on startup and
 * on each resume, and logs level-achieved events. A second instance destroys itself in Awake, so
 * Instance keeps pointing at the first one.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBController : MonoBehaviour
{
    public static FBController Instance;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (FB.IsInitialized) {
                FB.ActivateApp();
            } else {
                FB.Init( () => {
                    FB.ActivateApp();
                });
            }
        }
    }

    public void LogAchievedLevelEvent(string level)
    {
        var parameters =
            new Dictionary<string, object>();
        parameters["fb_level"] = level;
        // Sends the standard level-achieved event with the level name under fb_level and no value
        // to sum.
        FB.LogAppEvent("fb_mobile_level_achieved", null, parameters);
    }
}
