/*
 * Reverses the direction of a Transit each time L is pressed, clamping its Amount to -1..2 first.
 * Key states are kept from one Update call to the next for edge detection.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO.XModel;
using RALRORIO;
using Device = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using String = System.String;

namespace RALRORIO.Dragoon
{
    class TransitControl
    {
        public Transit Transit;

        KeyboardState previousKeyboardState;
        KeyboardState currentKeyboardState;

        public void Update()
        {

            previousKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            // Comparing with the previous state fires once per press, not on every frame the key
            // is held.
            if (currentKeyboardState.IsKeyDown(Keys.L)
                && previousKeyboardState.IsKeyUp(Keys.L))
            {
                if (Transit.Velocity >= 0)
                {
                    Transit.Amount = MathHelper.Clamp(Transit.Amount, -1, 2);
                    // 0.016666668 is 1/60. A zero Velocity counts as forward, so it is turned
                    // backward.
                    Transit.Velocity = -0.016666668f;
                }
                else
                {
                    Transit.Amount = MathHelper.Clamp(Transit.Amount, -1, 2);
                    Transit.Velocity = 0.016666668f;
                }
            }
        }
    }
}
