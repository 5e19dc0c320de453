using System;
using System.Linq;
using GameServer;
using GooglePlayGames;
using UnityEngine;
using UTNotifications;
using Xunit;

public class ServiceTests : EngineTest
{
    // J04: signing in through Play Games leads the authorization screen on to log in to the game zone; with no account chosen nothing is sent.
    [Fact]
    public void PlayGamesSignInLeadsToTheGameLogin()
    {
        var server = TestGame.Server();
        TestGame.Load("Authorization");   // no Google account chosen: that sign-in waits
        UserSystemAccountManager accounts;
        using (Engine.Suspend())
            accounts = (UserSystemAccountManager)SceneFiller.Current.Add(new GameObject("Accounts"), typeof(UserSystemAccountManager));
        Engine.RunFrames(2);

        accounts.SignIn();
        Engine.RunFrames(5);
        Assert.Null(server.LastRequest(StandInServer.Login));

        PlayGamesPlatform.StandInAccount = new PlayGamesStandInAccount { Id = "g-42", Email = "sniper@example.com" };
        accounts.SignIn();
        var loading = TestGame.Scene<AuthorizationController>().LoadingPanel;
        Assert.True(Engine.RunUntil(() => loading.activeSelf, 10));

        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("MainGameZone", login.Zone);
        Assert.Equal(2, login.Params.GetInt("socialMedia"));
        Assert.True(accounts.IsUserAuthenticated());
    }

    // J59: on the menu's start the app registers for push and sends the push service's registration id to the server.
    [Fact]
    public void MenuRegistersThePushIdWithTheServer()
    {
        var server = TestGame.StartToMainMenu();

        var register = server.LastRequest("registerPush");
        Assert.NotNull(register);
        Assert.Equal("FCM", register.Params.GetUtfString("provider"));
        Assert.Equal(GameHost.PushRegistrationId, register.Params.GetUtfString("id"));
    }

    // J59: the daily rewards reminder follows its "Notifications" bit (32): set for 13:00 tomorrow, and cancelled when the bit is off.
    [Fact]
    public void DailyRewardsReminderFollowsItsNotificationBit()
    {
        TestGame.StartToMainMenu();
        var notifications = AppNotifications.Instance;
        var scheduled = Manager.Instance.Scheduled;

        PlayerPrefs.SetInt("Notifications", 32);
        notifications.ScheduleDailyRewardsReminder();
        var reminder = scheduled.Single(n => n.Id == AppNotifications.NOTIFICATION_ID_DAILY_REWARDS);
        Assert.Equal(DateTime.Today.AddDays(1).AddHours(13), reminder.TriggerTime);
        Assert.Equal("App Notifications/daily_rewards_reminder", reminder.Text);

        PlayerPrefs.SetInt("Notifications", 1);
        notifications.ScheduleDailyRewardsReminder();
        Assert.DoesNotContain(scheduled, n => n.Id == AppNotifications.NOTIFICATION_ID_DAILY_REWARDS);
    }
}
