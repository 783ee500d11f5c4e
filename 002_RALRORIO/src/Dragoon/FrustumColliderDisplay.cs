/*
 * A game component that draws the collider's frustums each frame, and draws nothing until
 * FrustumColliderDrawer is assigned.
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
    class FrustumColliderDisplay : DrawableGameComponent
    {
        public FrustumColliderDrawer FrustumColliderDrawer;

        public FrustumColliderDisplay(Game game)
            : base(game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // Null is skipped, so the component can be added before the collider exists.
            if (FrustumColliderDrawer != null) FrustumColliderDrawer.Draw();
            base.Draw(gameTime);
        }
    }
}
