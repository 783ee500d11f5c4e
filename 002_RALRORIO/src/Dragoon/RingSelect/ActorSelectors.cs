/*
 * Specializes RingSelectors for choosing actors by costume, where each item's Tag is an Int32
 * costume id. Selection changes show or hide that side's ribbon, and CanSelect stops two sides
 * from locking in the same id. The brain-kind and NextMode queries turn the selectors' final
 * states into the input setup and the next game mode. The screen is cleared to white before the
 * selectors draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.RingSelect
{
    internal class ActorSelectors : RingSelectors
    {
        private readonly DragoonCore core;
        private readonly RibbonDisplay ribbonDisplay;
        private readonly WorldDisplay worldDisplay;

        public ActorSelectors(Game game, DragoonCore core, RibbonDisplay ribbonScreen, WorldDisplay worldDisplay, RingSelector[] selectors, params SelectorItem[] items)
            : base(game, selectors, items)
        {
            this.core = core;
            this.ribbonDisplay = ribbonScreen;
			this.worldDisplay = worldDisplay;

            foreach (var selector in selectors)
            {
                // The base constructor already subscribes to StateChanged; this adds
                // SelectedItemChanged so the ribbon follows each change of selected item.
                selector.SelectedItemChanged += selector_SelectedItemChanged;
            }
        }

        void selector_SelectedItemChanged(Object sender, EventArgs e)
        {
            var selector = (RingSelector)sender;
            ShowRibbon(selector);
        }

        /// <summary>
        /// リボンを表示する
        /// </summary>
        public void Show()
        {
            foreach (var selector in this.Selectors)
            {
                ShowRibbon(selector);
            }
        }

        private void ShowRibbon(RingSelector selector)
        {
            // In selector mode a side's ribbon shows only once its selector is at or past
            // Completed; in any other mode it is always shown.
            if (core.GameMode == GameMode.Selector)
            {
                if (selector.State >= SelectorState.Completed)
                {
                    this.ribbonDisplay.Show(selector.SelectorIndex, GetSelectedCostume(selector.SelectorIndex));
                }
                else
                {
                    this.ribbonDisplay.Hide(selector.SelectorIndex);
                }
            }
            else
            {
                this.ribbonDisplay.Show(selector.SelectorIndex, GetSelectedCostume(selector.SelectorIndex));
            }
        }

        public override void Draw(GameTime gameTime)
        {
			base.GraphicsDevice.Clear(Color.White);
            base.Draw(gameTime);
        }

        public override void OnSelectorStateChanged()
        {
            if (this.core.GameMode == GameMode.Selector)
            {
                this.Show();

                // Inputs are rebuilt from the current brain kinds every time a selector changes
                // state in selector mode.
                this.worldDisplay.SetupInputs(this.GetBrainKind(0), this.GetBrainKind(1), true);
            }

            base.OnSelectorStateChanged();
        }

        /// <summary>
        /// 他のセレクタの位置とアイテムが重複していない場合はアイテムを選択できる。
        /// </summary>
        /// <param name="item">選択しようとしているアイテム</param>
        /// <param name="selector">入力を制御しているセレクタ</param>
        /// <returns>移動できる場合は true, できない場合は false</returns>
        public override Boolean CanSelect(SelectorItem item, RingSelector selector)
        {
            // Only Completed selectors block an id. If side 1 has locked in id 3, side 0 cannot
            // select an item tagged 3, but two sides still choosing may rest on the same id.
            var id = (Int32)item.Tag;

            foreach (var other in this.Selectors)
            {
                if (selector != other)
                {
                    if (other.State == SelectorState.Completed)
                    {
                        var otherId = (Int32)this.Items[other.SelectedItemIndex].Tag;

                        if (id == otherId)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public BrainKind GetBrainKind(Int32 selectorIndex)
        {
            var selector = Selectors[selectorIndex];

            // A selector at or below Activated in the enum order is Auto; GetFinalBrainKind below
            // accepts only Completed.
            if (selector.State <= SelectorState.Activated)
            {
                return BrainKind.Auto;
            }
            else
            {   
                return Helper.ToBrainKind(selector.Input.PlayerIndex);
            }
        }

        public BrainKind GetFinalBrainKind(Int32 selectorIndex)
        {
            var selector = Selectors[selectorIndex];

            if (selector.State != SelectorState.Completed)
            {
                return BrainKind.Auto;
            }
            else
            {
                return Helper.ToBrainKind(selector.Input.PlayerIndex);
            }
        }

        public Int32 GetSelectedCostume(Int32 selectorIndex)
        {
            return (Int32)Items[Selectors[selectorIndex].SelectedItemIndex].Tag;
        }

        public GameMode NextMode
        {
            get
            {
                // Bit 1 is set when selector 0 is Completed and bit 2 when selector 1 is. Both
                // give 3, only selector 1 gives 2, and neither gives 0. At least two selectors are
                // needed.
                var value = 0;

                if (this.Selectors[0].State == SelectorState.Completed)
                {
                    value += 1;
                }

                if (this.Selectors[1].State == SelectorState.Completed)
                {
                    value += 2;
                }

                return (GameMode)value;
            }
        }
    }
}
