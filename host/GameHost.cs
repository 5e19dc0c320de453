// The start of the program: does the engine's part. It registers the scene builders, starts the stand-in
// game server with its data, sets the sign-in account and the push registration id and loads the first
// scene; Program runs the frames.
using System;
using System.IO;
using GameServer;
using Google;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameHost
{
    public const string FirstScene = "Authorization";

    /// <summary>The made-up account the Google sign-in stand-in signs in as.</summary>
    public static GoogleSignInUser Account => new GoogleSignInUser { DisplayName = "Sniper", Email = "sniper@example.com", IdToken = "google-token" };

    /// <summary>The made-up registration id the push service stand-in hands the game.</summary>
    public const string PushRegistrationId = "push-registration-id";

    public static string DataFile => Path.Combine(AppContext.BaseDirectory, "ServerData.json");

    public static void RegisterScenes()
    {
        Engine.RegisterScene("Authorization", Scenes.Authorization);
        Engine.RegisterScene("MainMenu", Scenes.MainMenu);
        Engine.RegisterScene("Administration", Scenes.Administration);
        Scenes.RegisterMaps();
    }

    /// <summary>Starts the stand-in server where the server settings asset points the game, with the given data file.</summary>
    public static StandInServer StartServer(string dataFile)
    {
        var server = Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings").ActiveServer;
        var standIn = new StandInServer(server.IP, server.Port);
        standIn.LoadFile(dataFile);
        standIn.Start();
        Debug.Log("Game server stand-in listening on " + server.IP + ":" + server.Port);
        return standIn;
    }

    /// <summary>Everything up to the first frame: scenes, server, account, the first scene (or the one named).</summary>
    public static StandInServer Start(string scene = FirstScene)
    {
        RegisterScenes();
        var server = StartServer(DataFile);
        GoogleSignIn.StandInAccount = Account;
        UTNotifications.Manager.StandInRegistrationId = PushRegistrationId;
        SceneManager.LoadScene(scene);
        return server;
    }
}
