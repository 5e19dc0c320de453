using GameServer;
using UnityEngine;
using Xunit;

public class AdminTests : EngineTest
{
    // J06: the admin tool's scene connects, logs in to the "Administrator" zone, and its button asks the server to reload its data files.
    [Fact]
    public void ReloadDataFilesLogsInAsAdministratorAndSendsTheCommand()
    {
        var server = TestGame.Server();
        TestGame.Load("Administration");
        Engine.RunFrames(3);

        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("Administrator", login.Zone);
        Assert.Equal("administrator", login.UserName);

        TestGame.Scene<AdministrationServerConnector>().ReloadDataFiles();

        var reload = server.LastRequest("reloadDataFiles");
        Assert.NotNull(reload);
        Assert.Equal("Administrator", reload.Zone);
    }
}
