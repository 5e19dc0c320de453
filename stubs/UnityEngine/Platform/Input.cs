// Stand-in for the Unity engine (Input, Touch, TouchPhase, KeyCode): no keys, and no touches and the pointer at (0,0) unless a test sets them.

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>
    /// Tests set the input with the setters below (touches, mousePosition); it stays as set until
    /// changed or until the engine resets.
    /// </summary>
    public static class Input
    {
        static Touch[] current = new Touch[0];

        static Input() { Engine.Resetting += () => { current = new Touch[0]; mousePosition = Vector3.zero; }; }

        /// <summary>The touches of this frame; a copy each time, as in Unity. Setting replaces them (null for none).</summary>
        public static Touch[] touches
        {
            get => (Touch[])current.Clone();
            set => current = value != null ? (Touch[])value.Clone() : new Touch[0];
        }

        public static int touchCount => current.Length;

        public static Touch GetTouch(int index) { return current[index]; }

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return false; }
    }
}
