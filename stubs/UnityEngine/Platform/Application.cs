// Stand-in for the Unity engine (UnityEngine.Application): an Android app; quitting and opened links are recorded for the host and tests.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        static Application() { Engine.Resetting += () => { QuitRequested = false; LastOpenedURL = null; targetFrameRate = -1; }; }

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static string identifier => "com.example.sniper";

        /// <summary>-1 is the platform's default rate.</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Set by Quit; the host stops running frames when it sees it.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>The last address given to OpenURL, or null.</summary>
        public static string LastOpenedURL { get; private set; }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
