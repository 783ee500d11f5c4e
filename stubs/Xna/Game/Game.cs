// Stand-in for XNA Framework 3.1: the game, run as one Update and one Draw per fixed step.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        private readonly List<IGameComponent> uninitialized = new List<IGameComponent>();
        private readonly Stopwatch clock = new Stopwatch();
        private TimeSpan nextFrame;
        private bool initialized;
        private bool exiting;
        private bool suppressDraw;

        public Game()
        {
            this.Services = new GameServiceContainer();
            this.Components = new GameComponentCollection(this);
            this.Content = new ContentManager(this.Services);
        }

        public GameServiceContainer Services { get; private set; }

        public GameComponentCollection Components { get; private set; }

        public ContentManager Content { get; private set; }

        /// <summary>
        /// Fixed at XNA's default of 166667 ticks, about 1/60 s; unlike XNA, it has no setter.
        /// </summary>
        public TimeSpan TargetElapsedTime { get; } = TimeSpan.FromTicks(166667);

        public GraphicsDevice GraphicsDevice
        {
            get { return ((IGraphicsDeviceService)this.Services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice; }
        }

        public void Run()
        {
            StandardInput.Start();
            ((IGraphicsDeviceManager)this.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
            this.Initialize();
            GameTime gameTime = new GameTime { ElapsedGameTime = this.TargetElapsedTime };
            this.clock.Restart();
            this.nextFrame = TimeSpan.Zero;
            // Each pass runs one Update and at most one Draw for as long as
            // StandardInput.NextFrame returns true, where XNA's loop is driven by its window.
            while (!this.exiting && StandardInput.NextFrame())
            {
                gameTime.TotalGameTime += this.TargetElapsedTime;
                this.Update(gameTime);
                if (!this.suppressDraw && !this.exiting && this.BeginDraw())
                {
                    this.Draw(gameTime);
                    this.EndDraw();
                }
                this.suppressDraw = false;
                // Only input from a terminal paces frames to real time; otherwise passes run back
                // to back.
                if (StandardInput.FromTerminal)
                {
                    this.WaitForNextFrame();
                }
            }
            this.UnloadContent();
        }

        private void WaitForNextFrame()
        {
            this.nextFrame += this.TargetElapsedTime;
            TimeSpan wait = this.nextFrame - this.clock.Elapsed;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            else
            {
                // A late frame resets the schedule instead of calling Update again to catch up, as
                // XNA's fixed step does.
                this.nextFrame = this.clock.Elapsed;
            }
        }

        public void Exit()
        {
            this.exiting = true;
        }

        public void ResetElapsedTime()
        {
            this.nextFrame = this.clock.Elapsed;
        }

        public void SuppressDraw()
        {
            this.suppressDraw = true;
        }

        protected virtual void Initialize()
        {
            while (this.uninitialized.Count > 0)
            {
                IGameComponent component = this.uninitialized[0];
                this.uninitialized.RemoveAt(0);
                component.Initialize();
            }
            this.initialized = true;
            this.LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in this.Components.OfType<GameComponent>().OrderBy(c => c.UpdateOrder).ToList())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual bool BeginDraw()
        {
            return true;
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in this.Components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToList())
            {
                if (component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        protected virtual void EndDraw()
        {
            this.GraphicsDevice.Present();
        }

        internal void OnComponentAdded(IGameComponent component)
        {
            if (this.initialized)
            {
                component.Initialize();
            }
            else
            {
                this.uninitialized.Add(component);
            }
        }

        internal void OnComponentRemoved(IGameComponent component)
        {
            this.uninitialized.Remove(component);
        }

        public void Dispose()
        {
            foreach (IDisposable component in this.Components.OfType<IDisposable>().ToList())
            {
                component.Dispose();
            }
        }
    }
}
