// Stand-in for the Unity engine API (UnityEngine.Input, Touch, KeyCode): not Unity, only what the game's scripts call; the host sets the state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        A = 97, C = 99, D, E, Q = 113, S = 115, W = 119, RightControl = 305, LeftControl
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), prev = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];
        static Vector3 mouse, accel;

        internal static void ResetState()
        {
            held.Clear(); prev.Clear(); down.Clear(); up.Clear(); axes.Clear();
            touchList = new Touch[0];
            mouse = accel = Vector3.zero;
        }

        internal static void NextFrame()
        {
            down.Clear(); up.Clear();
            foreach (string k in held) if (!prev.Contains(k)) down.Add(k);
            foreach (string k in prev) if (!held.Contains(k)) up.Add(k);
            prev.Clear();
            prev.UnionWith(held);
        }

        static void Set(string k, bool on) { if (on) held.Add(k); else held.Remove(k); }
        public static void SetKey(KeyCode key, bool pressed) { Set("k" + (int)key, pressed); }
        public static void SetMouseButton(int button, bool pressed) { Set("m" + button, pressed); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void SetAcceleration(Vector3 value) { accel = value; }


        public static bool GetKey(KeyCode key) { return held.Contains("k" + (int)key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("k" + (int)key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains("k" + (int)key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("m" + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("m" + button); }
        /// <summary>
        /// Gives back exactly the value last set, with no smoothing, and 0 for an axis never set,
        /// unlike Unity, which smooths key-driven axes and throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static Vector3 acceleration { get { return accel; } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }
}
