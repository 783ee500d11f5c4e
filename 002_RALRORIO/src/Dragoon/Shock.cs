/*
 * Per-brain rumble: Add accumulates left and right motor strengths, and each Update shrinks them
 * and sends them to that player's gamepad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Dragoon
{
    class Shock
    {
        float left;
        float right;
        public BrainKind BrainKind;
        public Property<bool> VibrationEnabled;
        public Property<GameState> State;

        public static void StopAll()
        {
            GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Two, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Three, 0.0f, 0.0f);
            GamePad.SetVibration(PlayerIndex.Four, 0.0f, 0.0f);
        }

        public void Update()
        {
            // Decay happens before sending: after Add(1, 0), the next Update sends 0.75 and the
            // one after sends 0.5625. The pad is left untouched when vibration is off, the brain
            // is outside 0 to 3 or the state is not Play.
            this.left *= 0.75f;
            this.right *= 0.75f;
            if (this.VibrationEnabled.Value && this.BrainKind.IsPlayer() && this.State.Value == GameState.Play)
            {
                GamePad.SetVibration(BrainKind.ToPlayerIndex(), left, right);
            }
        }

        public void Add(float left, float right)
        {
            this.left += left;
            this.right += right;
        }

        public void Clear()
        {
            this.left = 0;
            this.right = 0;
        }
    }
}
