/*
 * Switches background music between two MusicMixers in turn. Each request fades or stops the mixer
 * in use, flips current to the other one, and hands that mixer a fresh instance of the chosen
 * SoundEffect, so outgoing and incoming tracks never share a mixer. Update drives both mixers
 * every frame. The constructor sets SoundEffect.MasterVolume, which applies to every sound effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// BGM プレーヤー
    /// </summary>
    internal class MusicPlayer : DrawableGameComponent
    {
        public MusicPlayer(Game game)
            : base(game)
        {
            SoundEffect.MasterVolume = 0.55F;
        }

        /// <summary>
        /// 現在実行中のミキサー
        /// </summary>
        private Int32 current;

        /// <summary>
        /// ミキサーのコレクション
        /// </summary>
        private readonly MusicMixer[] mixers = new MusicMixer[] { new MusicMixer(), new MusicMixer() };
        /// <summary>
        /// Indexed by a MusicKind cast to SByte; a non-negative kind above 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly SoundEffect[] effects = new SoundEffect[3];

        /// <summary>
        /// コンテンツの読み込みを行う
        /// </summary>
        protected override void LoadContent()
        {
            this.effects[1] = Game.Content.Load<SoundEffect>("Music/DragoonEntry");
            this.effects[0] = Game.Content.Load<SoundEffect>("Music/DragoonTheme1");
            this.effects[2] = Game.Content.Load<SoundEffect>("Music/DragoonResult");

            base.LoadContent();
        }

        /// <summary>
        /// フェードアウトする
        /// </summary>
        public void FadeOut()
        {
            // Fades both mixers. Starting at current 0: mixer 0 fades, current becomes 1, then
            // mixer 1 fades.
            this.mixers[this.current].FadeOut();
            this.current = 1 - this.current;
            this.mixers[this.current].FadeOut();
        }
        
        /// <summary>
        /// BGM を演奏する
        /// </summary>
        /// <param name="kind"></param>
        public void Play(MusicKind kind)
        {
            // A negative kind means no music, so everything fades out.
            if ((SByte)kind < 0)
            {
                FadeOut();
            }
            else
            {
                this.mixers[this.current].FadeOut();
                this.current = 1 - this.current;
                // This overload always loops, through MusicMixer.Play. The receiving mixer also
                // fades whatever it still held before its new track starts.
                this.mixers[this.current].Play(this.effects[(SByte)kind].CreateInstance());
            }
        }
        
        /// <summary>
        /// 一度だけ演奏する (quick ならばすぐに切り替える)
        /// </summary>
        public void Play(MusicKind kind, Boolean quick)
        {
            Play(kind, quick, false);
        }

        /// <summary>
        /// With quick, the old mixer stops steeply and the new one swaps on its next Update; loop
        /// is applied only when true.
        /// </summary>
        public void Play(MusicKind kind, Boolean quick, Boolean loop)
        {
            if ((SByte)kind < 0)
            {
                FadeOut();
            }
            else
            {
                if (quick)
                {
                    this.mixers[this.current].Stop();
                }
                else
                {
                    this.mixers[this.current].FadeOut();
                }

                this.current = 1 - this.current;
                this.mixers[this.current].Play(this.effects[(SByte)kind].CreateInstance(), quick, loop);
            }
        }
        
        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            foreach (var value in this.mixers)
            {
                value.Update();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 開放する
        /// </summary>
        /// <param name="disposing">開放するはずならば true</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                foreach (var value in this.mixers)
                {
                    value.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
