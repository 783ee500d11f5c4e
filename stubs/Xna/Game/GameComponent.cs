// Stand-in for XNA Framework 3.1: game components and the game's collection of them.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            this.Game = game;
            this.Enabled = true;
        }

        public Game Game { get; private set; }

        /// <summary>
        /// A plain property here; XNA also raises EnabledChanged when it changes.
        /// </summary>
        public bool Enabled { get; set; }

        public int UpdateOrder { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Game.Components.Remove(this);
            }
        }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game)
            : base(game)
        {
            this.Visible = true;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return this.Game.GraphicsDevice; }
        }

        public bool Visible { get; set; }

        public int DrawOrder { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            this.LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// No check for a component already in the collection, which XNA rejects; here a duplicate
        /// is added and initialized again.
        /// </summary>
        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            this.game.OnComponentAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            IGameComponent item = this[index];
            base.RemoveItem(index);
            this.game.OnComponentRemoved(item);
        }
    }
}
