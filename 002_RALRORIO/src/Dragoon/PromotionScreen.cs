/*
 * The trial's offer to buy the full game: two choices read from the owner player's input as
 * Dragoon.Input maps it, on the frame a button goes down. Up or Down moves the cursor between them;
 * Okay hides the screen and raises Click with the chosen State.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class PromotionScreen : DrawableGameComponent
    {
        public enum State
        {
            BuyFullGame,
            ContinueTrialGame,
        }

        const string Title = "Thank you for playing!";
        static readonly string[] choices = new string[] { "Buy Full Game", "Continue Trial Game" };
        readonly Settings settings;
        readonly Input input = new Input();
        CustomSpriteFont font;
        int selectedIndex;

        public event Action<State> Click;

        public PromotionScreen(Game game, Settings settings)
            : base(game)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Reads the input once, so a button already held does not count as pressed.
        /// </summary>
        public void Show()
        {
            this.selectedIndex = 0;
            ReadInput();
            this.Enabled = true;
            this.Visible = true;
        }

        protected override void LoadContent()
        {
            this.font = new CustomSpriteFont(this.Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        void ReadInput()
        {
            this.input.Player = this.settings.OwnerPlayer.Value;
            this.input.Update();
        }

        public override void Update(GameTime gameTime)
        {
            ReadInput();
            InputButtons pressed = this.input.State.Current & ~this.input.State.Previous;
            if ((pressed & (InputButtons.Up | InputButtons.Down)) != 0)
            {
                this.selectedIndex = 1 - this.selectedIndex;
            }
            else if ((pressed & InputButtons.Okay) != 0)
            {
                this.Enabled = false;
                this.Visible = false;
                if (this.Click != null)
                {
                    this.Click((State)this.selectedIndex);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            float scale = 0.75f * this.GraphicsDevice.Viewport.Width / 1280f;
            Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * 0.5f, this.GraphicsDevice.Viewport.Height * 0.4f);
            Vector2 size = this.font.MeasureString(Title, scale);
            this.font.DrawString(Title, new Vector2(position.X - size.X * 0.5f, position.Y), Color.White, scale);
            position.Y += size.Y * 2.5f;
            for (int i = 0; i < choices.Length; i++)
            {
                size = this.font.MeasureString(choices[i], scale);
                this.font.DrawString(choices[i], new Vector2(position.X - size.X * 0.5f, position.Y), i == this.selectedIndex ? Color.Orange : Color.White, scale);
                position.Y += size.Y * 1.25f;
            }
            base.Draw(gameTime);
        }
    }
}
