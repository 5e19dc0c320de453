// Stand-in for the Unity engine (Cursor, CursorLockMode): keeps the cursor settings.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1
    }

    public static class Cursor
    {
        static Cursor() { Engine.Resetting += () => { visible = true; lockState = CursorLockMode.None; }; }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
