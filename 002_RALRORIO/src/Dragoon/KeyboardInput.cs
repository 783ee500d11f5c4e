/*
 * Keeps this frame's and last frame's keyboard state, so a key going down can be told apart from a
 * key held down. Update must be called once per frame, before any query.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Dragoon
{
    class KeyboardInput
    {
        public KeyboardState Previous { get; protected set; }
        public KeyboardState Current { get; protected set; }
        public void Update()
        {
            Previous = Current;
            Current = Keyboard.GetState();
        }

        /// <summary>
        /// True only on the frame a key changes from up to down. Before the first Update both
        /// states have no keys down, so a key already held at the first Update reports one press.
        /// </summary>
        public bool IsKeyPress(Keys key)
        {
            if (!Current.IsKeyDown(key)) return false;
            if (Previous.IsKeyUp(key)) return true;
            return false;
        }

        public bool IsKeyDown(Keys keys) { return Current.IsKeyDown(keys); }
        public bool IsKeyUp(Keys keys) { return Current.IsKeyUp(keys); }
    }
}
