// Stand-in for the Unity engine: Input, fed by the host (Input.SetButton, SetKeyDown, mousePosition
// setter). Down / Up are true for one frame. KeyCode.Mouse0 follows "Fire1".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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
        public static bool GetButtonDown(string buttonName) => s_Buttons.TryGetValue(buttonName, out var s) && s.down;
        /// <summary>
        /// A button name never fed gives false here; Unity throws for a button not set up in the
        /// Input Manager.
        /// </summary>
        public static bool GetButtonUp(string buttonName) => s_Buttons.TryGetValue(buttonName, out var s) && s.up;

        public static bool GetKeyDown(KeyCode key) => s_Keys.TryGetValue(key, out var s) && s.down || key == KeyCode.Mouse0 && GetButtonDown("Fire1");

        /// <summary>Screen position of the pointer; the host may set it.</summary>
        public static Vector3 mousePosition { get => s_MousePosition; set => s_MousePosition = value; }

        public static bool multiTouchEnabled { get; set; } = true;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        Mouse0 = 323
    }
}
