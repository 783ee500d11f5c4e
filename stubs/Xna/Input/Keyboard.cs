// Stand-in for XNA Framework 3.1: the keyboard, held keys read from standard input; it belongs to player One.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Only a few of XNA's keys are defined here.
    /// </summary>
    public enum Keys
    {
        Enter = 13,
        Escape = 27,
        A = 65,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z,
        F11 = 122,
        LeftShift = 160,
        RightShift = 161,
    }

    public struct KeyboardState
    {
        private readonly Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return this.keys != null && Array.IndexOf(this.keys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !this.IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            // Keys come from the last line StandardInput read, not from a hardware keyboard as in
            // XNA.
            return new KeyboardState(StandardInput.HeldKeys);
        }

        public static KeyboardState GetState(PlayerIndex playerIndex)
        {
            return playerIndex == PlayerIndex.One ? GetState() : new KeyboardState();
        }
    }
}
