using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RALRORIO.Dragoon
{
#if XBOX
#else
    /// <summary>
    /// 効果音 クラス
    /// </summary>
    internal class Sound : IDisposable
    {
        /// <summary>
        /// <see cref="Microsoft.Xna.Framework.Audio.AudioEngine"/> のインスタンス参照
        /// </summary>
        private readonly AudioEngine engine;

        private readonly WaveBank waveBank;
        private readonly SoundBank soundBank;

        private readonly WaveBank ambienceWaveBank;
        private readonly SoundBank ambienceSoundBank;

        private Cue ambienceCue;

        private Cue musicCue;
        private readonly Transit musicTransit = new Transit();

        public Sound()
        {
            this.engine = new AudioEngine("Content/Sound.xgs");
            this.waveBank = new WaveBank(this.engine, "Content/Wave Bank.xwb");
            this.soundBank = new SoundBank(this.engine, "Content/Sound Bank.xsb");

            this.ambienceWaveBank = new WaveBank(this.engine, "Content/SoundLab_Ambience.xwb");
            this.ambienceSoundBank = new SoundBank(this.engine, "Content/SoundLab_Ambience.xsb");

            PlayAmbience();
        }

        /// <summary>
        /// 指定した効果音を再生する
        /// </summary>
        /// <param name="kind">効果音</param>
        /// <returns></returns>
        public Cue Play(SoundKind kind)
        {
            if (kind == SoundKind.None)
            {
                return null;
            }
            else
            {
                var name = EnumStrings<SoundKind>.Instance[(Int32)kind];
                var cue = this.soundBank.GetCue(name);
                cue.Play();
                return cue;
            }
        }

        public Cue PlayMusic(SoundKind kind)
        {
            if (kind == SoundKind.None)
            {
                if (this.musicCue != null)
                    this.musicCue.Stop(AudioStopOptions.AsAuthored);
                return null;
            }
            else
            {
                var name = EnumStrings<SoundKind>.Instance[(Int32)kind];
                var cue = this.soundBank.GetCue(name);

                if (this.musicCue != null)
                    this.musicCue.Stop(AudioStopOptions.AsAuthored);
                this.musicCue = cue;
                this.musicCue.Play();
                return cue;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            this.engine.Update();
        }

        /// <summary>
        /// 環境音を再生する
        /// </summary>
        /// <returns></returns>
        public Cue PlayAmbience()
        {
            this.ambienceCue = this.ambienceSoundBank.GetCue("Nature_Day_Loop");
            this.ambienceCue.Play();

            return this.ambienceCue;
        }

        public void Dispose()
        {
            this.ambienceSoundBank.Dispose();
            this.ambienceWaveBank.Dispose();

            this.soundBank.Dispose();
            this.waveBank.Dispose();

            this.engine.Dispose();
        }
    }
#endif
}
