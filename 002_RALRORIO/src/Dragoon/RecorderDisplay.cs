/*
 * Shows which input mode is active: setting Mode picks a matching icon, and a TRACE-only method
 * draws that icon through the shared IconDisplay at (96, 8), scaled by ScaleHelper, with a pulsing
 * alpha. The brush font is loaded along with the content.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    internal class RecorderDisplay : DrawableGameComponent
    {
        private readonly IconDisplay icon;
        private CustomSpriteFont font;
        private InputMode mode;
        private IconKind kind;

        public InputMode Mode 
        {
            get { return mode; }
            set
            {
                mode = value;
                // Stop is the default, so every mode other than Record and Replay shows the stop
                // icon; Replay shows the right-pointing icon.
                kind = IconKind.Stop;
                switch (this.Mode)
                {
                    case InputMode.Record:
                        kind = IconKind.Record;
                        break;
                    case InputMode.Replay:
                        kind = IconKind.Right;
                        break;
                }
            }
        }

        public RecorderDisplay(IconDisplay iconDisplay)
            : base(iconDisplay.Game)
        {
            this.icon = iconDisplay;
        }

        protected override void LoadContent()
        {
            this.font = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"));
            base.LoadContent();
        }

        [System.Diagnostics.Conditional("TRACE")]
        private void DrawDebugInfo(GameTime gameTime)
        {
            var scale = ScaleHelper.Scale(this);
            icon.Begin();
            // alpha = 0.75 + 0.25 sin(2πt) cycles once per second between 0.5 and 1.0; at t = 0.25
            // s it is 1.0, and at 0.75 s it is 0.5.
            var alpha = 0.75f + 0.25f * (float)Math.Sin(Math.PI * 2 * gameTime.TotalGameTime.TotalSeconds);
            icon.Draw(kind, new Vector2(96, 8) * scale, scale * 0.25f, new Color(new Vector4(1, 1, 1, alpha)));
            icon.End();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
