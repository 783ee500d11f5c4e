/*
 * Runs a drawing loop on a thread-pool thread that starts as soon as the constructor runs: it
 * makes a content manager, calls LoadContent, then repeats Draw and Present until disposal is
 * requested, and finally unloads content and signals an event. Dispose raises the request flag and
 * blocks until the worker has signalled, so content is unloaded before Dispose returns. Subclasses
 * override the three virtual hooks, all of which run on the worker thread.
 */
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

        /// <summary>
        /// volatile so the worker's per-frame check sees the increment made by the disposing
        /// thread.
        /// </summary>
        volatile int isRequestedToDispose;
        bool isDisposed;

        public bool IsRequestedToDispose { get { return isRequestedToDispose != 0; } }

        protected ContentManager Content { get; set; }

        /// <summary>
        /// Set by the worker as its last step; Dispose waits on it.
        /// </summary>
        readonly ManualResetEvent threadFinished = new ManualResetEvent(false);
        
        public AsynchronousDrawing(Game game)
        {
            GraphicsDevice = game.GraphicsDevice;
            Services = game.Services;

            ThreadPool.QueueUserWorkItem(ThreadRun);
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                Interlocked.Increment(ref isRequestedToDispose);
                // Returns only after the frame in progress, then UnloadContent and Content.Unload,
                // have finished.
                threadFinished.WaitOne();
                threadFinished.Close();
            }
        }

        protected virtual void LoadContent() { }

        protected virtual void UnloadContent() { }

        protected virtual void Draw() { }

        void ThreadRun(object state)
        {
            Content = new ContentManager(Services, "Content");
            LoadContent();

            // Checked once per frame, so a long Draw delays shutdown.
            while (!IsRequestedToDispose)
            {
                Draw();

                GraphicsDevice.Present();
            }
            
            UnloadContent();

            if (Content != null)
                Content.Unload();
            threadFinished.Set();
        }
    }
}
