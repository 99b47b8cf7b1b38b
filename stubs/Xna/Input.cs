// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): a keyboard and one Xbox 360 controller
// (player one), both answering what the current step of standard input holds (see Host.cs).
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }

    // XNA's key codes (those of Windows' virtual keys).
    public enum Keys
    {
        /// <summary>
        /// Only part of XNA's key set is declared; number pad, punctuation and media keys, among
        /// others, are absent.
        /// </summary>
        None = 0,
        Back = 8, Tab = 9, Enter = 13, Pause = 19, CapsLock = 20, Escape = 27, Space = 32,
        PageUp = 33, PageDown = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40,
        Insert = 45, Delete = 46,
        D0 = 48, D1 = 49, D2 = 50, D3 = 51, D4 = 52, D5 = 53, D6 = 54, D7 = 55, D8 = 56, D9 = 57,
        A = 65, B = 66, C = 67, D = 68, E = 69, F = 70, G = 71, H = 72, I = 73, J = 74, K = 75, L = 76, M = 77,
        N = 78, O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86, W = 87, X = 88, Y = 89, Z = 90,
        F1 = 112, F2 = 113, F3 = 114, F4 = 115, F5 = 116, F6 = 117, F7 = 118, F8 = 119, F9 = 120, F10 = 121, F11 = 122, F12 = 123,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163, LeftAlt = 164, RightAlt = 165,
    }

    // The default value holds nothing down.
    public struct KeyboardState
    {
        private readonly Keys[] held;

        internal KeyboardState(Keys[] held)
        {
            this.held = held;
        }

        public bool IsKeyDown(Keys key)
        {
            return held != null && Array.IndexOf(held, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            Keys[] held = new Keys[Host.Current.Keys.Count];
            Host.Current.Keys.CopyTo(held);
            return new KeyboardState(held);
        }
    }

    public struct GamePadButtons
    {
        public ButtonState A { get; internal set; }
        public ButtonState B { get; internal set; }
        public ButtonState X { get; internal set; }
        public ButtonState Y { get; internal set; }
        public ButtonState Back { get; internal set; }
        public ButtonState Start { get; internal set; }
        public ButtonState LeftShoulder { get; internal set; }
        public ButtonState RightShoulder { get; internal set; }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get; internal set; }
        public ButtonState Down { get; internal set; }
        public ButtonState Left { get; internal set; }
        public ButtonState Right { get; internal set; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; internal set; }
        public float Right { get; internal set; }
    }

    // The default value is a controller that is not connected, with everything released.
    public struct GamePadState
    {
        public bool IsConnected { get; internal set; }
        public GamePadButtons Buttons { get; internal set; }
        public GamePadDPad DPad { get; internal set; }
        public GamePadThumbSticks ThumbSticks { get; internal set; }
        public GamePadTriggers Triggers { get; internal set; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
            {
                return new GamePadState();
            }
            Func<string, ButtonState> button = name => Host.Current.Pad.Contains(name) ? ButtonState.Pressed : ButtonState.Released;
            // Sticks and triggers are digital here, unlike XNA's analog ones. An axis is the
            // difference of two held names, so it is -1, 0 or 1 (left and right held together give
            // 0), and a trigger is 0 or 1.
            Func<string, float> on = name => Host.Current.Pad.Contains(name) ? 1f : 0f;
            return new GamePadState
            {
                IsConnected = true,
                Buttons = new GamePadButtons
                {
                    A = button("A"), B = button("B"), X = button("X"), Y = button("Y"),
                    Back = button("Back"), Start = button("Start"),
                    LeftShoulder = button("LeftShoulder"), RightShoulder = button("RightShoulder"),
                },
                DPad = new GamePadDPad
                {
                    Up = button("DPadUp"), Down = button("DPadDown"), Left = button("DPadLeft"), Right = button("DPadRight"),
                },
                ThumbSticks = new GamePadThumbSticks
                {
                    Left = new Vector2(on("LeftStickRight") - on("LeftStickLeft"), on("LeftStickUp") - on("LeftStickDown")),
                    Right = new Vector2(on("RightStickRight") - on("RightStickLeft"), on("RightStickUp") - on("RightStickDown")),
                },
                Triggers = new GamePadTriggers { Left = on("LeftTrigger"), Right = on("RightTrigger") },
            };
        }

        // No motors here.
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            // Success is reported for any player, though only player one shows as connected; XNA
            // returns false for a controller that is not connected.
            return true;
        }
    }
}
