using GameServer;
using UnityEngine;
using Xunit;

public class AdminTests : EngineTest
{
    // J06: the admin tool connects, logs in to the "Administrator" zone and asks the server to reload its data files.
    [Fact]
    public void ReloadDataFilesLogsInAsAdministratorAndSendsTheCommand()
    {
        var server = TestGame.Server();
        var scene = new SceneFiller();
        scene.Table["AdministrationServerConnector.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        AdministrationServerConnector admin;
        using (Engine.Suspend())
            admin = (AdministrationServerConnector)scene.Add(new GameObject("Administration"), typeof(AdministrationServerConnector));
        Engine.RunFrames(3);

        var login = server.LastRequest(StandInServer.Login);
        Assert.Equal("Administrator", login.Zone);
        Assert.Equal("administrator", login.UserName);

        admin.ReloadDataFiles();

        var reload = server.LastRequest("reloadDataFiles");
        Assert.NotNull(reload);
        Assert.Equal("Administrator", reload.Zone);
    }
}
