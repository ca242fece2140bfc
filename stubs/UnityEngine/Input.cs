// Stand-in for the Unity engine (Input, Touch, KeyCode): there is no device. Nothing is pressed
// or touched unless the host or a test says so through the internal setters; a key pressed or
// released between frames reads as down or up during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Mouse0 = 323 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        private static Touch[] current = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { int f; return downFrame.TryGetValue(key, out f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { int f; return upFrame.TryGetValue(key, out f) && f == Time.frameCount; }

        /// <summary>Host side: presses or releases a key (KeyCode.Mouse0 is the mouse button).</summary>
        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) downFrame[key] = Time.frameCount + 1;
            else if (!pressed && held.Remove(key)) upFrame[key] = Time.frameCount + 1;
        }

        /// <summary>Host side: the fingers now on the screen, by position; none lifts them all.</summary>
        internal static void SetTouches(params Vector2[] positions)
        {
            current = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++) current[i] = new Touch { position = positions[i] };
        }

        internal static void Reset()
        {
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
            current = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
