// Stand-in for the XNA Framework 3.1: keyboard and gamepad input, fed by the stdin-driven loop of Game.Run.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Only a subset of the XNA Keys values is defined here, with the same numbers, so keys outside
    /// it cannot be named.
    /// </summary>
    public enum Keys
    {
        None = 0,
        Back = 8,
        Tab = 9,
        Enter = 13,
        Pause = 19,
        CapsLock = 20,
        Escape = 27,
        Space = 32,
        PageUp = 33,
        PageDown = 34,
        End = 35,
        Home = 36,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Insert = 45,
        Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160,
        RightShift = 161,
        LeftControl = 162,
        RightControl = 163,
        LeftAlt = 164,
        RightAlt = 165
    }

    public struct KeyboardState
    {
        private Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key)
        {
            return keys != null && Array.IndexOf(keys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        internal static KeyboardState Current;

        /// <summary>
        /// Returns the static Current value instead of polling a keyboard, so the state changes
        /// only when code in this assembly assigns it.
        /// </summary>
        public static KeyboardState GetState()
        {
            return Current;
        }
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        RightTrigger = 4194304,
        LeftTrigger = 8388608
    }

    public struct GamePadThumbSticks
    {
        private Vector2 left;
        private Vector2 right;

        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            left = leftThumbstick;
            right = rightThumbstick;
        }

        public Vector2 Left { get { return left; } }
        public Vector2 Right { get { return right; } }
    }

    public struct GamePadTriggers
    {
        private float left;
        private float right;

        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            left = leftTrigger;
            right = rightTrigger;
        }

        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }

    public struct GamePadState
    {
        private Buttons buttons;
        private GamePadThumbSticks thumbSticks;
        private GamePadTriggers triggers;
        private bool connected;

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            this.buttons = 0;
            foreach (Buttons b in buttons)
                this.buttons |= b;
            thumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            connected = true;
        }

        public bool IsConnected { get { return connected; } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
        public GamePadTriggers Triggers { get { return triggers; } }

        public bool IsButtonDown(Buttons button)
        {
            return (buttons & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !IsButtonDown(button);
        }
    }

    public static class GamePad
    {
        internal static GamePadState Current;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Only PlayerIndex.One gets Current, and any other index gets a default state with
            // IsConnected false, whereas XNA reports that controller's own state.
            return playerIndex == PlayerIndex.One ? Current : new GamePadState();
        }
    }
}
