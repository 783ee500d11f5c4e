/*
 * Owns a fixed set of selectors and the items they cycle through, and gives each an Owner
 * back-reference. Whenever any selector raises StateChanged, the selectors' states are folded into
 * one overall State: Unused, Completed or Activated. This object's own StateChanged fires only
 * when that value changes, while the virtual OnSelectorStateChanged hook runs after every selector
 * change. Update and Draw forward to each selector in array order, and CanSelect lets subclasses
 * veto an item.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Dragoon.RingSelect
{
    internal class RingSelectors : DrawableGameComponent
    {
        /// <summary>
        /// 選択しているアイテムの表示に使うフォント
        /// </summary>
		public SelectorFont Font;

        /// <summary>
        /// 選択肢のアイテムのコレクション
        /// </summary>
        public readonly SelectorItem[] Items;

        /// <summary>
        /// セレクタのコレクション
        /// </summary>
        public readonly RingSelector[] Selectors;

        /// <summary>
        /// ステート
        /// </summary>
        private SelectorState state;

        /// <summary>
        /// ステートが変化したときに発生するイベント
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// ステートを取得する。
        /// </summary>
        public SelectorState State
        {
            get
            {
                return this.state;
            }
            // Reset writes the field directly, so resetting raises no StateChanged.
            protected set
            {
                if (this.state != value)
                {
                    this.state = value;
                    
                    if (StateChanged != null)
                    {
                        StateChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// ステートをリセットする。
        /// </summary>
        public virtual void Reset()
        {
            this.state = SelectorState.Inactivated;

            foreach (var selector in this.Selectors)
            {
                selector.Reset(SelectorState.Inactivated);
            }
        }

        /// <summary>
        /// セレクタから選択するアイテムを決めるときに決定ボタンを押したときに呼ばれる。
        /// 継承クラスはこの関数をオーバーライドしていくつかのアイテムには移動できないことを定義できる。
        /// </summary>
        /// <param name="item">選択しようとしているアイテム</param>
        /// <param name="selector">入力を制御しているセレクタ</param>
        /// <returns>移動できる場合は true, できない場合は false</returns>
        public virtual Boolean CanSelect(SelectorItem item, RingSelector selector)
        {
            return true;
        }

        public RingSelectors(Game game, RingSelector[] selectors, params SelectorItem[] items)
            : base(game)
        {
            this.Items = items;

            foreach (var item in items)
            {
                item.Owner = this;
            }

            this.Selectors = selectors;

            foreach (var selector in selectors)
            {
                selector.Owner = this;
                selector.StateChanged += new EventHandler(SelectorStateChanged);
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            foreach (var selector in this.Selectors)
            {
                selector.Owner = null;
                // A new delegate for the same method and instance equals the one added in the
                // constructor, so this removes that subscription.
                selector.StateChanged -= new EventHandler(SelectorStateChanged);
            }

            base.Dispose(disposing);
        }
        
        public virtual void OnSelectorStateChanged()
        {
        }

        private void SelectorStateChanged(Object sender, EventArgs e)
        {
            // IsUnused is checked first, so when both properties hold the state is Unused.
            // Activated is the fallback: some selector is at or above Activated, and some selector
            // is still Inactivated or Activated.
            if (this.IsUnused)
            {
                this.State = SelectorState.Unused;
            }
            else if (this.IsCompleted)
            {
                this.State = SelectorState.Completed;
            }
            else
            {
                this.State = SelectorState.Activated;
            }

            // Runs even when the overall State did not change.
            OnSelectorStateChanged();
        }

        public Boolean IsCompleted
        {
            get
            {
                foreach (var selector in this.Selectors)
                {
                    // An empty selector array counts as both completed and unused.
                    if (selector.State == SelectorState.Inactivated || selector.State == SelectorState.Activated)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public Boolean IsUnused
        {
            get
            {
                foreach (var selector in this.Selectors)
                {
                    // Relies on the enum order: any selector at or above Activated makes the set
                    // not unused.
                    if (selector.State >= SelectorState.Activated)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        protected override void LoadContent()
        {
			for (var i = 0; i < this.Items.Length; i++)
            {
                this.Items[i].LoadContent();
            }

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (var selector in this.Selectors)
            {
                selector.Update();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (var selector in this.Selectors)
            {
                selector.Draw();
            }

            base.Draw(gameTime);
        }

        public Boolean IsActive(PlayerIndex playerIndex)
        {
            foreach (var selector in this.Selectors)
            {
                // True when some selector at or past Completed is driven by that player's input.
                if (selector.State >= SelectorState.Completed && selector.Input.PlayerIndex == playerIndex)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
