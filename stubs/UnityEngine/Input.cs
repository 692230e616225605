// Stand-in for Unity's Input: own code. Keys, the mouse and touches are fed by the host or a test
// through StandIn.Player's input methods; a key pressed before a frame is "down" during that frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_queuedDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_queuedUp = new HashSet<KeyCode>();
        private static readonly List<Touch> s_touches = new List<Touch>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }
        public static bool touchSupported { get { return true; } }

        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(string key) { return GetKeyDown(Parse(key)); }
        public static bool GetKeyUp(string key) { return GetKeyUp(Parse(key)); }
        public static bool GetKey(string key) { return GetKey(Parse(key)); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        /// <summary>
        /// An axis that was never set gives 0 here. Unity throws an ArgumentException for an axis
        /// name that is not defined in its Input Manager.
        /// </summary>
        public static float GetAxis(string name)
        {
            float v;
            return s_axes.TryGetValue(name, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string name) { return GetAxis(name); }

        /// <summary>
        /// Buttons always read false in this stub. Unity reports the named Input Manager button and
        /// throws an ArgumentException for an unknown name.
        /// </summary>
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButtonUp(string name) { return false; }
        public static bool GetButton(string name) { return false; }

        /// <summary>
        /// An unknown name becomes KeyCode.None, so the query reads false, while Unity throws an
        /// ArgumentException. Names here are the enum's names, so Unity's key names such as "up" or
        /// "left shift" are not recognized.
        /// </summary>
        private static KeyCode Parse(string key)
        {
            KeyCode k;
            if (key.Length == 1 && char.IsLetter(key[0])) key = key.ToUpperInvariant();
            return System.Enum.TryParse(key, true, out k) ? k : KeyCode.None;
        }

        // ---- fed by StandIn.Player ----

        internal static void QueueKey(KeyCode key, bool down)
        {
            if (down) s_queuedDown.Add(key);
            else s_queuedUp.Add(key);
        }

        internal static void SetAxis(string name, float value) { s_axes[name] = value; }

        internal static void SetTouches(IEnumerable<Touch> touches)
        {
            s_touches.Clear();
            s_touches.AddRange(touches);
        }

        internal static void BeginFrame()
        {
            foreach (KeyCode k in s_queuedDown) { s_down.Add(k); s_held.Add(k); }
            foreach (KeyCode k in s_queuedUp) { s_up.Add(k); s_held.Remove(k); }
            s_queuedDown.Clear();
            s_queuedUp.Clear();
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }

        internal static void ResetAll()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queuedDown.Clear(); s_queuedUp.Clear();
            s_touches.Clear(); s_axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
