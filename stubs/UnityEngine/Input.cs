// Stands in for UnityEngine.Input, KeyCode, Touch and TouchPhase: keys, taps and typed text come from the host and latch per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<KeyCode> queued = new List<KeyCode>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<KeyCode> releaseNext = new List<KeyCode>();
        private static readonly List<Vector2> queuedTaps = new List<Vector2>();
        private static readonly List<Touch> current = new List<Touch>();
        private static int nextFingerId;

        public static Vector3 mousePosition { get; private set; }

        static Input()
        {
            Engine.BeforeFrame += Latch;
            Engine.Resetting += Clear;
        }

        // The host's side: each takes effect at the start of the next frame.
        public static void HostPressKey(KeyCode key) { queued.Add(key); }
        public static void HostTap(float x, float y) { queuedTaps.Add(new Vector2(x, y)); }

        private static void Clear()
        {
            queued.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
            releaseNext.Clear();
            queuedTaps.Clear();
            current.Clear();
            mousePosition = Vector3.zero;
        }

        // Last frame's presses come up, last frame's taps end, then what the host queued goes down.
        private static void Latch()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode key in releaseNext)
            {
                held.Remove(key);
                up.Add(key);
            }
            releaseNext.Clear();
            for (int i = current.Count - 1; i >= 0; i--)
            {
                Touch t = current[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    current.RemoveAt(i);
                    continue;
                }
                // A tap never reports Moved or Stationary. It is Began in one frame, Ended in the
                // next, and dropped in the frame after.
                t.phase = TouchPhase.Ended;
                current[i] = t;
            }
            foreach (KeyCode key in queued)
                Press(key);
            queued.Clear();
            foreach (Vector2 p in queuedTaps)
            {
                current.Add(new Touch { fingerId = nextFingerId++, position = p, phase = TouchPhase.Began });
                mousePosition = new Vector3(p.x, p.y, 0f);
                Press(KeyCode.Mouse0);
            }
            queuedTaps.Clear();
        }

        /// <summary>
        /// A press lasts one frame. It is down and held in the frame it latches and up in the next,
        /// however long the host means it to be held; in Unity a key stays held until it is
        /// released.
        /// </summary>
        private static void Press(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
            releaseNext.Add(key);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // The default input manager's virtual buttons.
        private static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
                case "Fire3": return new[] { KeyCode.Mouse2, KeyCode.LeftCommand };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
                case "Cancel": return new[] { KeyCode.Escape };
                default:
                    // An unknown button name logs an error here and reads as not pressed, whereas
                    // Unity throws an ArgumentException for it.
                    Debug.LogError("Input Button " + name + " is not setup.");
                    return new KeyCode[0];
            }
        }

        private static bool AnyOf(string name, HashSet<KeyCode> set)
        {
            foreach (KeyCode key in ButtonKeys(name))
            {
                if (set.Contains(key))
                    return true;
            }
            return false;
        }

        public static bool GetButton(string buttonName) { return AnyOf(buttonName, held); }
        public static bool GetButtonDown(string buttonName) { return AnyOf(buttonName, down); }

        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
    }
}
