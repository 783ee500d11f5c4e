// Stand-in for XNA Framework 3.1: four connected gamepads, held buttons read from standard input, thumbsticks at rest.
namespace Microsoft.Xna.Framework.Input
{
    [System.Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftShoulder = 256,
        RightShoulder = 512,
        A = 4096,
        B = 8192,
        X = 16384,
        LeftThumbstickLeft = 2097152,
        LeftThumbstickRight = 1073741824,
    }

    public enum ButtonState
    {
        Released,
        Pressed,
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; }
    }

    public struct GamePadTriggers
    {
    }

    public struct GamePadDPad
    {
    }

    public struct GamePadButtons
    {
        internal readonly Buttons held;

        public GamePadButtons(Buttons buttons)
        {
            this.held = buttons;
        }

        public ButtonState Back
        {
            get { return (this.held & Buttons.Back) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        }

        public ButtonState Start
        {
            get { return (this.held & Buttons.Start) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        }
    }

    public struct GamePadState
    {
        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            this.ThumbSticks = thumbSticks;
            this.Buttons = buttons;
        }

        public GamePadThumbSticks ThumbSticks { get; }

        public GamePadButtons Buttons { get; }

        public bool IsButtonDown(Buttons button)
        {
            return (this.Buttons.held & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !this.IsButtonDown(button);
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Thumbsticks and triggers are always at rest here and only the buttons from
            // StandardInput.HeldButtons are read; XNA reads the controller.
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(StandardInput.HeldButtons[(int)playerIndex]), new GamePadDPad());
        }

        /// <summary>
        /// Vibration is ignored in this stub; XNA drives the controller's motors.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
        }
    }
}
