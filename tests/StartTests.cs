using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    // J01: the host's start signs in with Google, logs in to the game zone and opens the main menu.
    [Fact]
    public void StartSignsInLogsInAndOpensTheMainMenu()
    {
        var server = TestGame.StartToMainMenu();

        var login = server.LastRequest(GameServer.StandInServer.Login);
        Assert.Equal("MainGameZone", login.Zone);
        Assert.Equal(2, login.Params.GetInt("socialMedia"));
        Assert.Equal(GameHost.Account.Email, login.Params.GetUtfString("email"));
        Assert.Contains(server.Requests, r => r.Command == "startSession");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("Sniper", SmartFoxConnection.LoggedInUser.Username);
    }
}
