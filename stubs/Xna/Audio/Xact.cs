// Stand-in for XNA Framework 3.1: XACT audio that opens no file and prints the cues it plays.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate,
    }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile)
        {
        }

        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }

        public void Dispose()
        {
        }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        /// <summary>
        /// Any name gives a cue, where XNA throws for a name not in the bank; Play only prints the
        /// name.
        /// </summary>
        public Cue GetCue(string name)
        {
            return new Cue(name);
        }

        public void Dispose()
        {
        }
    }

    public sealed class Cue
    {
        private readonly string name;

        internal Cue(string name)
        {
            this.name = name;
        }

        public void Play()
        {
            Console.Out.WriteLine("cue " + this.name);
        }

        public void Stop(AudioStopOptions options)
        {
        }
    }
}
