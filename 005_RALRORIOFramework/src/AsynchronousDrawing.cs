using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RALRORIO.Framework
{
    public abstract class AsynchronousDrawing : IDisposable
    {
        protected readonly Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice;
        readonly GameServiceContainer Services;

        volatile int isRequestedToDispose;
        bool IsDisposed;

        public bool IsRequestedToDispose { get { return isRequestedToDispose != 0; } }

        protected ContentManager Content { get; set; }

        readonly ManualResetEvent e = new ManualResetEvent(false);
        
        public AsynchronousDrawing(Game game)
        {
            GraphicsDevice = game.GraphicsDevice;
            Services = game.Services;

            ThreadPool.QueueUserWorkItem(ThreadRun);
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                Interlocked.Increment(ref isRequestedToDispose);
                e.WaitOne();
                e.Close();
            }
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Draw() { }

        void ThreadRun(object state)
        {
            Content = new ContentManager(Services, "Content");
            LoadContent();

            while (!IsRequestedToDispose)
            {
                Draw();

                GraphicsDevice.Present();
            }
            
            UnloadContent();

            if (Content != null)
                Content.Unload();
            e.Set();
        }
    }
}
