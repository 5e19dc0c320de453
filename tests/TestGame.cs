using System;
using System.Linq;
using System.Reflection;
using GameServer;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts the game as the host does, against the stand-in server with the host's data file.</summary>
public static class TestGame
{
    static System.Collections.Generic.Dictionary<FieldInfo, Func<object>> initial;

    /// <summary>The game's own static state (connection, profile, cached assets) back to a fresh process's:
    /// each static field as its initializer left it (a new object of the same type for a mutable one) or empty.</summary>
    public static void ResetGameStatics()
    {
        if (initial == null)
            initial = typeof(SmartFoxConnection).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => Fresh(f.GetValue(null)));
        foreach (var pair in initial) pair.Key.SetValue(null, pair.Value());
    }

    static Func<object> Fresh(object value)
    {
        if (value == null || value is string || value.GetType().IsValueType) return () => value;
        var type = value.GetType();
        if (value is Array array) return () => array.Clone();
        if (value is UnityEngine.Object || value is Delegate || type.GetConstructor(Type.EmptyTypes) == null) return () => null;
        return () => Activator.CreateInstance(type);
    }

    /// <summary>Registers the scenes and starts the stand-in server with the host's data; nothing is loaded yet.</summary>
    public static StandInServer Server()
    {
        ResetGameStatics();
        GameHost.RegisterScenes();
        return GameHost.StartServer(GameHost.DataFile);
    }

    /// <summary>Loads a scene and runs frames until it is the active one and its Start has run.</summary>
    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.RunFrames(2);
    }

    /// <summary>The host's start, signed in with the host's account, run until the main menu is up.</summary>
    public static StandInServer StartToMainMenu()
    {
        ResetGameStatics();
        var server = GameHost.Start();
        if (!Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && MainMenuController.Instance != null, 60))
            throw new Exception("The main menu did not open; scene " + SceneManager.GetActiveScene().name);
        Engine.RunFrames(3);
        return server;
    }

    public static ISFSObject Json(string json) { return SFSObject.NewFromJsonData(json); }

    /// <summary>The current scene's one instance of a game component (shown or not), as the host's builder placed it.</summary>
    public static T Scene<T>() where T : Component { return SceneFiller.Current.Controller<T>(); }
}
