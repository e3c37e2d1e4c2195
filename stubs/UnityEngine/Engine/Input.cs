// Stand-in for UnityEngine's Input (keyboard keys), KeyCode and Cursor. The game reads its controls through Rewired;
// a test or host presses a key with Input.SetKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> s_pressedFrames = new Dictionary<KeyCode, int>();
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();

        /// <summary>True during the one frame that began after the key went down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return s_pressedFrames.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }

        /// <summary>The host's side of the keyboard: presses or releases a key; the press is seen by the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_held.Add(key))
            {
                s_pressedFrames[key] = Time.frameCount + 1;
            }
            else if (!pressed)
            {
                s_held.Remove(key);
            }
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    /// <summary>The mouse cursor's settings (MouseLockToggle locks and releases it); held as data.</summary>
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        public static bool visible { get; set; } = true;
    }
}
