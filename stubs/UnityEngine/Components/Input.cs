// Stand-in for UnityEngine.Input: no devices; tests and the host set the values (SetKey, SetMouseButton, SetAxis, touches...).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, LeftControl = 306, LeftCommand = 310 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Per key or button: held, and the frame it last changed (a change counts as Down/Up in that frame and the next).
        static readonly Dictionary<int, KeyValuePair<bool, int>> s_buttons = new Dictionary<int, KeyValuePair<bool, int>>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        const int k_mouse = 1000;

        static Input()
        {
            PlayerLoop.OnReset += () =>
            {
                lock (s_buttons) s_buttons.Clear();
                lock (s_axes) s_axes.Clear();
                mousePosition = acceleration = Vector3.zero;
                touches = new Touch[0];
            };
        }

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>
        /// Setting the same state again stamps a new frame, so calling SetKey(key, true) twice
        /// gives a second Down; for example, a Down set at frame 5 reads true at frames 5 and 6.
        /// </summary>
        static void Set(int id, bool down)
        {
            lock (s_buttons) s_buttons[id] = new KeyValuePair<bool, int>(down, Time.frameCount);
        }
        static bool Get(int id, int edge)
        {
            KeyValuePair<bool, int> s;
            lock (s_buttons)
            {
                if (!s_buttons.TryGetValue(id, out s)) return false;
            }
            if (edge == 0) return s.Key;
            return s.Key == (edge > 0) && Time.frameCount <= s.Value + 1;
        }

        public static void SetKey(KeyCode key, bool down) { Set((int)key, down); }
        public static void SetMouseButton(int button, bool down) { Set(k_mouse + button, down); }
        public static void SetAxis(string axisName, float value) { lock (s_axes) s_axes[axisName] = value; }

        public static bool GetKey(KeyCode key) { return Get((int)key, 0); }
        public static bool GetKeyDown(KeyCode key) { return Get((int)key, 1); }
        public static bool GetKeyUp(KeyCode key) { return Get((int)key, -1); }
        public static bool GetMouseButton(int button) { return Get(k_mouse + button, 0); }
        public static bool GetMouseButtonDown(int button) { return Get(k_mouse + button, 1); }
        public static bool GetMouseButtonUp(int button) { return Get(k_mouse + button, -1); }
        /// <summary>
        /// An axis never set gives 0 here, where Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            lock (s_axes) return s_axes.TryGetValue(axisName, out v) ? v : 0f;
        }
    }
}
