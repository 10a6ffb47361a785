// Stands in for the Unity engine: keyboard Input with Unity's default axes, and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// These members are numbered from 0 upward in the listed order, unlike Unity's KeyCode, where
    /// for example A is 97.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> goingDown = new HashSet<KeyCode>(), goingUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static float horizontal, vertical;

        // The host's side: the key goes down or up before the next frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) goingDown.Add(key);
            if (!pressed && held.Remove(key)) goingUp.Add(key);
        }

        internal static void NextFrame()
        {
            (down, goingDown) = (goingDown, new HashSet<KeyCode>());
            (up, goingUp) = (goingUp, new HashSet<KeyCode>());
            horizontal = Smooth(horizontal, GetAxisRaw("Horizontal"));
            vertical = Smooth(vertical, GetAxisRaw("Vertical"));
        }

        // Unity's default axes: sensitivity and gravity 3, snapping to 0 on reversal.
        static float Smooth(float value, float target)
        {
            if (target != 0f && value != 0f && Mathf.Sign(target) != Mathf.Sign(value)) value = 0f;
            return Mathf.MoveTowards(value, target, 3f * Time.frameDeltaTime);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKeyDown => down.Count > 0;

        /// <summary>
        /// An axis name other than these two gives 0 here, while Unity throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0f;

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal") return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
            return 0f;
        }

        static float Pair(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
    }
}
