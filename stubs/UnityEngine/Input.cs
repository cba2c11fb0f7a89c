// Stand-in for the Unity engine: Input, fed by the host (Input.SetButton, SetKeyDown, mousePosition
// setter). Down / Up are true for one frame. Mouse button 0 and a single touch follow "Fire1".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public static class Input
    {
        sealed class ButtonState { public bool held, down, up; public readonly List<bool> queued = new List<bool>(); }
        static readonly Dictionary<string, ButtonState> s_Buttons = new Dictionary<string, ButtonState>();
        static readonly Dictionary<KeyCode, ButtonState> s_Keys = new Dictionary<KeyCode, ButtonState>();
        static Vector3 s_MousePosition = new Vector3(540f, 960f, 0f);

        internal static void ResetState()
        {
            s_Buttons.Clear(); s_Keys.Clear();
            s_MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            multiTouchEnabled = true;
        }

        // ---------------------------------------------------------------- host feed
        /// <summary>Host: press (down = true) or release a virtual button ("Fire1"...). Takes effect on the next frame.</summary>
        public static void SetButton(string buttonName, bool down) => Get(s_Buttons, buttonName).queued.Add(down);
        /// <summary>Host: press and release a key; GetKeyDown is true on the next frame, GetKeyUp the frame after.</summary>
        public static void SetKeyDown(KeyCode key) { var s = Get(s_Keys, key); s.queued.Add(true); s.queued.Add(false); }
        /// <summary>Host: hold (down = true) or release a key.</summary>
        public static void SetKey(KeyCode key, bool down) => Get(s_Keys, key).queued.Add(down);

        static ButtonState Get<TK>(Dictionary<TK, ButtonState> d, TK key)
        {
            if (!d.TryGetValue(key, out var s)) d[key] = s = new ButtonState();
            return s;
        }

                internal static void BeginFrame()
        {
            foreach (var s in s_Buttons.Values) Advance(s);
            foreach (var s in s_Keys.Values) Advance(s);
        }
        // one transition a frame: a press and a release queued together give Down this frame and Up the next
        static void Advance(ButtonState s)
        {
            s.down = s.up = false;
            while (s.queued.Count > 0 && s.queued[0] == s.held) s.queued.RemoveAt(0);
            if (s.queued.Count == 0) return;
            s.held = s.queued[0];
            s.queued.RemoveAt(0);
            if (s.held) s.down = true; else s.up = true;
        }

        // ---------------------------------------------------------------- game side
        public static bool GetButton(string buttonName) => s_Buttons.TryGetValue(buttonName, out var s) && s.held;
        public static bool GetButtonDown(string buttonName) => s_Buttons.TryGetValue(buttonName, out var s) && s.down;
        public static bool GetButtonUp(string buttonName) => s_Buttons.TryGetValue(buttonName, out var s) && s.up;
        public static float GetAxis(string axisName) => GetButton(axisName) ? 1f : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static bool GetKey(KeyCode key) => s_Keys.TryGetValue(key, out var s) && s.held || key == KeyCode.Mouse0 && GetButton("Fire1");
        public static bool GetKeyDown(KeyCode key) => s_Keys.TryGetValue(key, out var s) && s.down || key == KeyCode.Mouse0 && GetButtonDown("Fire1");
        public static bool GetKeyUp(KeyCode key) => s_Keys.TryGetValue(key, out var s) && s.up || key == KeyCode.Mouse0 && GetButtonUp("Fire1");
        public static bool GetKey(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyUp(k);

        public static bool GetMouseButton(int button) => button == 0 ? GetButton("Fire1") : GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => button == 0 ? GetButtonDown("Fire1") : GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => button == 0 ? GetButtonUp("Fire1") : GetKeyUp(KeyCode.Mouse0 + button);

        public static bool anyKey => GetButton("Fire1") || AnyHeld(s_Keys);
        public static bool anyKeyDown => GetButtonDown("Fire1") || AnyDown(s_Keys);
        static bool AnyHeld(Dictionary<KeyCode, ButtonState> d) { foreach (var s in d.Values) if (s.held) return true; return false; }
        static bool AnyDown(Dictionary<KeyCode, ButtonState> d) { foreach (var s in d.Values) if (s.down) return true; return false; }

        /// <summary>Screen position of the pointer; the host may set it.</summary>
        public static Vector3 mousePosition { get => s_MousePosition; set => s_MousePosition = value; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => false;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static int touchCount => GetButton("Fire1") || GetButtonUp("Fire1") ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            var phase = GetButtonDown("Fire1") ? TouchPhase.Began : GetButtonUp("Fire1") ? TouchPhase.Ended : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = s_MousePosition, rawPosition = s_MousePosition, phase = phase, tapCount = 1, deltaTime = Time.deltaTime };
        }
        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };
        public static Vector3 acceleration => new Vector3(0f, 0f, -1f);
        public static void ResetInputAxes() { foreach (var s in s_Buttons.Values) { s.held = s.down = s.up = false; s.queued.Clear(); } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
