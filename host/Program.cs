// The host's entry point: dotnet run --project host [-- [--frames N] [--scene Administration]]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Runs 900 frames unless "--frames N" is given; a flag with nothing after it keeps the
        // default, and a value that is not a number makes int.Parse throw.
        int frames = 900;
        int i = Array.IndexOf(args, "--frames");
        if (i >= 0 && i + 1 < args.Length) frames = int.Parse(args[i + 1]);
        int s = Array.IndexOf(args, "--scene");

        PlayerPrefs.FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        var server = GameHost.Start(s >= 0 && s + 1 < args.Length ? args[s + 1] : GameHost.FirstScene);
        server.LogRequests = true;
        // Stops at the frame limit or as soon as the game asks to quit, whichever comes first.
        for (int frame = 0; frame < frames && !Application.QuitRequested; frame++) Engine.RunFrame();
        Debug.Log(Application.QuitRequested ? "The game quit." : "Frame limit reached (" + frames + " frames) in scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ".");
        return 0;
    }
}
