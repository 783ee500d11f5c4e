/*
 * Loops the first animation player of a card frame and draws it, only while Visible, at the world
 * matrix from the last Update.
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
    class CardFrame
    {
        public readonly global::RALRORIO.Animator Animator = new global::RALRORIO.Animator();
        private Matrix world = Matrix.Identity;
        public bool Visible;

        public void Update(Matrix world)
        {
            this.world = world;

            var time = Animator.Players[0].Time;
            // Time advances by one per Update and wraps to 0 on reaching 120, so 119 becomes 120
            // and then resets to 0.
            if ((time += 1) >= 120) time = 0;
            Animator.Players[0].Time = time;
        }

        public void Draw()
        {
            if (Visible)
            {
                Animator.Update(world);
                Animator.Draw();
            }
        }
    }
}
