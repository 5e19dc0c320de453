using GameServer;
using Sfs2X.Entities.Data;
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

    // J06: a command sent to wait for its reply hands the server's answer to its callback.
    [Fact]
    public void ACommandsReplyReachesItsCallback()
    {
        var server = TestGame.Server();
        var stats = new SFSObject();
        stats.PutInt("usersOnline", 37);
        server.Reply("getServerStats", stats);
        TestGame.Load("Administration");
        Engine.RunFrames(3);

        ISFSObject received = null;
        TestGame.Scene<AdministrationServerConnector>().SendCommandAndWaitForResponse("getServerStats", reply => received = reply);
        Engine.RunFrames(3);

        Assert.NotNull(received);
        Assert.Equal(37, received.GetInt("usersOnline"));
    }
}
