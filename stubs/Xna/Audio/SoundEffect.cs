// Stand-in for XNA Framework 3.1: sound effects that print the asset they play.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        private readonly string assetName;

        internal SoundEffect(string assetName)
        {
            this.assetName = assetName;
        }

        public static float MasterVolume { get; set; } = 1f;

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(this.assetName);
        }
    }

    public sealed class SoundEffectInstance : IDisposable
    {
        private readonly string assetName;

        internal SoundEffectInstance(string assetName)
        {
            this.assetName = assetName;
        }

        public float Volume { get; set; }

        public bool IsLooped { get; set; }

        /// <summary>
        /// Prints the asset name where XNA plays the sound; Stop and Dispose here do nothing.
        /// </summary>
        public void Play()
        {
            Console.Out.WriteLine("sound " + this.assetName);
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
