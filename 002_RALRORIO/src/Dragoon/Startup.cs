/*
 * Shows the title screen for a few updates, then replaces itself and the title screen with
 * DragoonCore.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    internal class Startup : DrawableGameComponent
    {
        TitleScreen titleScreen;
        int wait = 2;

        public Startup(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            this.Game.Components.Add(this.titleScreen = new TitleScreen(this.Game) { Velocity = 1.0f });
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // wait starts at 2, so the first two Updates only decrement it and the third swaps the
            // components. Resetting elapsed time keeps the swap's duration out of the next update.
            if (--this.wait < 0)
            {
                this.Game.Components.Remove(this);
                this.Game.Components.Remove(this.titleScreen);
                this.Game.Components.Add(new DragoonCore(this.Game));
                System.GC.Collect();
                this.Game.ResetElapsedTime();
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            this.GraphicsDevice.Clear(Color.White);
            base.Draw(gameTime);
            // Skips further Draw calls until the next Update, so at most one draw follows each
            // update.
            this.Game.SuppressDraw();
        }
    }
}
