/*
 * Draws one side's life gauge and animates it. The displayed value chases the ActorState's Life in
 * steps of 0.5 per update after a delay, while two scrolling noise transforms give the effect
 * texture motion. Draw passes both the displayed and the actual life to the effect, which renders
 * the frame through it, mirrored to the right edge when Flip is set. The watched state's
 * StateReset event calls Reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon
{
    class GaugeDisplay : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Effect effect;
        Texture2D gaugeTexture;
        Texture2D frameTexture;
        Texture2D noiseTexture;

        ActorState state;
        decimal current;
        public bool Flip;
        /// <summary>
        /// Number of updates to wait, 60 here, before the shown value starts moving toward a
        /// changed Life.
        /// </summary>
        public int Delay = 60;
        int wait;
        public ActorState State
        {
            get { return state; }
            set
            {
                // Unhooks from the old state so a replaced state no longer resets this gauge.
                if (state != null)
                    state.StateReset -= StateReset;
                state = value;
                if (state != null)
                    state.StateReset += new System.EventHandler(StateReset);
            }
        }
        void StateReset(object sender, System.EventArgs e)
        {
            Reset();
        }


        Matrix[] noiseTransform = new Matrix[2];
        public GaugeDisplay(Game game)
            : base(game)
        {
        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
                gaugeTexture = Game.Content.Load<Texture2D>("Gauge");
            frameTexture = Game.Content.Load<Texture2D>("GaugeFrame");
            noiseTexture = Game.Content.Load<Texture2D>("Noise");
            effect = Game.Content.Load<Effect>("GaugeEffect");
            effect.Parameters["NoiseTexture"].SetValue(noiseTexture);

            base.LoadContent();
        }

        /// <summary>
        /// Also sets the noise scales; until Reset runs, the noise matrices are all zero.
        /// </summary>
        public void Reset()
        {
            current = 0;
            wait = Delay;
            noiseTransform[0] = Matrix.CreateScale(4.2f);
            noiseTransform[1] = Matrix.CreateScale(2.3f);
        }

        public override void Update(GameTime gameTime)
        {
            

            if (state != null)
            {
                // Example: with current at 100 and Life at 90, goal is -0.5. After Delay updates
                // of waiting, 20 more updates bring current to 90; then goal is 0 and wait is
                // rearmed.
                var goal = System.Math.Sign((decimal)State.Life - current) * 0.5m;
                if (goal != 0)
                {
                    if (wait > 0)
                        wait--;
                    else
                        current += goal;
                }
                else
                    wait = Delay;
            }

            // Scroll the translation terms and wrap them back into 0..1 so they never grow without
            // bound.
            noiseTransform[0].M41 += 0.00833333333f;
            noiseTransform[0].M42 += 0.00416666666f;
            if (noiseTransform[0].M41 >= 1)
                noiseTransform[0].M41--;
            if (noiseTransform[0].M42 >= 1)
                noiseTransform[0].M42--;

            noiseTransform[1].M41 -= 0.00534759375f;
            noiseTransform[1].M42 -= 0.00411522633f;
            if (noiseTransform[1].M41 < 0)
                noiseTransform[1].M41++;
            if (noiseTransform[1].M42 < 0)
                noiseTransform[1].M42++;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (state != null)
            {
                var viewport = GraphicsDevice.Viewport;
                var size = new Vector2(viewport.Width, viewport.Height);
                effect.Parameters["ViewportSize"].SetValue(size);
                // Life is sent on a 0.01 scale, so a Life of 100 gives 1.0.
                effect.Parameters["Threshold"].SetValue((float)(current * 0.01m));
                effect.Parameters["GoalThreshold"].SetValue((float)((decimal)state.Life * 0.01m));
                effect.Parameters["NoiseTransform"].SetValue(noiseTransform);

                // The gauge image goes on sampler 1 because SpriteBatch binds the sprite texture
                // to sampler 0.
                GraphicsDevice.Textures[1] = gaugeTexture;


                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();

                // Scale is relative to a 1280-wide viewport: a width of 1280 gives 1.
                float scale = viewport.Width * 0.00078125f;
                float texscale = 0.8f * scale;

                var pos = new Vector2(Flip ? -96 : 96, 32) * scale;
                if (!Flip)
                    spriteBatch.Draw(frameTexture, pos, new Rectangle(0, 0, 512, 512), Color.White, 0, Vector2.Zero, texscale, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(frameTexture, new Vector2(viewport.Width, 0) + pos, new Rectangle(0, 0, 512, 512), Color.White, 0, new Vector2(512, 0), texscale, SpriteEffects.FlipHorizontally, 0);
                    

                // With deferred sorting the sprites are submitted at End, so End must come while
                // the effect pass is still active.
                spriteBatch.End();

                effect.CurrentTechnique.Passes[0].End();
                effect.End();
            }

            base.Draw(gameTime);
        }
    }
}
