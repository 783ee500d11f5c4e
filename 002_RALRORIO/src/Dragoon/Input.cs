/*
 * Polls one player's keyboard and gamepad each Update, folds them into a set of InputButtons flags
 * and hands that set to the held InputState; the reported brain kind is derived from Player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Dragoon
{
    class Input : IInput
    {
        /// <summary>
        /// Selects both the devices read in Update and the brain kind that is reported.
        /// </summary>
        public PlayerIndex Player;

        readonly InputState state = new InputState();

        public InputState State
        {
            get { return state; }
        }

        public BrainKind BrainKind
        {
            get { return Helper.ToBrainKind(Player); }
        }

        public void Update()
        {
            KeyboardState keyboardState = Keyboard.GetState(Player);

            InputButtons buttons = InputButtons.None;

            GamePadState padState = GamePad.GetState(Player);

            // A direction is set by its key, its d-pad button, or the left stick pushed past 0.5
            // of its range.
            if (keyboardState.IsKeyDown(Keys.A) || padState.IsButtonDown(Buttons.DPadLeft) || padState.ThumbSticks.Left.X < -0.5f) 
                buttons |= InputButtons.Left;

            if (keyboardState.IsKeyDown(Keys.D) || padState.IsButtonDown(Buttons.DPadRight) || padState.ThumbSticks.Left.X > 0.5f) 
                buttons |= InputButtons.Right;

            if (keyboardState.IsKeyDown(Keys.W) || padState.IsButtonDown(Buttons.DPadUp) || padState.ThumbSticks.Left.Y > 0.5f)
                buttons |= InputButtons.Up;

            if (keyboardState.IsKeyDown(Keys.S) || padState.IsButtonDown(Buttons.DPadDown) || padState.ThumbSticks.Left.Y < -0.5f)
                buttons |= InputButtons.Down;

            // One press sets both Action and Okay.
            if (keyboardState.IsKeyDown(Keys.Z) || padState.IsButtonDown(Buttons.A))
            {
                buttons |= InputButtons.Action;
                buttons |= InputButtons.Okay;
            }

            if (keyboardState.IsKeyDown(Keys.B) || padState.IsButtonDown(Buttons.B))
                buttons |= InputButtons.Cancel;

            if (keyboardState.IsKeyDown(Keys.X) || padState.IsButtonDown(Buttons.X))
                buttons |= InputButtons.Slash;

            if (keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift) || padState.IsButtonDown(Buttons.LeftShoulder))
                buttons |= InputButtons.Shift;

            if (keyboardState.IsKeyDown(Keys.C) || padState.IsButtonDown(Buttons.RightShoulder))
                buttons |= InputButtons.Guard;

            // LeftShoulder also sets Shift above, so on a gamepad that button raises both flags
            // together.
            if (keyboardState.IsKeyDown(Keys.V) || padState.IsButtonDown(Buttons.LeftShoulder))
                buttons |= InputButtons.Dodge;

            // All flags go over in one call per frame; a button not held this frame stays clear in
            // buttons.
            state.Update(buttons);
        }
    }
}
