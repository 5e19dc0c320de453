using System;
using System.IO;
using System.Linq;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : EngineTest
{
    internal static bool InMainMenu() { return SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null; }

    /// <summary>The host's start, with the server set up by the test first, run until the main menu is up.</summary>
    internal static StandInServer StartWith(Action<StandInServer> setUp)
    {
        var server = TestGame.Server();
        setUp(server);
        Google.GoogleSignIn.StandInAccount = GameHost.Account;
        SceneManager.LoadScene(GameHost.FirstScene);
        Assert.True(Engine.RunUntil(InMainMenu, 60));
        Engine.RunFrames(3);
        return server;
    }

    /// <summary>The host data file's getProfileInfo reply, to change for a test.</summary>
    static ISFSObject HostProfile() { return TestGame.Json(File.ReadAllText(GameHost.DataFile)).GetSFSObject("replies").GetSFSObject("getProfileInfo"); }

    static int Count(StandInServer server, string command) { return server.Requests.Count(r => r.Command == command); }

    // J07: the menu opens with the profile in the header, switches panels and back, and asks before leaving the game.
    [Fact]
    public void MenuShowsTheProfileSwitchesPanelsAndAsksBeforeExit()
    {
        TestGame.StartToMainMenu();
        var menu = MainMenuController.Instance;
        Assert.Equal("Sniper", menu.UsernameText.text);
        Assert.Equal("avatar_1", menu.AvatarImage.sprite.name);
        Assert.Equal("user_rank_2", menu.RankText.text);
        Assert.Equal("5000", menu.MoneyText.text);
        Assert.Equal("50", menu.DiamondsText.text);
        Assert.Equal("30/30", menu.EnergyText.text);
        var switcher = MainMenuSwitcher.Instance;
        var model = switcher.playerCharacter3D.GetComponent<MainMenuCharacterModel>();
        Assert.Equal("body_1_mesh", model.MeshBody.sharedMesh.name);
        Assert.Equal("Gun_MainMenu(Clone)", model.LeftDummyHand.transform.GetChild(0).name);

        switcher.OpenPanel(switcher.searchSquadPanel);
        Assert.True(switcher.searchSquadPanel.activeSelf);
        Assert.False(switcher.mainMenuPanel.activeSelf);
        Assert.False(switcher.playerCharacter3D.activeSelf);
        switcher.BackStepMenu();
        Assert.False(switcher.searchSquadPanel.activeSelf);
        Assert.True(switcher.mainMenuPanel.activeSelf);
        Assert.True(switcher.playerCharacter3D.activeSelf);

        switcher.BackStepMenu();
        var confirmation = TestGame.Scene<ConfirmationDialog>();
        Assert.True(confirmation.gameObject.activeSelf);
        Assert.Equal("Main Menu/msg_confirm_exit", confirmation.QuestionMessage.text);
        Assert.False(Application.QuitRequested);
        confirmation.OnConfirm();
        Assert.True(Application.QuitRequested);
    }

    // J07: money pushes and a profile update reach the header, its notification marker and the character model.
    [Fact]
    public void ServerPushesUpdateTheHeaderAndTheNotificationMarker()
    {
        var server = TestGame.StartToMainMenu();
        var menu = MainMenuController.Instance;
        Assert.False(menu.NotificationsMarker.activeSelf);

        server.Push("moneyUpdate", TestGame.Json("{\"money\": 7250}"));
        Engine.RunFrames(2);
        Assert.Equal("7250", menu.MoneyText.text);

        var profile = HostProfile();
        profile.PutBool("newSquadInvites", true);
        server.Reply("getProfileInfo", profile);
        var model = MainMenuSwitcher.Instance.playerCharacter3D.GetComponent<MainMenuCharacterModel>();
        model.MeshBody.sharedMesh = null;
        server.Push("profileUpdate", TestGame.Json("{}"));
        Engine.RunFrames(3);
        Assert.True(menu.NotificationsMarker.activeSelf);
        Assert.Equal("body_1_mesh", model.MeshBody.sharedMesh.name);
    }

    // J07: entering after a login shows the terms to accept, the gifts received, the daily reward and the subscription's claim.
    [Fact]
    public void EnteringAfterLoginShowsTermsGiftsDailyRewardAndSubscriptionClaim()
    {
        var profile = HostProfile();
        profile.PutBool("acceptedLicense", false);
        profile.PutBool("canClaimDailyReward", true);
        profile.PutBool("canClaimDailyDiamondsSubscription", true);
        profile.PutSFSArray("gifts", TestGame.Json("{\"a\": [{\"giverName\": \"Friend\", \"money\": 300, \"rubies\": 0}]}").GetSFSArray("a"));
        var server = StartWith(s => s.Reply("getProfileInfo", profile));

        var menu = MainMenuController.Instance;
        Assert.True(ComponentGetter.Instance.PanelAcceptLicense.gameObject.activeSelf);
        Assert.True(ComponentGetter.Instance.PanelReceiveGift.gameObject.activeSelf);
        Assert.Equal("300", ComponentGetter.Instance.PanelReceiveGift.transform.Find("textMoneyAmount").GetComponent<Text>().text);
        Assert.Contains(server.Requests, r => r.Command == "clearGifts");
        Assert.True(menu.DailyRewardsDialog.gameObject.activeSelf);
        Assert.True(menu.DailyDiamondsSubscriptionDialog.gameObject.activeSelf);
    }

    // J07: coming back from a battle shows its stats, and not the login's gifts and claims again.
    [Fact]
    public void EnteringAfterBattleShowsTheBattleStats()
    {
        TestGame.StartToMainMenu();
        var user = SmartFoxConnection.LoggedInUser;
        user.BattleStats.LoadFromSFS(TestGame.Json("{\"score\": 40, \"experience\": 30, \"money\": 200, \"rubies\": 1, \"energy\": 1, \"shots\": 10, \"shotsHits\": 5," +
            " \"kills\": 4, \"killsHeadshots\": 2, \"deaths\": 1, \"victory\": true, \"avengerCount\": 0, \"longestKillStreak\": 1}"));
        user.BattleStats.ShouldBeShown = true;
        user.CanClaimDailyReward = true;

        TestGame.Load("MainMenu");

        var menu = MainMenuController.Instance;
        Assert.True(menu.BattleStatsDialog.gameObject.activeSelf);
        Assert.Equal("4", menu.BattleStatsDialog.TextKills.text);
        Assert.Equal("40", menu.BattleStatsDialog.TextScore.text);
        Assert.False(menu.DailyRewardsDialog.gameObject.activeSelf);
    }

    // J07: a profile that has not played the tutorial goes into it on the first map.
    [Fact]
    public void ProfileWithoutTutorialStartsTheTutorial()
    {
        var profile = HostProfile();
        profile.PutBool("tutorialDone", false);
        // The map scene itself is the tutorial's job (J56): here an empty one.
        StartWith(s => { s.Reply("getProfileInfo", profile); Engine.RegisterScene("Village", () => { }); });

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Village", 5));
        Assert.True(SmartFoxConnection.LoggedInUser.TutorialActive);
    }

    // J05: a lost connection is made again, logged in with the saved account and the session started again.
    [Fact]
    public void LostConnectionReconnectsAndLogsInAgain()
    {
        var server = TestGame.StartToMainMenu();
        int logins = Count(server, StandInServer.Login), sessions = Count(server, "startSession");

        server.DropConnection();
        Engine.RunFrames(5);

        Assert.Equal(logins + 1, Count(server, StandInServer.Login));
        Assert.Equal(sessions + 1, Count(server, "startSession"));
        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("MainGameZone", login.Zone);
        Assert.Equal(GameHost.Account.Email, login.Params.GetUtfString("email"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    // J05: a login refused on reconnecting sends the player back to the Authorization scene.
    [Fact]
    public void RefusedLoginOnReconnectReturnsToAuthorization()
    {
        var server = TestGame.StartToMainMenu();
        Google.GoogleSignIn.StandInAccount = null;
        server.RefuseLogin(2);

        server.DropConnection();

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Authorization", 5));
        Assert.Null(SmartFoxConnection.LoggedInUser.Username);
    }

    // J05: a reconnect that cannot reach the server goes back to Authorization, where the unable-to-connect panel shows.
    [Fact]
    public void ReconnectWithNoServerShowsUnableToConnect()
    {
        var server = TestGame.StartToMainMenu();
        server.Stop();

        Func<GameObject> panel = () => TestGame.Scene<AuthorizationFormController>().transform.Find("unableConnectToServerPanel").gameObject;
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Authorization" && panel().activeSelf, 5));
        var shown = panel();
        Engine.RunFor(1);
        Assert.True(shown && shown.activeSelf);

        // The server comes back and the sign-in starts again on the same run: the menu's listeners must not answer too.
        server.Start();
        int since = server.Requests.Count;
        TestGame.Load("Authorization");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 10));
        Engine.RunFrames(3);
        var sent = server.Requests.Skip(since).Select(r => r.Command).ToList();
        Assert.Single(sent, StandInServer.Login);
        Assert.Single(sent, "startSession");
    }

    // J05: logging out tells the server to forget the device and returns to Authorization without the saved account.
    [Fact]
    public void LogoutForgetsTheDeviceAndReturnsToAuthorization()
    {
        var server = TestGame.StartToMainMenu();
        Google.GoogleSignIn.StandInAccount = null;

        TestGame.Scene<MainMenuServerConnector>().Logout();

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Authorization", 5));
        var last = server.Requests.Skip(server.Requests.Count - 2).Select(r => r.Command);
        Assert.Equal(new[] { "forgetDeviceGuid", StandInServer.Logout }, last);
        Assert.False(PlayerPrefs.HasKey("Account_Email"));
        Assert.False(PlayerPrefs.HasKey("Account_SocialMediaToken"));
    }

    // J05: the server's restart alert opens the countdown to the restart, which keeps one pace when the dialog is re-enabled.
    [Fact]
    public void ServerRestartAlertShowsTheCountdown()
    {
        var server = TestGame.StartToMainMenu();
        long restart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 125900;

        server.Push("serverRestartAlert", TestGame.Json("{\"serverRestartTimestamp\": " + restart + "}"));
        Engine.RunFor(1.1f);

        var dialog = ComponentGetter.Instance.PanelServerRestart;
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("2:04", dialog.GetComponentInChildren<Text>().text);

        // Disabled and enabled again on its shown object, it goes on counting one second a second.
        dialog.enabled = false;
        dialog.enabled = true;
        Engine.RunFor(3.5f);
        Assert.Equal("2:02", dialog.GetComponentInChildren<Text>().text);
    }

    const string Messages = "{\"messages\": [{\"id\": 1, \"message\": \"Old news\"}, {\"id\": 2, \"message\": \"Double money weekend\"}, {\"id\": 3, \"message\": \"New map\"}]}";

    // J08: unseen system messages are shown one by one on entering the menu and remembered; seen ones are skipped.
    [Fact]
    public void UnseenSystemMessagesShowOneByOneAndAreRemembered()
    {
        PlayerPrefs.SetString("ShownMessages", "1");
        var server = StartWith(s => s.Reply("getSystemMessages", TestGame.Json(Messages)));
        Assert.Equal(Utils.GetLanguageID(I2.Loc.LocalizationManager.CurrentLanguage), server.LastRequest("getSystemMessages").Params.GetInt("language"));

        var dialog = TestGame.Scene<SimpleMessageDialog>();
        var text = dialog.GetComponentInChildren<Text>();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Double money weekend", text.text);
        dialog.Close();
        Engine.RunFor(0.5f);
        Assert.Equal("New map", text.text);
        dialog.Close();

        Assert.False(dialog.gameObject.activeSelf);
        Assert.Equal("1|2|3", PlayerPrefs.GetString("ShownMessages"));
    }

    // J08: the notifications panel lists the server's system messages.
    [Fact]
    public void NotificationsPanelListsTheSystemMessages()
    {
        StartWith(s => s.Reply("getSystemMessages", TestGame.Json(Messages)));

        ComponentGetter.Instance.PanelNotifications.SetActive(true);
        Engine.RunFrames(2);

        var content = TestGame.Scene<SystemMessagesPanelController>().ScrollRectMessages.content;
        var texts = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "Old news", "Double money weekend", "New map" }, texts);
    }
}
