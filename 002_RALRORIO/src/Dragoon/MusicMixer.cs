/*
 * Plays one looping track at a time and hands over to a queued one. Play stores the next instance
 * and starts the Transit moving downward. Update copies the Transit amount into the playing
 * instance's volume. Once the amount is at or below zero and not rising, Update stops and disposes
 * the current instance and starts the queued one. Queuing null lets the current track fade and
 * then leaves nothing playing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// 音楽を遷移させる
    /// </summary>
    internal class MusicMixer
    {
        /// <summary>
        /// 速さ
        /// </summary>
        const Single Speed = 0.01F;

        /// <summary>
        /// 音を変化させる変数
        /// </summary>
        private Transit transit;

        /// <summary>
        /// 再生中のインスタンス
        /// </summary>
        private SoundEffectInstance currentInstance;
        
        /// <summary>
        /// 次に再生予定のインスタンス
        /// </summary>
        private SoundEffectInstance nextInstance;
        
        public MusicMixer()
        {
            this.transit = new Transit()
            {
                InternalMin = 0F,
                InternalMax = 1F,
            };
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update()
        {
            this.transit.Update();

            if (this.currentInstance != null)
            {
                // While the game lacks control of media playback, such as when the user plays
                // their own music, the track is held at volume 0.
                if (MediaPlayer.GameHasControl)
                {
					currentInstance.Volume = transit.Amount;
				}
                else
                {
                    currentInstance.Volume = 0;
                }
            }
			
			// Velocity is checked too, so a just-promoted track with positive velocity is not
			// swapped out on the next call.
			if (this.transit.Amount <= 0F && this.transit.Velocity <= 0F)
            {
				if (this.currentInstance != null)
                {
                    this.currentInstance.Stop();

                    this.currentInstance.Dispose();
                }

                if (this.nextInstance != null)
                {
                    this.currentInstance = this.nextInstance;
                    
                    // The new track starts at full volume rather than fading in.
                    this.transit.Amount = 1F;
                    this.transit.Velocity = Speed;

                    this.currentInstance.Volume = this.transit.Amount;
                    this.currentInstance.Play();

                    this.nextInstance = null;
                }
				else
                {
					this.currentInstance = null;
				}
            }
        }
        
        /// <summary>
        /// フェードアウトする
        /// </summary>
        public void FadeOut()
        {
            this.transit.Velocity = -Speed;
        }

        /// <summary>
        /// 停止する
        /// </summary>
        public void Stop()
        {
            // A much steeper downward velocity than FadeOut's -Speed.
            this.transit.Velocity = -1F;
        }

        /// <summary>
        /// 次のインスタンスをループ演奏させる
        /// </summary>
        public void Play(SoundEffectInstance instance)
        {
            if (instance != null)
            {
                instance.IsLooped = true;
            }

            // A queued instance that never started is disposed, so only the latest request plays.
            if (this.nextInstance != null)
            {
                this.nextInstance.Dispose();
            }

            this.nextInstance = instance;
            this.transit.Velocity = -Speed;
        }
        
        public void Play(SoundEffectInstance instance, Boolean quick, Boolean loop)
        {
            if (loop && instance != null)
            {
                instance.IsLooped = true;
            }

            if (this.nextInstance != null)
            {
                this.nextInstance.Dispose();
            }

            this.nextInstance = instance;
            this.transit.Velocity = -Speed;
            
            if (quick)
            {
                // An amount of 0 lets the next Update make the swap at once.
                this.transit.Amount = 0F;
            }
        }

        /// <summary>
        /// 開放する
        /// </summary>
        public void Dispose()
        {
            if (this.currentInstance != null)
            {
                this.currentInstance.Dispose();
            }

            if (this.nextInstance != null)
            {
                this.nextInstance.Dispose();
            }
        }
    }
}
