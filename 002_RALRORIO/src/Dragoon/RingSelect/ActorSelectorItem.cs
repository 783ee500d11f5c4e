/*
 * Draws the actor for one selector into its half of a side-by-side screen. Draw applies the
 * costume stored in Tag and temporarily moves the actor to this item's World. It points the camera
 * and every model effect at this item's View and Projection, narrows the viewport, and draws.
 * Afterwards it restores the actor's world and the full viewport.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon.RingSelect
{
    /// <summary>
    /// アクターを選択項目で用いるセレクタ アイテム
    /// </summary>
    internal class ActorSelectorItem : SelectorItem
    {
        /// <summary>
        /// オーナー
        /// </summary>
        public RingSelectors Owner { get; set; }

        /// <summary>
        /// 任意のデータを入れる
        /// </summary>
        public Object Tag { get; set; }

        /// <summary>
        /// ワールド マトリックス
        /// </summary>
        public Matrix World { get; set; }
    
        /// <summary>
        /// ビュー マトリックス
        /// </summary>
        public Matrix View { get; set; }

        /// <summary>
        /// プロジェクション マトリックス
        /// </summary>
        public Matrix Projection { get; set; }

        /// <summary>
        /// ビュー マトリックスに影響するカメラ
        /// </summary>
        public Camera Camera { get; set; }

        /// <summary>
        /// このアイテムを選択中なのかを取得したり設定する。
        /// </summary>
        public Boolean IsSelected { get; set; }

        /// <summary>
        /// コンテンツを読み込む
        /// </summary>
        public void LoadContent()
        {
        }

        /// <summary>
        /// 2画面分描画する
        /// </summary>
        /// <param name="selectorIndex">セレクタのインデックス</param>
        public void Draw(Int32 selectorIndex)
        {
            Camera.SelectView = View;
            Camera.SelectProjection = Projection;

            // Actors is indexed by selector, and Tag must hold a boxed Int32 or the cast throws.
            var actor = Actors[selectorIndex];
            actor.CostumePlayer.Current = (Int32)this.Tag;
            actor.CostumePlayer.Apply();

            var worldBackup = actor.Animator.World;
            actor.Animator.World = this.World;
            actor.Animator.Update(0, this.World);

            // Fog and this item's matrices stay set on every effect after drawing; they are not
            // restored.
            foreach (var effect in actor.Animator.Model.Effects)
            {
                effect.Parameters["FogEnabled"].SetValue(true);
                effect.View = View;
                effect.Projection = Projection;
            }

            var viewport = Owner.GraphicsDevice.Viewport;
            var viewportBackup = viewport;
            // X is computed from the full width before Width is halved. With a 1280-wide viewport,
            // selector 1 gets X 640 and Width 640, and selector 0 gets X 0.
            viewport.X = selectorIndex * (viewport.Width / 2);
            viewport.Width /= 2;
            Owner.GraphicsDevice.Viewport = viewport;
            
            actor.Animator.Draw();

            actor.Animator.World = worldBackup;

            Owner.GraphicsDevice.Viewport = viewportBackup;

            actor.Animator.Layout.VisualWorld = Matrix.Identity;
        }

        /// <summary>
        /// このアイテムで表示しているアクターのコレクション
        /// </summary>
        public List<Actor> Actors;

        /// <summary>
        /// 霞を有効にする特殊効果
        /// </summary>
        private const Boolean FogEnabled = true;
    }
}
