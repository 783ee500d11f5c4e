/*
 * Keeps the current and previous gamepad and keyboard snapshots for one player, so presses and
 * releases are reported only on the frame they change. Update must run once per frame before
 * IsPress or IsRelease, and Reset seeds both snapshots as held, so nothing counts as a new press
 * right after it.
 */
namespace RALRORIO.Dragoon.RingSelect
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    internal class Input
    {
        private static readonly KeyboardState initialKeyboardState = new KeyboardState(Keys.Z, Keys.X);

        public PlayerIndex PlayerIndex;

        private GamePadState previous;
        private GamePadState current;
        private KeyboardState previousKeyboardState;
        private KeyboardState currentKeyboardState;

        public void Update()
        {
            this.previous = this.current;
            this.current = GamePad.GetState(PlayerIndex);

            this.previousKeyboardState = this.currentKeyboardState;
            this.currentKeyboardState = Keyboard.GetState(PlayerIndex);
        }

        public bool IsPress(Buttons button)
        {
            return current.IsButtonDown(button) && previous.IsButtonUp(button);
        }

        public bool IsPress(Keys key)
        {
            return currentKeyboardState.IsKeyDown(key) && previousKeyboardState.IsKeyUp(key);
        }

        public bool IsRelease(Buttons button)
        {
            return current.IsButtonUp(button) && previous.IsButtonDown(button);
        }

        public bool IsRelease(Keys key)
        {
            return currentKeyboardState.IsKeyUp(key) && previousKeyboardState.IsKeyDown(key);
        }

        public void Reset()
        {
            // Casting -1 sets every button flag, so all buttons look held. None can report a press
            // until it is released and pushed again.
            this.previous = this.current = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(unchecked((Buttons)(-1))), new GamePadDPad());
            // Z and X start held for the same reason.
            this.previousKeyboardState = this.currentKeyboardState = initialKeyboardState;
        }
    }
}
