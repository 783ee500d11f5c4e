/*
 * Accumulates liquid splats in an offscreen render target and draws that layer over the screen
 * through LiquidEffect. Each Update adds two splats along a random Catmull-Rom stroke, starting a
 * new stroke every 20 steps. The target is wiped whenever the count is zero at the start of an
 * Update: after Start or Clear, and every 512 updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
    internal class Splatter : DrawableGameComponent
    {
        readonly private Item[] items = new Item[2048];
        readonly private Stroke stroke = new Stroke();
        private SpriteBatch spriteBatch;
        private Texture2D texture;
        private Effect effect;
        private RenderTarget2D target;
        private EffectParameter viewportSizeParameter;
        private Random r = new Random();
        private int count = 0;
        private int step = 0;
        public Splatter(Game game) : base(game) { }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
            this.texture = this.Game.Content.Load<Texture2D>("Liquid");
            this.effect = this.Game.Content.Load<Effect>("LiquidEffect");
            this.viewportSizeParameter = this.effect.Parameters["ViewportSize"];
            // Subscribing and also calling the handler once means the target exists before the
            // first Update and is rebuilt at the viewport size after every device reset.
            this.GraphicsDevice.DeviceReset += GraphicsDevice_DeviceReset;
            this.GraphicsDevice_DeviceReset(this, EventArgs.Empty);
            this.Clear();
            base.LoadContent();
        }

        private void GraphicsDevice_DeviceReset(Object sender, EventArgs e)
        {
            if (this.target != null)
                this.target.Dispose();
            // PreserveContents keeps earlier splats when the target is switched away and back,
            // which accumulation across updates needs. HalfVector4 stores each channel as a 16-bit
            // float.
            this.target = new RenderTarget2D(
                this.GraphicsDevice,
                this.GraphicsDevice.Viewport.Width,
                this.GraphicsDevice.Viewport.Height,
                1,
                SurfaceFormat.HalfVector4,
                this.GraphicsDevice.PresentationParameters.MultiSampleType,
                this.GraphicsDevice.PresentationParameters.MultiSampleQuality,
                RenderTargetUsage.PreserveContents
            );
        }

        /// <summary>
        /// The item arrives as a struct copy, so the rectangle and scale set here affect only this
        /// draw.
        /// </summary>
        private void Splat(Item item)
        {
            // Picks one of four 512x512 cells in a 2x2 grid of the Liquid texture. The origin
            // (256, 256) used below centers that cell on the stroke point.
            int u = this.r.Next(2);
            int v = this.r.Next(2);
            item.Rectangle = new Rectangle(512 * u, 512 * v, 512, 512);
            // Squaring biases sizes toward small: 0.6 becomes 0.36, then 0.18 after halving. The
            // scale stays below 0.5.
            item.Scale = this.r.NextSingle();
            item.Scale *= item.Scale;
            item.Scale *= 0.5f;
            this.spriteBatch.Draw(this.texture,
                item.Position,
                item.Rectangle,
                Color.White,
                0,
                new Vector2(256.0f, 256.0f),
                item.Scale,
                SpriteEffects.None,
                0
            );
        }

        public void Clear()
        {
            // Resets the count so the next Update wipes the target. Update keeps painting while
            // the layer is hidden.
            this.Visible = false;
            this.count = 0;
        }

        public void Start()
        {
            this.Visible = true;
            this.count = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // The previous target is restored at the end, so later drawing is unaffected and Draw
            // can read this target as a texture.
            RenderTarget2D preTarget = (RenderTarget2D)this.GraphicsDevice.GetRenderTarget(0);
            this.GraphicsDevice.SetRenderTarget(0, this.target);
            this.spriteBatch.Begin(SpriteBlendMode.Additive);
            if (this.count == 0) {
                this.GraphicsDevice.Clear(Color.TransparentBlack);
            }
            // SourceAlpha and One add each splat's color, weighted by its alpha, onto what the
            // target already holds.
            this.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            this.GraphicsDevice.RenderState.DestinationBlend =  Blend.One;
            for (int i = 0; i < 2; ++i) {
                // count runs up to 1023 and then wraps to 0. With two splats per update it wraps
                // every 512 updates, which triggers the next wipe.
                if (++this.count >= 1024) this.count = 0;
                if (++this.step >= 20) {
                    this.step = 0;
                    this.stroke.NextAtRandom(this.r, this.GraphicsDevice.Viewport);
                }
                // amount = step / 20 runs from 0 to 0.95. Catmull-Rom gives C1 at 0 and would
                // reach C2 at 1, so C0 and C3 only bend the path; step 10 lands midway.
                this.items[this.count].Position = this.stroke[this.step * (1.0f / 20)];
                this.Splat(this.items[this.count]);
            }
            this.spriteBatch.End();
            this.GraphicsDevice.SetRenderTarget(0, preTarget);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate mode lets the LiquidEffect pass begun after SpriteBatch.Begin apply to the
            // sprite drawn here.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            Viewport viewport = this.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // The shader receives the current viewport size on every draw, e.g. (1280, 720).
            this.viewportSizeParameter.SetValue(viewportSize);
            this.effect.Begin();
            EffectPass pass = this.effect.CurrentTechnique.Passes[0];
            pass.Begin();
            this.spriteBatch.Draw(this.target.GetTexture(), new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(255, 255, 255, 128));
            this.spriteBatch.End();
            pass.End();
            this.effect.End();
            base.Draw(gameTime);
        }

        private class Stroke
        {
            public Vector2 C0;
            public Vector2 C1;
            public Vector2 C2;
            public Vector2 C3;

            private Vector2 PositionAtRandom(Random random, Viewport viewport)
            {
                return new Vector2(
                    random.NextSingle() * viewport.Width + viewport.X,
                    random.NextSingle() * viewport.Height + viewport.Y
                );
            }

            private Vector2 AtRandom(Random random)
            {
                return new Vector2(
                    random.NextSingle() * 2 - 1,
                    random.NextSingle() * 2 - 1
                );
            }

            private void AddRandom(ref Vector2 value, Random random, float scale)
            {
                Vector2 delta = this.AtRandom(random);
                Vector2.Multiply(ref delta, scale, out delta);
                Vector2.Add(ref value, ref delta, out value);
            }

            public void NextAtRandom(Random random, Viewport viewport)
            {
                // All four points start at one random spot in the viewport. C1 to C3 then each
                // move independently by up to 256 on each axis, so C1 and C2 end at most 512 apart
                // per axis.
                this.C0 = this.C1 = this.C2 = this.C3 = this.PositionAtRandom(random, viewport);
                this.AddRandom(ref this.C1, random, 256.0f);
                this.AddRandom(ref this.C2, random, 256.0f);
                this.AddRandom(ref this.C3, random, 256.0f);
            }

            public Vector2 this[float amount]
            {
                get
                {
                    Vector2 value;
                    Vector2.CatmullRom(ref this.C0, ref this.C1, ref this.C2, ref this.C3, amount, out value);
                    return value;
                }
            }
        }

        private struct Item
        {
            public Vector2 Position;
            public Rectangle Rectangle;
            public float Scale;
        }
    }
}
