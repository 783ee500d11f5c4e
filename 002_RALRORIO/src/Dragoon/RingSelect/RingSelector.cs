/*
 * Runs one player's carousel for choosing among the owner's items, laid out on a ring drawn in 3D.
 * Update refreshes Input, then steps a state machine: the waiting states claim a player who
 * presses Start (or Enter, as player One) and is not already active, Activated cycles and confirms
 * the choice, and Completed can step back. It then eases CurrentRotation toward the angle of the
 * chosen item. Draw renders the ring into the half of the screen picked by SelectorIndex and
 * prints a status label. Owner must be set before either method runs.
 */
namespace RALRORIO.Dragoon.RingSelect
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    internal class RingSelector
    {
        private static readonly Color ActivatedColor = new Color(255, 170, 34);
        private static readonly Color SpareColor = new Color(34, 85, 255);
        private static readonly Color WaitingColor = new Color(255, 68, 34);

        /// <summary>
        /// Supplies Items, CanSelect, IsActive, the graphics device and the font; Update and Draw
        /// dereference it without checks.
        /// </summary>
        public RingSelectors Owner;
        public readonly Input Input;
        private int selectedItemIndex;
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Fixed camera at (-75, 55, 0) looking at (0, 40, 0), given to every item drawn.
        /// </summary>
        private Matrix view = Matrix.CreateLookAt(new Vector3(-75, 55, 0), new Vector3(0, 40, 0), Vector3.Up);

        /// <summary>
        /// Raises SelectedItemChanged only on a real change and does no range check, so callers
        /// must keep the value within Items.
        /// </summary>
        public int SelectedItemIndex
        {
            get
            {
                return selectedItemIndex;
            }
            set
            {
                if (selectedItemIndex != value)
                {
                    selectedItemIndex = value;

                    if (this.SelectedItemChanged != null)
                    {
                        this.SelectedItemChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public RingSelector(Input input)
        {
            this.Input = input;
        }

        public void Update()
        {
            // Input is refreshed first so every IsPress below compares this frame against the last
            // one.
            this.Input.Update();

            switch (this.State)
            {
                case SelectorState.Inactivated:
                case SelectorState.Unused:
                    // All pads are searched rather than Input, because no player is bound to this
                    // selector yet.
                    PlayerIndex? playerIndex = InputDetector.Find(Buttons.Start);

                    if (!playerIndex.HasValue)
                    {
                        // The keyboard fallback always claims player One.
                        if (Keyboard.GetState().IsKeyDown(Keys.Enter))
                        {
                            playerIndex = PlayerIndex.One;
                        }
                    }

                    // A player who already owns another selector cannot take this one too; on
                    // success the player is bound to Input for the later states.
                    if (playerIndex.HasValue && !Owner.IsActive(playerIndex.Value))
                    {
                        Input.PlayerIndex = playerIndex.Value;
                        this.State = SelectorState.Activated;
                    }
                    break;

                case SelectorState.Activated:
                    if (this.Input.IsPress(Buttons.B) || this.Input.IsPress(Keys.B) || this.Input.IsPress(Keys.X))
                    {
                        // Backing out of selection returns to Unused, not Inactivated, so the
                        // label then reads SPARE.
                        this.State = SelectorState.Unused;
                    }
                    else
                    {
                        if (this.Input.IsPress(Buttons.LeftThumbstickLeft) || this.Input.IsPress(Buttons.DPadLeft) || this.Input.IsPress(Keys.A))
                        {
                            int i = this.SelectedItemIndex;

                            // Wraps around: with 5 items, moving left from 0 gives 4.
                            if (--i < 0)
                            {
                                i = Owner.Items.Length - 1;
                            }

                            this.SelectedItemIndex = i;
                        }

                        if (this.Input.IsPress(Buttons.LeftThumbstickRight) || this.Input.IsPress(Buttons.DPadRight) || this.Input.IsPress(Keys.D))
                        {
                            int i = this.SelectedItemIndex;

                            if (++i >= Owner.Items.Length)
                            {
                                i = 0;
                            }

                            this.SelectedItemIndex = i;
                        }

                        // Confirming is allowed only when the owner permits this item for this
                        // selector.
                        if (Owner.CanSelect(Owner.Items[this.SelectedItemIndex], this))
                        {
                            if (this.Input.IsPress(Buttons.A) || this.Input.IsPress(Keys.Z))
                            {
                                this.State = SelectorState.Completed;
                            }
                        }
                    }
                    break;

                case SelectorState.Completed:
                    if (this.Input.IsPress(Buttons.B) || this.Input.IsPress(Keys.B) || this.Input.IsPress(Keys.X))
                    {
                        this.State = SelectorState.Activated;
                    }
                    break;
            }

            int itemLength = Owner.Items.Length;
            // Each item owns an equal slice of the circle; with 4 items, index 1 gives a goal of
            // π/2.
            GoalRotation = (SelectedItemIndex * MathHelper.TwoPi) / itemLength;

            // WrapAngle turns the gap into the shorter signed turn in [-π, π], so the ring never
            // spins the long way round.
            float difference = MathHelper.WrapAngle(GoalRotation - CurrentRotation);
            float distance = Math.Abs(difference);

            // Within 0.02 rad the ring just stops, leaving CurrentRotation slightly off the goal.
            if (distance > 0.02f)
            {
                // x is how far through one item step the remaining turn lies, folded at one half
                // so it peaks between items and is near zero on them. With 4 items (step π/2),
                // goal π/2 and current 0.3, x is about 0.81, folded to 0.19, for a speed of (0.01
                // + 0.19) * 0.3 ≈ 0.06 rad per update. The added π keeps the left operand of %
                // non-negative while CurrentRotation stays in [-π, π].
                float x = ((MathHelper.Pi + GoalRotation - CurrentRotation) % (MathHelper.TwoPi / itemLength)) / (MathHelper.TwoPi / itemLength);

                if (x >= 0.5f)
                {
                    x = 1f - x;
                }

                RotationVelocity = Math.Sign(difference) * (0.01f + x) * 0.3f;
                // Capping the step at half the remaining distance prevents overshoot, so the last
                // part of the turn slows toward the goal.
                RotationVelocity = MathHelper.Clamp(RotationVelocity, -distance * 0.5f, distance * 0.5f);

                CurrentRotation = MathHelper.WrapAngle(CurrentRotation + RotationVelocity);
            }
            else
            {
                RotationVelocity = 0.0f;
            }
        }

        public float OffsetRotation;
        public float CurrentRotation;
        public float GoalRotation;
        private float RotationVelocity;

        public event EventHandler StateChanged;
        private SelectorState state;
        /// <summary>
        /// The setter raises StateChanged only on a real change; Reset writes the field directly
        /// and skips the event.
        /// </summary>
        public SelectorState State
        {
            get
            {
                return this.state;
            }
            set
            {
                if (this.state != value)
                {
                    this.state = value;

                    if (this.StateChanged != null)
                    {
                        this.StateChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public Vector2 TextPosition;
        public Vector3 Position;

        public void Draw()
        {
            Owner.GraphicsDevice.RenderState.DepthBufferEnable = true;
            Owner.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            Owner.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            Owner.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            switch (this.State)
            {
                case SelectorState.Completed:
                    DrawItem(SelectedItemIndex);
                    break;

                case SelectorState.Activated:
                    // While choosing, only items the owner allows for this selector are shown.
                    // Completed shows just the chosen one, and the waiting states show none.
                    for (int i = 0; i < Owner.Items.Length; i++)
                    {
                        if (Owner.CanSelect(Owner.Items[i], this))
                        {
                            DrawItem(i);
                        }
                    }
                    break;
            }

            Viewport viewport = Owner.GraphicsDevice.Viewport;
            // TextPosition is a fraction of the viewport: (0.25, 0.8) on 1280 by 720 gives (320,
            // 576). Each label is centred there by subtracting half its measured size.
            Vector2 itemInfoCenter = new Vector2(viewport.Width * this.TextPosition.X, viewport.Height * this.TextPosition.Y);

            switch (this.State)
            {
                case SelectorState.Unused:
                    {
                        string text = "PUSH START BUTTON\nSPARE";
                        float scale = 0.5f;
                        Vector2 position = itemInfoCenter - Owner.Font.MeasureString(text, scale) / 2;

                        Owner.Font.Begin();
                        Owner.Font.DrawString(text, position, SpareColor, scale);
                        Owner.Font.End();
                    }
                    break;

                case SelectorState.Inactivated:
                    {
                        string text = "PUSH START BUTTON\nWAITING";
                        float scale = 0.5f;
                        Vector2 position = itemInfoCenter - Owner.Font.MeasureString(text, scale) / 2;

                        Owner.Font.Begin();
                        Owner.Font.DrawString(text, position, WaitingColor, scale);
                        Owner.Font.End();
                    }
                    break;

                case SelectorState.Completed:
                    {
                        string text = "READY";
                        float scale = 0.5f;
                        Vector2 position = itemInfoCenter - Owner.Font.MeasureString(text, scale) / 2;

                        Owner.Font.Begin();
                        Owner.Font.DrawString(text, position, Color.Green, scale);
                        Owner.Font.End();
                    }
                    break;

                case SelectorState.Activated:
                    {
                        string text = "SELECT";
                        float scale = 0.5f;
                        Vector2 position = itemInfoCenter - Owner.Font.MeasureString(text, scale) / 2;

                        Owner.Font.Begin();
                        Owner.Font.DrawString(text, position, ActivatedColor, scale);
                        Owner.Font.End();
                    }
                    break;
            }
        }

        private void DrawItem(int i)
        {
            int length = Owner.Items.Length;
            float rotationAngle = OffsetRotation + CurrentRotation;
            SelectorItem item = Owner.Items[i];

            item.IsSelected = SelectedItemIndex == i;
            // Each item sits 40 units from the ring's axis at slot angle -i·2π/length plus the
            // ring's rotation, then moves to Position. Once CurrentRotation reaches the goal for
            // i, the chosen item's angle reduces to OffsetRotation.
            item.World = Matrix.CreateTranslation(0, 0, 40) * Matrix.CreateRotationY((-i * MathHelper.TwoPi) / length + rotationAngle) * Matrix.CreateTranslation(Position);
            item.View = view;
            
            float aspectRatio = Owner.GraphicsDevice.Viewport.AspectRatio;
            // Tan(π/4) is 1, so this half-height is 0.05.
            float nearPlaneHeight = 0.05f / (float)Math.Tan(MathHelper.PiOver4);

            // Selector 0 takes the left half of an off-centre frustum and selector 1 the right, so
            // two rings share the screen. Any other index leaves the item's Projection as it was.
            switch (this.SelectorIndex)
            {
                case 0:
                    item.Projection = Matrix.CreatePerspectiveOffCenter(-aspectRatio * nearPlaneHeight, 0, -nearPlaneHeight, nearPlaneHeight, 0.1f, 1000);
                    break;

                case 1:
                    item.Projection = Matrix.CreatePerspectiveOffCenter(0, aspectRatio * nearPlaneHeight, -nearPlaneHeight, nearPlaneHeight, 0.1f, 1000);
                    break;
            }

            item.Draw(this.SelectorIndex);
        }

        public int SelectorIndex;

        /// <summary>
        /// Sets the state without raising StateChanged and reseeds Input, so a held button does not
        /// count as a press on the next frame.
        /// </summary>
        public void Reset(SelectorState state)
        {
            this.state = state;
            this.Input.Reset();
        }
    }
}
