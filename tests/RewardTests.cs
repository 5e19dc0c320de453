using System;
using System.IO;
using DarkTonic.MasterAudio;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests : EngineTest
{
    /// <summary>The server's profile from now on is the host's with these changes; its profileUpdate push makes the menu fetch it.</summary>
    static void ChangeProfile(StandInServer server, Action<ISFSObject> change)
    {
        var profile = SFSObject.NewFromJsonData(File.ReadAllText(GameHost.DataFile)).GetSFSObject("replies").GetSFSObject("getProfileInfo");
        change(profile);
        server.Reply("getProfileInfo", profile);
        server.Push("profileUpdate", null);
        Engine.RunFrames(3);
    }

    /// <summary>Enters the main menu again as a new login does (the authorization scene marks the entry).</summary>
    static void EnterMenuAfterLogin()
    {
        SmartFoxConnection.LoggedInUser.JustEnteredGame = true;
        TestGame.Load("MainMenu");
    }

    static string Message() { return MainMenuController.Instance.SimpleMessageDialog.GetComponentInChildren<Text>(true).text; }

    static double NowMs() { return DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds; }

    // J17: a login with a reward to claim opens the week's rewards and timers; Claim tells the server, the day's mark fades in, then Close replaces Claim.
    [Fact]
    public void ClaimingTheDailyRewardTellsTheServerAndMarksTheDay()
    {
        var server = TestGame.StartToMainMenu();
        ChangeProfile(server, p => { p.PutBool("canClaimDailyReward", true); p.PutInt("dailyRewardsClaimed", 2); });
        SmartFoxConnection.ServerData.NextDayStart = NowMs() + 3725900;
        SmartFoxConnection.ServerData.NextWeekStart = NowMs() + 90061900;
        EnterMenuAfterLogin();

        var dialog = TestGame.Scene<DailyRewardsController>();
        var days = dialog.GetComponentsInChildren<DailyRewardEntry>();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("200", days[1].RewardValue.text);
        Assert.Same(IconRepository.Instance.IconDailyRewardBoosters, days[2].RewardImage.sprite);
        Assert.True(days[2].CurrentDay.gameObject.activeSelf);
        Assert.Equal(0f, days[2].ClaimedCheckmark.color.a);
        Assert.Equal("1:02:05", dialog.NextDayTimer.text);
        Assert.Equal("25:01:01", dialog.NextWeekTimer.text);
        Engine.RunFor(1.05f);
        Assert.Equal("1:02:04", dialog.NextDayTimer.text);

        // The Claim button runs both handlers.
        dialog.ClaimCurrentReward();
        dialog.DisplayClaimAnimation();
        Engine.RunFrames(2);
        Assert.NotNull(server.LastRequest("claimDailyReward"));
        Assert.False(dialog.ButtonClaim.GetComponent<Button>().interactable);
        Engine.RunFor(1.5f);
        Assert.Equal(1f, days[2].ClaimedCheckmark.color.a);
        Assert.False(dialog.ButtonClaim.activeSelf);
        Assert.True(dialog.ButtonClose.activeSelf);
    }

    // J17: with today's reward already claimed the dialog offers only Close, and marks the last day claimed.
    [Fact]
    public void AClaimedDayOffersOnlyClose()
    {
        var server = TestGame.StartToMainMenu();
        Assert.False(TestGame.Scene<DailyRewardsController>().gameObject.activeSelf);
        ChangeProfile(server, p => p.PutInt("dailyRewardsClaimed", 3));

        var dialog = TestGame.Scene<DailyRewardsController>();
        dialog.gameObject.SetActive(true);
        var days = dialog.GetComponentsInChildren<DailyRewardEntry>();
        Assert.False(dialog.ButtonClaim.activeSelf);
        Assert.True(dialog.ButtonClose.activeSelf);
        Assert.True(days[2].CurrentDay.gameObject.activeSelf);
        Assert.Equal(1f, days[2].ClaimedCheckmark.color.a);
        Assert.Equal(0f, days[3].ClaimedCheckmark.color.a);
    }

    // J18: the daily missions panel lists each mission's task, progress, reward and state.
    [Fact]
    public void TheDailyMissionsPanelListsTheProfilesMissions()
    {
        TestGame.StartToMainMenu();
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.dailyMissionsPanel);

        var missions = TestGame.Scene<DailyMissionsController>().DailyMissions;
        Assert.Equal("Missions/play_battles (1/3)", missions[0].Description.text);
        Assert.Equal("300", missions[0].RewardContainer.GetComponentInChildren<Text>().text);
        Assert.True(missions[0].NotCompleted.gameObject.activeSelf);
        Assert.Equal("Missions/kill_enemies (10/10)", missions[1].Description.text);
        Assert.True(missions[1].Completed.gameObject.activeSelf);
        Assert.False(missions[1].NotCompleted.gameObject.activeSelf);
        Assert.Equal("Missions/perform_headshots (2/5)", missions[2].Description.text);
    }

    // J18: after a battle the menu asks which missions were completed and shows each in turn.
    [Fact]
    public void CompletedMissionsAfterABattleShowOneAfterAnother()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("getCompletedDailyMissions", TestGame.Json("{\"completedMissions\":[" +
            "{\"missionType\":0,\"reqAmount\":3,\"progress\":3,\"rewardType\":0,\"reward\":300,\"completed\":true}," +
            "{\"missionType\":1,\"reqAmount\":5,\"progress\":5,\"rewardType\":1,\"reward\":4,\"completed\":true}]}"));

        MainMenuController.Instance.CheckDailyMissionsCompletion();
        Engine.RunFrames(2);

        var dialog = TestGame.Scene<DailyMissionCompletedDialog>();
        Assert.NotNull(server.LastRequest("getCompletedDailyMissions"));
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Missions/play_battles (3/3)", dialog.Description.text);
        dialog.Close();
        Engine.RunFrame();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Missions/perform_headshots (5/5)", dialog.Description.text);
        Assert.Equal("4", dialog.RewardContainer.GetComponentInChildren<Text>().text);
        dialog.Close();
        Assert.False(dialog.gameObject.activeSelf);
    }

    // J19: a paid spin asks first, then the wheel turns to the slot the server chose and that prize pulses.
    [Fact]
    public void APaidSpinTurnsTheWheelToTheWonSlot()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("spinWheel", TestGame.Json("{\"success\":true,\"result\":3}"));
        var wheel = TestGame.Scene<WheelOfFortuneDialogController>();
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(wheel.gameObject);
        Assert.Equal("500", wheel.WheelSlotRewards[3].GetComponentInChildren<Text>().text);
        Assert.Equal("10", wheel.TextSpinRubiesCost.text);

        wheel.SpinWheel();
        var confirm = TestGame.Scene<ConfirmationDialog>();
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal("Spin the wheel for 10 diamonds?", confirm.QuestionMessage.text);
        confirm.OnConfirm();
        float spun = Time.time;
        Engine.RunFor(2);
        Assert.False(wheel.ButtonSpin.interactable);

        var prize = wheel.WheelSlotRewards[3].GetComponentInChildren<Image>().transform;
        Assert.True(Engine.RunUntil(() => prize.localScale.x > 1.4f, 5));
        // Six full turns and three slots, 2295 degrees at 600 a second, take 3.8 s before the prize pulses.
        Assert.True(Time.time - spun > 3.8f);
        Engine.RunFor(1);
        Assert.NotNull(server.LastRequest("spinWheel"));
        Assert.Equal(360f - 3 * 45f, wheel.SlotsContainer.transform.localEulerAngles.z, 1);
        Assert.Equal(1f, prize.localScale.x, 3);
        Assert.Contains("ui_wheel_reward", MasterAudio.PlayedSounds);
        Assert.True(wheel.ButtonSpin.interactable);
    }

    // J19: a free spin needs no confirmation, and the cost shows again once none is left.
    [Fact]
    public void AFreeSpinTurnsWithoutAsking()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("spinWheel", TestGame.Json("{\"success\":true,\"result\":1}"));
        SmartFoxConnection.LoggedInUser.FreeWheelSpins = 1;
        var wheel = TestGame.Scene<WheelOfFortuneDialogController>();
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(wheel.gameObject);
        Assert.Equal("0", wheel.TextSpinRubiesCost.text);
        Assert.Equal("Free spins: 1", wheel.TextFreeSpinsLeft.text);

        wheel.SpinWheel();
        Engine.RunFor(5);

        Assert.False(TestGame.Scene<ConfirmationDialog>().gameObject.activeSelf);
        Assert.NotNull(server.LastRequest("spinWheel"));
        Assert.Equal(0, SmartFoxConnection.LoggedInUser.FreeWheelSpins);
        Assert.Equal("10", wheel.TextSpinRubiesCost.text);
    }

    // J19: no free spin and too few diamonds: the not-enough-diamonds message, no spin.
    [Fact]
    public void SpinningWithTooFewDiamondsShowsTheMessage()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.LoggedInUser.Diamonds = 5;
        var wheel = TestGame.Scene<WheelOfFortuneDialogController>();
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(wheel.gameObject);

        wheel.SpinWheel();
        Engine.RunFrames(2);

        Assert.Equal("Messages/not_enough_rubies", Message());
        Assert.True(MainMenuController.Instance.SimpleMessageDialog.gameObject.activeSelf);
        Assert.False(TestGame.Scene<ConfirmationDialog>().gameObject.activeSelf);
        Assert.Null(server.LastRequest("spinWheel"));
    }

    // J20: below full energy the dialog counts down the server's recharge time; paying asks the server and closes.
    [Fact]
    public void TheEnergyDialogCountsDownAndPayingRecoversEnergy()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("getSecondsToEnergyRecharge", TestGame.Json("{\"secondsLeft\":3725}"));
        SmartFoxConnection.LoggedInUser.Energy = 12;
        var dialog = TestGame.Scene<EnergyRechargeDialog>();
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(dialog.gameObject);
        Engine.RunFrames(2);

        Assert.Equal("12/30", dialog.TextCurrentEnergy.text);
        Assert.Equal("5", dialog.TextRestoreEnergyCost.text);
        Assert.Equal("01:02:05", dialog.TextTimer.text);
        Engine.RunFor(1.05f);
        Assert.Equal("01:02:04", dialog.TextTimer.text);

        dialog.OnPay();
        Engine.RunFrames(1);
        Assert.False(server.LastRequest("recoverEnergy").Params.ContainsKey("viewAd"));
        Assert.False(dialog.gameObject.activeSelf);
    }

    // J20: at full energy the dialog says so and offers nothing; once energy is spent the ad is offered again, and watching it asks the server for energy.
    [Fact]
    public void AfterFullEnergyTheAdIsOfferedAgainAndRecoversEnergy()
    {
        var server = TestGame.StartToMainMenu();
        var dialog = TestGame.Scene<EnergyRechargeDialog>();
        var adButton = dialog.transform.Find("buttonViewAd");
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(dialog.gameObject);
        Assert.True(dialog.TextEnergyAtMax.gameObject.activeSelf);
        Assert.False(adButton.gameObject.activeSelf);
        MainMenuSwitcher.Instance.BackStepMenu();

        SmartFoxConnection.LoggedInUser.Energy = 12;
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(dialog.gameObject);
        Assert.True(adButton.gameObject.activeSelf);
        dialog.OnViewAd();
        Engine.RunFrames(1);

        Assert.Equal(1, AdHandler.Instance.AdsShown);
        Assert.True(server.LastRequest("recoverEnergy").Params.GetBool("viewAd"));
    }

    // J20: too few diamonds to pay: the not-enough-diamonds message, the dialog stays open.
    [Fact]
    public void PayingForEnergyWithTooFewDiamondsShowsTheMessage()
    {
        var server = TestGame.StartToMainMenu();
        SmartFoxConnection.LoggedInUser.Energy = 12;
        SmartFoxConnection.LoggedInUser.Diamonds = 2;
        var dialog = TestGame.Scene<EnergyRechargeDialog>();
        MainMenuSwitcher.Instance.OpenPanelWitoutClosingCurrent(dialog.gameObject);

        dialog.OnPay();
        Engine.RunFrames(1);

        Assert.Equal("Messages/not_enough_rubies", Message());
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Null(server.LastRequest("recoverEnergy"));
    }

    // J21: a profile that has not accepted the terms gets the terms dialog on entering the menu; Accept tells the server.
    [Fact]
    public void AcceptingTheTermsTellsTheServer()
    {
        var server = TestGame.StartToMainMenu();
        ChangeProfile(server, p => p.PutBool("acceptedLicense", false));
        TestGame.Load("MainMenu");

        var dialog = TestGame.Scene<AutoscrollingLicenseDialog>();
        Assert.True(dialog.gameObject.activeSelf);
        dialog.Accept();
        Engine.RunFrames(1);

        Assert.NotNull(server.LastRequest("acceptLicense"));
        Assert.False(dialog.gameObject.activeSelf);
        Assert.Contains(AppMetrica.Instance.Events, e => e.Name == "TermsAccepted");
    }

    // J21: terms already accepted: Accept only closes the dialog, the server is not told again.
    [Fact]
    public void AcceptingAcceptedTermsOnlyCloses()
    {
        var server = TestGame.StartToMainMenu();
        var dialog = TestGame.Scene<AutoscrollingLicenseDialog>();
        Assert.False(dialog.gameObject.activeSelf);
        dialog.gameObject.SetActive(true);

        dialog.Accept();
        Engine.RunFrames(1);

        Assert.Null(server.LastRequest("acceptLicense"));
        Assert.False(dialog.gameObject.activeSelf);
    }

    // J22: a login with the subscription's daily diamonds to claim opens the dialog; Claim asks the server and closes it.
    [Fact]
    public void ClaimingTheSubscriptionDiamondsTellsTheServer()
    {
        var server = TestGame.StartToMainMenu();
        var dialog = TestGame.Scene<DailyDiamondsSubscriptionDialogController>();
        Assert.False(dialog.gameObject.activeSelf);
        ChangeProfile(server, p => p.PutBool("canClaimDailyDiamondsSubscription", true));
        EnterMenuAfterLogin();

        dialog = TestGame.Scene<DailyDiamondsSubscriptionDialogController>();
        Assert.True(dialog.gameObject.activeSelf);
        dialog.Claim();
        Engine.RunFrames(1);

        Assert.NotNull(server.LastRequest("claimDailyDiamondsSubscription"));
        Assert.False(dialog.gameObject.activeSelf);
    }
}
