/*
 * A list of menu items, one centered line each, read from the owner player's input as
 * Dragoon.Input maps it, on the frame a button goes down: Up and Down move the cursor (wrapping),
 * Okay calls the chosen item's handler, and Cancel calls the last item's, as its "Close" does.
 * Either closes the menu before the handler runs, so a handler that wants a menu shows one again.
 * ShowMenu with items opens the menu with the cursor on the first item; with no items it fades the
 * shown list out (State Close) and then hides it (State Hide).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class MenuDisplay : DrawableGameComponent
    {
        public class Item
        {
            public readonly string Text;
            public readonly EventHandler Handler;

            public Item(string text, EventHandler handler)
            {
                this.Text = text;
                this.Handler = handler;
            }
        }

        const float Speed = 1f / 15f;
        readonly Sound audio;
        readonly Settings settings;
        readonly Input input = new Input();
        readonly Transit transit = new Transit() { InternalMin = 0f, InternalMax = 1f };
        CustomSpriteFont font;
        Item[] items;
        int selectedIndex;
        MenuState state = MenuState.Hide;

        public MenuDisplay(Game game, Sound audio, Settings settings)
            : base(game)
        {
            this.audio = audio;
            this.settings = settings;
        }

        public MenuState State { get { return this.state; } }

        public void ShowMenu(params Item[] items)
        {
            if (items.Length > 0)
            {
                ResetSelectedIndex();
            }
            ShowMenuWithOldSelectedIndex(items);
        }

        /// <summary>
        /// Opening reads the input once, so a button already held (the one that opened this menu,
        /// even from a component updated earlier in the frame) does not count as pressed.
        /// </summary>
        public void ShowMenuWithOldSelectedIndex(params Item[] items)
        {
            if (items.Length > 0)
            {
                ReadInput();
                this.items = items;
                this.selectedIndex = Math.Min(this.selectedIndex, items.Length - 1);
                this.state = MenuState.Open;
                this.transit.Velocity = Speed;
            }
            else if (this.state == MenuState.Open)
            {
                this.state = MenuState.Close;
                this.transit.Velocity = -Speed;
            }
        }

        public void ResetSelectedIndex()
        {
            this.selectedIndex = 0;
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
            this.transit.Update();
            InputButtons pressed = this.input.State.Current & ~this.input.State.Previous;
            switch (this.state)
            {
                case MenuState.Open:
                    if ((pressed & InputButtons.Up) != 0)
                    {
                        this.selectedIndex = (this.selectedIndex + this.items.Length - 1) % this.items.Length;
                        this.audio.Play(SoundKind.MenuMove);
                    }
                    else if ((pressed & InputButtons.Down) != 0)
                    {
                        this.selectedIndex = (this.selectedIndex + 1) % this.items.Length;
                        this.audio.Play(SoundKind.MenuMove);
                    }
                    else if ((pressed & InputButtons.Okay) != 0)
                    {
                        this.audio.Play(SoundKind.MenuClick);
                        Choose(this.items[this.selectedIndex]);
                    }
                    else if ((pressed & InputButtons.Cancel) != 0)
                    {
                        this.audio.Play(SoundKind.MenuBack);
                        Choose(this.items[this.items.Length - 1]);
                    }
                    break;
                case MenuState.Close:
                    if (this.transit.Amount <= 0f)
                    {
                        this.state = MenuState.Hide;
                    }
                    break;
            }
            base.Update(gameTime);
        }

        void Choose(Item item)
        {
            this.state = MenuState.Close;
            this.transit.Velocity = -Speed;
            item.Handler(this, EventArgs.Empty);
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.transit.Amount > 0f)
            {
                float scale = 0.75f * this.GraphicsDevice.Viewport.Width / 1280f;
                float step = this.font.MeasureString("", scale).Y * 1.25f;
                Vector2 position = new Vector2(this.GraphicsDevice.Viewport.Width * 0.5f, this.GraphicsDevice.Viewport.Height * 0.6f - step * this.items.Length * 0.5f);
                for (int i = 0; i < this.items.Length; i++)
                {
                    Color color = new Color(i == this.selectedIndex ? Color.Orange : Color.White, this.transit.Amount);
                    Vector2 size = this.font.MeasureString(this.items[i].Text, scale);
                    this.font.DrawString(this.items[i].Text, new Vector2(position.X - size.X * 0.5f, position.Y), color, scale);
                    position.Y += step;
                }
            }
            base.Draw(gameTime);
        }
    }
}
