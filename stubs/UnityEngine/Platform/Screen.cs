// Stand-in for the Unity engine (Screen, ScreenOrientation, SleepTimeout, SystemInfo): a 1920x1080 landscape phone that keeps the settings made on it.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        static Screen() { Engine.Resetting += Reset; }

        static void Reset()
        {
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = autorotateToPortrait = autorotateToPortraitUpsideDown = true;
            sleepTimeout = DefaultSleepTimeout;
        }

        /// <summary>SleepTimeout.SystemSetting in Unity: the device's own setting.</summary>
        const int DefaultSleepTimeout = -2;

        public static int width => 1920;
        public static int height => 1080;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;

        public static int sleepTimeout { get; set; } = DefaultSleepTimeout;
    }

    public static class SystemInfo
    {
        /// <summary>One fixed id for the stand-in device.</summary>
        public static string deviceUniqueIdentifier => "standin-device-0001";
    }
}
