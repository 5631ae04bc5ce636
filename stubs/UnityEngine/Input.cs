// Part of a plain stand-in for the Unity engine: Input, answering from state that the host feeds (SetMousePosition, SetMouseButton, SetKey, SetAxis).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        // the keys the code names, and the ones the game's input settings (Configs/Input.myn) can list
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows, RightWindows,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downIn = new Dictionary<KeyCode, int>(), upIn = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // A change that the host makes counts as "down"/"up" in the next frame that runs (and for direct calls until then).
        // An axis keeps the value the host gave it until the host changes it.
        static int Now { get { return EngineHost.inFrame ? Time.frameCount : Time.frameCount + 1; } }

        // ---- host side
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == held.Contains(key)) return;
            if (down) { held.Add(key); downIn[key] = Time.frameCount + 1; }
            else { held.Remove(key); upIn[key] = Time.frameCount + 1; }
        }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        internal static void Reset() { mouse = Vector3.zero; held.Clear(); downIn.Clear(); upIn.Clear(); axes.Clear(); }

        // ---- game side
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return downIn.TryGetValue(key, out int f) && f == Now; }
        public static bool GetKeyUp(KeyCode key) { return upIn.TryGetValue(key, out int f) && f == Now; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
    }
}
