// Stand-in for UnityEngine.Input and the IMGUI Event: the host presses keys, mouse buttons and touches through the setters here; GetKeyDown is true only in the frame the key went down.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> _keysHeld = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> _keysUp = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static Touch[] _touches = new Touch[0];

        public static string[] JoystickNames { get; set; } = new string[0];
        public static Vector3 mousePosition { get; set; }

        /// <summary>Host setter: presses or releases a key (mouse buttons are KeyCode.Mouse0 and Mouse1) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed == _keysHeld.ContainsKey(key)) return;
            if (pressed) _keysHeld[key] = Time.frameCount + 1;
            else
            {
                _keysHeld.Remove(key);
                _keysUp[key] = Time.frameCount + 1;
            }
        }

        /// <summary>Host setter: the touches of the next frames.</summary>
        public static void SetTouches(params Touch[] touches) { _touches = touches; }

        public static bool GetKey(KeyCode key) { return _keysHeld.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { return _keysHeld.TryGetValue(key, out var frame) && frame == Time.frameCount; }
        internal static KeyCode[] KeysDown() { return _keysHeld.Where(k => k.Value == Time.frameCount).Select(k => k.Key).ToArray(); }

        public static bool GetKeyUp(KeyCode key) { return _keysUp.TryGetValue(key, out var frame) && frame == Time.frameCount; }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>Host setter: moves an axis (a stick, the mouse wheel) to a value it keeps until set again.</summary>
        public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

        /// <summary>An axis the host never moved reads 0.</summary>
        public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out var value) ? value : 0f; }

        public static string[] GetJoystickNames() { return JoystickNames; }

        public static Touch[] touches { get { return _touches; } }
        public static int touchCount { get { return _touches.Length; } }

        internal static void Reset()
        {
            _keysHeld.Clear();
            _keysUp.Clear();
            _axes.Clear();
            _touches = new Touch[0];
            JoystickNames = new string[0];
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
    }

    public enum EventType { KeyDown = 4 }

    /// <summary>The IMGUI event of the current OnGUI call; the engine sets it for each key that goes down.</summary>
    public class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }
}
