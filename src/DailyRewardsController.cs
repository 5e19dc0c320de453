/*
 * Runs the daily rewards panel. Each time the panel is enabled, it redraws every day entry, shows
 * either the claim button or the close button, and starts countdowns to the next day and the next
 * week taken from server timestamps. Claiming updates the user's local claim state, tells the
 * server, schedules a reminder and reports an event. DisplayClaimAnimation then fades in the marks
 * on the day just claimed and shows the buttons again. The first time the panel is disabled,
 * onboarding is recorded as complete.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsController : MonoBehaviour
{
    public Text NextDayTimer;
    public Text NextWeekTimer;
    private double secondsToNextDay;
    private double secondsToNextWeek;

    public GameObject ButtonClaim;
    public GameObject ButtonClose;

    public GameObject DailyRewardPrefab;
    public GameObject RewardMoneyPrefab;
    public GameObject RewardDiamondsPrefab;
    public GameObject RewardBoostersPrefab;
    public GameObject RewardWheelSpinsPrefab;

    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Day entries found among the children; an entry's array index is the day it shows.
    /// </summary>
    private DailyRewardEntry[] dailyRewards;

    private void Awake()
    {
        dailyRewards = GetComponentsInChildren<DailyRewardEntry>();
    }

    private void OnEnable()
    {
        DisplayRewardList();
        DisplayActionButtons();
        InitTimers();
    }

    private void OnDisable()
    {
        // Mark onboarding as complete once DailyRewards are closed the first time
        if (!PlayerPrefs.HasKey("OnboardingComplete"))
        {
            // Only the presence of the key is checked later, so the stored value of 1 is never
            // read here.
            PlayerPrefs.SetInt("OnboardingComplete", 1);
            PlayerPrefs.Save();
            AppMetrica.Instance.ReportEvent("OnboardingComplete");
        }
    }

    private void InitTimers()
    {
        // Milliseconds since the Unix epoch in UTC. The server timestamps are compared with it and
        // divided by 1000 to get seconds; for example, a target 90,000 ms ahead gives 90 seconds.
        double timeNow = System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        secondsToNextDay = (SmartFoxConnection.ServerData.NextDayStart - timeNow) / 1000.0;
        secondsToNextWeek = (SmartFoxConnection.ServerData.NextWeekStart - timeNow) / 1000.0;
        StartCoroutine(TimerCoroutine());
    }

    private System.Collections.IEnumerator TimerCoroutine()
    {
        UpdateTimer(NextDayTimer, secondsToNextDay);
        UpdateTimer(NextWeekTimer, secondsToNextWeek);
        // Both counters drop by one about every second until the week countdown reaches 0. The day
        // counter can go negative before that, and UpdateTimer shows it as 0.
        while (secondsToNextWeek > 0)
        {
            yield return new WaitForSeconds(1f);
            secondsToNextDay--;
            secondsToNextWeek--;
            UpdateTimer(NextDayTimer, secondsToNextDay);
            UpdateTimer(NextWeekTimer, secondsToNextWeek);
        }
    }

    private void UpdateTimer(Text target, double time)
    {
        if (time < 0)
        {
            time = 0;
        }
        // Hours are not wrapped: 3725 s gives "1:02:05", and 90000 s gives "25:00:00". Minutes and
        // seconds are padded to two digits.
        int hours = Mathf.FloorToInt((float)time / 3600);
        int minutes = Mathf.FloorToInt((float)time / 60) % 60;
        int seconds = (int)(time % 60);
        
        target.text = hours + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }

    public void DisplayActionButtons()
    {
        if (SmartFoxConnection.LoggedInUser.CanClaimDailyReward)
        {
            // The claim button is enabled again here, because ClaimCurrentReward disables it.
            ButtonClaim.GetComponent<Button>().interactable = true;
            ButtonClaim.SetActive(true);
            ButtonClose.SetActive(false);
        }
        else
        {
            ButtonClaim.SetActive(false);
            ButtonClose.SetActive(true);
        }
    }

    public void DisplayRewardList()
    {
        for (int i = 0; i < dailyRewards.Length; i++)
        {
            dailyRewards[i].DisplayDailyRewardInfo(i);
        }
    }

    public void ClaimCurrentReward()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_daily_reward_claim");

        // The button stays disabled until DisplayActionButtons runs again, which is after the
        // claim animation.
        ButtonClaim.GetComponentInChildren<Button>().interactable = false;
        serverConnector.ClaimDailyReward();
        // Local state changes right after the request, without waiting for a reply.
        // DisplayClaimAnimation relies on the incremented count to find the day just claimed.
        SmartFoxConnection.LoggedInUser.DailyRewardsClaimed++;
        SmartFoxConnection.LoggedInUser.CanClaimDailyReward = false;
        AppNotifications.Instance.ScheduleDailyRewardsReminder();

        var eventParams = new System.Collections.Generic.Dictionary<string, object>();
        // The incremented count is reported, so the first claim ever reports Day 1.
        eventParams.Add("Day", SmartFoxConnection.LoggedInUser.DailyRewardsClaimed);
        AppMetrica.Instance.ReportEvent("ClaimDailyReward", eventParams);
    }

    public void DisplayClaimAnimation()
    {
        // The day just claimed is entry count - 1; with 3 claimed, that is entry 2.
        Image fill = dailyRewards[SmartFoxConnection.LoggedInUser.DailyRewardsClaimed - 1].ClaimedFill;
        Image check = dailyRewards[SmartFoxConnection.LoggedInUser.DailyRewardsClaimed - 1].ClaimedCheckmark;
        Sequence seq = DOTween.Sequence();
        // The fill fades in over 0.6 s, then the checkmark fades and scales to 1 together over
        // another 0.6 s. After 1.2 s in total, the buttons are redrawn, which shows Close because
        // CanClaimDailyReward is now false.
        seq.Append(fill.DOFade(1, 0.6f));
        seq.Append(check.DOFade(1, 0.6f));
        seq.Join(check.rectTransform.DOScale(1, 0.6f));
        seq.OnComplete(new TweenCallback(() => { DisplayActionButtons(); }));
        seq.Play();
    }
}
