using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AuthTests : EngineTest
{
    /// <summary>Loads the Authorization scene against the host's server, after the test's set-up.</summary>
    static StandInServer StartAuthorization(bool debugAccount = false, Action<StandInServer> setUp = null)
    {
        var server = TestGame.Server();
        DebugSettings.Asset.UseDebuggingAccount = debugAccount;
        if (setUp != null) setUp(server);
        Google.GoogleSignIn.StandInAccount = GameHost.Account;
        TestGame.Load(GameHost.FirstScene);
        return server;
    }

    static GameObject Child<T>(string name) where T : Component { return TestGame.Scene<T>().transform.Find(name).gameObject; }

    // J01: a second start logs in with the email and token the first one saved, without asking Google again.
    [Fact]
    public void SecondStartLogsInWithTheSavedEmailAndToken()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        try
        {
            PlayerPrefs.FilePath = prefs;
            TestGame.StartToMainMenu();

            // A new process: engine, stand-ins and the game's statics start afresh; the prefs file stays.
            Engine.Reset();
            PlayerPrefs.FilePath = prefs;
            var server = TestGame.Server();
            SceneManager.LoadScene(GameHost.FirstScene);

            Assert.True(Engine.RunUntil(MainMenuTests.InMainMenu, 60));
            var login = server.LastRequest(StandInServer.Login);
            Assert.Equal(GameHost.Account.Email, login.Params.GetUtfString("email"));
            Assert.Equal(GameHost.Account.IdToken, login.Params.GetUtfString("token"));
        }
        finally { File.Delete(prefs); }
    }

    // J01: with no server listening, the start shows the "unable to connect" panel.
    [Fact]
    public void NoServerShowsUnableToConnect()
    {
        StartAuthorization(setUp: server => server.Stop());
        Engine.RunFrames(3);

        Assert.True(Child<AuthorizationFormController>("unableConnectToServerPanel").activeSelf);
        Assert.Equal("Authorization", SceneManager.GetActiveScene().name);
    }

    // J01: a banned account (login error 201) sees the banned panel with the hours left.
    [Fact]
    public void BannedLoginShowsTheHoursLeft()
    {
        long unban = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 5 * 3600000L - 60000;
        StartAuthorization(setUp: server => server.RefuseLogin(201, unban.ToString()));
        Engine.RunFrames(3);

        var banned = Child<AuthorizationController>("BannedMessagePanel");
        Assert.True(banned.activeSelf);
        Assert.Equal("Authorization/account_banned5", banned.GetComponentInChildren<Text>().text);
    }

    // J01: a server newer than 0.80 asks for an update and starts no session.
    [Fact]
    public void NewerServerVersionAsksForAnUpdate()
    {
        var server = StartAuthorization(setUp: s => s.LoginData.GetSFSObject("serverData").PutInt("versionMinor", 81));
        Engine.RunFrames(3);

        Assert.True(TestGame.Scene<AuthorizationController>().UpdateRequiredPanel.activeSelf);
        Assert.NotNull(server.LastRequest(StandInServer.Logout));
        Assert.Null(server.LastRequest("startSession"));
    }

    // J01: a login refused with saved credentials clears them and signs in with Google again, starting one session.
    [Fact]
    public void RefusedLoginClearsSavedAccountAndSignsInAgain()
    {
        PlayerPrefs.SetString("Account_Email", "old@example.com");
        PlayerPrefs.SetString("Account_SocialMediaToken", "old-token");
        var server = StartAuthorization(setUp: s => s.RefuseLogin(2));

        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetString("Account_Email") != "old@example.com", 5));
        server.AcceptLogin();

        Assert.True(Engine.RunUntil(MainMenuTests.InMainMenu, 60));
        var emails = server.Requests.Where(r => r.Command == StandInServer.Login).Select(r => r.Params.GetUtfString("email"));
        Assert.Equal(new[] { "old@example.com", GameHost.Account.Email }, emails);
        Assert.Single(server.Requests, r => r.Command == "startSession");
    }

    // J02: with the debug account, the form logs in by name and hashed password and enters the game.
    [Fact]
    public void DebugAccountLogsInFromTheForm()
    {
        var server = StartAuthorization(debugAccount: true);
        var form = TestGame.Scene<AuthorizationFormController>();
        Assert.True(form.LoginPanel.activeSelf);
        Assert.Equal("Signup", server.LastRequest(StandInServer.Login).Zone);

        form.LoginUsernameInput.text = "tester";
        form.LoginPasswordInput.text = "secret";
        form.OnLogin();

        Assert.True(Engine.RunUntil(MainMenuTests.InMainMenu, 60));
        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("MainGameZone", login.Zone);
        Assert.Equal("tester", login.UserName);
        Assert.Equal(Utils.Sha256("secret"), login.Password);
    }

    // J02: a successful sign-up logs in with the new name and enters the game.
    [Fact]
    public void SignUpLogsInWithTheNewAccount()
    {
        var server = StartAuthorization(debugAccount: true, setUp: s => s.Reply("$SignUp.Submit", TestGame.Json("{\"success\": true}")));
        var form = TestGame.Scene<AuthorizationFormController>();
        form.SignupUsernameInput.text = "newbie";
        form.SignupPasswordInput.text = "pass123";
        form.OnSignup();

        Assert.True(Engine.RunUntil(MainMenuTests.InMainMenu, 60));
        var signup = server.LastRequest("$SignUp.Submit");
        Assert.Equal("newbie", signup.Params.GetUtfString("username"));
        Assert.Equal(Utils.Sha256("pass123"), signup.Params.GetUtfString("password"));
        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("newbie", login.UserName);
        Assert.Equal(Utils.Sha256("pass123"), login.Password);
    }

    // J02: login errors 3 and 200 show their message in the form, and so does a sign-up error after them.
    [Fact]
    public void SignUpAndLoginErrorsShowInTheForm()
    {
        var server = StartAuthorization(debugAccount: true, setUp: s => s.Reply("$SignUp.Submit", TestGame.Json("{\"errorMessage\": \"Name taken\"}")));
        var form = TestGame.Scene<AuthorizationFormController>();
        foreach (var (code, message) in new[] { (3, "Неправильно указаны имя пользователя и/или пароль."),
            (200, "В данный аккаунт был произведен вход с другого устройства! Вход в запись невозможен, пароль для нее был сброшен.") })
        {
            form.ErrorMessagePanel.SetActive(false);
            server.RefuseLogin(code);
            form.OnLogin();
            Assert.True(Engine.RunUntil(() => server.LastRequest(StandInServer.Login).Zone == "MainGameZone", 5));
            server.AcceptLogin();
            Engine.RunFrames(3);
            Assert.True(form.ErrorMessagePanel.activeSelf);
            Assert.Equal(message, form.ErrorMessageText.text);
        }

        form.SignupUsernameInput.text = "taken";
        form.OnSignup();
        Engine.RunFrames(2);
        Assert.Equal("Name taken", form.ErrorMessageText.text);
        Assert.Equal("Authorization", SceneManager.GetActiveScene().name);
    }

    // J03: the Facebook button logs in with the Facebook account's id and enters the game.
    [Fact]
    public void FacebookLoginEntersTheGame()
    {
        var server = StartAuthorization(debugAccount: true);
        FB.StandInAccount = new FacebookStandInAccount { UserId = "fb-4242", Name = "Face Book" };

        TestGame.Scene<AuthorizationController>().SignUpFacebook();

        Assert.True(Engine.RunUntil(MainMenuTests.InMainMenu, 60));
        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("MainGameZone", login.Zone);
        Assert.Equal(1, login.Params.GetInt("socialMedia"));
        Assert.Equal("fb-4242", login.Params.GetUtfString("socialMediaId"));
    }
}
