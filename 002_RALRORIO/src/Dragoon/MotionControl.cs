/*
 * Drives one character's motion. Enter or Jump selects a MotionKind, looks up its timeline and
 * animation clip, and restarts the animator at a given frame. Each Update advances two counters:
 * frame over the clip and motionFrame over the timeline. It applies the timeline moment at
 * motionFrame unless Wait holds it, then applies every resident moment, and then swaps in any
 * residents queued through AddResidents or ClearResidents. Moments receive this object, so they
 * may change its public combat fields or call Enter; Break reports such a change to the running
 * Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// モーションコントロール
    /// </summary>
    internal class MotionControl
    {
        /// <summary>
        /// フレーム制御用
        /// </summary>
        private const Int32 FramesPerSecond = 60;

        /// <summary>
        /// アニメーター
        /// </summary>
        public readonly Animator Animator;

        /// <summary>
        /// モーション クリップ
        /// </summary>
        private readonly Clips clips;
        
        /// <summary>
        /// 現在のアニメーション クリップ
        /// </summary>
        private Animation clip;

        /// <summary>
        /// 現在のモーションのコード
        /// </summary>
        private MotionKind code;

        /// <summary>
        /// フレーム
        /// </summary>
        private Int32 frame;

        /// <summary>
        /// ターゲット
        /// </summary>
        public MotionControl Target;

        /// <summary>
        /// Counts Updates for which the current timeline frame is held; see Update for how it
        /// counts down.
        /// </summary>
        public Int32 Wait;

        /// <summary>
        /// 水平反射
        /// </summary>
        private Boolean flip;

        /// <summary>
        /// 着地したかどうか
        /// </summary>
        public Boolean Landed;

        /// <summary>
        /// ヒット ラグ
        /// </summary>
        public Int32 HitLag;

        /// <summary>
        /// ピンチであるかない
        /// </summary>
        public Boolean Pinch;

        /// <summary>
        /// 操作可能な状態かどうかどうか
        /// </summary>
        public Boolean Playable;

        /// <summary>
        /// インプット ステート
        /// </summary>
        public InputSwitcher Input;

        /// <summary>
        /// 条件
        /// </summary>
        public Boolean Condition;

        /// <summary>
        /// ジャンプ先
        /// </summary>
        public Int32 Register;

        /// <summary>
        /// 相対的な決着状態
        /// </summary>
        public RelativeBoutState BoutState;

        /// <summary>
        /// 先行攻撃ならば 1。通常の攻撃なら 1 以下。カウンターならば 1 以上。
        /// 重複して攻撃判定時間がある場合、より値が大きい方が優先される。
        /// </summary>
        public int PreOffense;

        /// <summary>
        /// 攻撃力
        /// </summary>
        public Single Offense;

        /// <summary>
        /// ノック バック
        /// </summary>
        public Single KnockBack;

        /// <summary>
        /// 攻撃ゾーン
        /// </summary>
        public Zone OffenseZone;

        /// <summary>
        /// 攻撃音
        /// </summary>
        public SoundKind OffenseSound;

        /// <summary>
        /// ダメージ動作
        /// </summary>
        public MotionKind OffenseForceMotion;

        /// <summary>
        /// 防御動作
        /// </summary>
        public MotionKind ReceiveGuardMotion;
        
        /// <summary>
        /// 防御力
        /// </summary>
        public Single Defense;
        
        /// <summary>
        /// 防御ゾーン
        /// </summary>
        public Zone DefenseZone;
        
        /// <summary>
        /// アクター ステート
        /// </summary>
        public readonly ActorState State = new ActorState();
        
        /// <summary>
        /// 常駐型のキーテーブル
        /// </summary>
        public readonly List<Moment> Residents = new List<Moment>();

        /// <summary>
        /// モーション テーブル
        /// </summary>
        private readonly Motions motions = Motions.Preset;

        /// <summary>
        /// モーション
        /// </summary>
        private Motion motion;

        /// <summary>
        /// Counts how often frame has wrapped past the clip duration; Enter resets it to zero.
        /// </summary>
        public Int32 ClipRepeats;

        /// <summary>
        /// Index into motion.Timeline. It pauses during Wait and wraps at the timeline length,
        /// separately from frame.
        /// </summary>
        private Int32 motionFrame;

        /// <summary>
        /// Staging list, so Residents is never modified while Update enumerates it, which a List
        /// would reject with an exception.
        /// </summary>
        private readonly List<Moment> nextResidents = new List<Moment>();

        private Vector3 velocity;
        
        /// <summary>
        /// フレームを取得する。
        /// </summary>
        public Int32 Frame { get { return this.frame; } }

        /// <summary>
        /// ブレイク
        /// </summary>
        public Boolean Break;

        /// <summary>
        /// Set when nextResidents should replace Residents at the end of the current Update.
        /// </summary>
        private Boolean hasNextResidents;

        /// <summary>
        /// 水平反射するかどうかを取得する。
        /// </summary>
        public Boolean Flip
        {
            get
            {
                return this.flip;
            }
            // Rebuilds only the rotation axes of the animator's world matrix and keeps its
            // translation. Up is +Y in both cases; true faces -Z with Right +X, and false faces +Z
            // with Right -X.
            set
            {
                flip = value;

                var world = Animator.World;

                world.Up = new Vector3(0, 1, 0);

                if (Flip)
                {
                    world.Right = new Vector3(1, 0, 0);
                    world.Forward = new Vector3(0, 0, -1);
                }
                else
                {
                    world.Right = new Vector3(-1, 0, 0);
                    world.Forward = new Vector3(0, 0, 1);
                }

                Animator.World = world;
            }
        }

        public Vector3 Velocity { get { return this.velocity; } set { this.velocity = value; } }

        /// <summary>
        /// ターゲットの方を向かないといけないかどうかを取得する。
        /// </summary>
        public Boolean IsNeedToCaracole
        {
            get
            {
                // Facing +Z side means Flip true. Example: own Z 2, target Z 5 gives sign +1, so
                // with Flip false this returns true. Equal Z returns false. Target must be set.
                var dot = Math.Sign(this.Target.Animator.World.Translation.Z - Animator.World.Translation.Z);

                if (dot != 0)
                {
                    var flip = dot > 0;

                    return flip != Flip;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// ターゲットの方を向く。
        /// </summary>
        public void AimTo()
        {
            // Same sign test as IsNeedToCaracole; at equal Z the current facing is kept.
            var dot = Math.Sign(this.Target.Animator.World.Translation.Z - Animator.World.Translation.Z);

            if (dot != 0)
            {
                Flip = dot > 0;
            }
        }

        /// <summary>
        /// <see cref="Flip"/> が <see langword="true"/> の場合は入力を左右に交換する。
        /// </summary>
        public InputButtons ApplyFlip(InputButtons buttons)
        {
            if (this.Flip)
            {
                // Clears both direction bits, then sets each from its opposite, and other buttons
                // pass through. Left|A becomes Right|A, while Left|Right stays Left|Right.
                var value = buttons & ~(InputButtons.Left | InputButtons.Right);

                if ((buttons & InputButtons.Left) != 0)
                {
                    value |= InputButtons.Right;
                }

                if ((buttons & InputButtons.Right) != 0)
                {
                    value |= InputButtons.Left;
                }

                return value;
            }
            else
            {
                return buttons;
            }
        }
        
        /// <summary>
        /// モーションのコードを取得する。
        /// </summary>
        public MotionKind Kind { get { return this.code; } }

        /// <summary>
        /// Resets per-match state. It leaves the current motion, its frames and Residents
        /// untouched, and sets HitLag to -1 so Update advances the animator.
        /// </summary>
        public void Clear()
        {
            Wait = 0;
            Pinch = false;
            Condition = false;
            Register = 0;
            BoutState = RelativeBoutState.Undecided;

            Landed = false;
            State.Clear();

            PreOffense = 0;
            Offense = 0;
            KnockBack = 0;
            OffenseSound = SoundKind.None;
            OffenseForceMotion = MotionKind.Damage;
            ReceiveGuardMotion = MotionKind.Minimum;
            Defense = 0;
            
            HitLag = -1;
            hasNextResidents = false;
            Shock.Clear();
        }

        public readonly Shock Shock = new Shock();

        public MotionControl(Clips clips, Animator animator)
        {
            this.clips = clips;
            this.Animator = animator;
        }

        public void Jump(MotionKind Code, Int32 Frame)
        {
            // Unlike Enter alone, this empties the active residents at once.
            Residents.Clear();
            Enter(Code, Frame);
        }

        public void Jump(MotionKind Code)
        {
            Jump(Code, 0);
        }

        public void Enter(MotionKind Code)
        {
            Enter(Code, 0);
        }

        public void Enter(MotionKind Code, Int32 Frame)
        {
            ClipRepeats = 0;
            PreOffense = 0;
            Offense = 0;
            KnockBack = 0;
            ReceiveGuardMotion = MotionKind.Minimum;
            Wait = 0;

            // When Enter is called by a moment during Update, this queued empty list replaces
            // Residents at the end of that Update.
            ClearResidents();

            this.code = Code;
            this.motion = motions[Code];
            clip = clips[Code];

            // The timeline may be null, which Update allows for, but a missing clip throws.
            if (clip == null)
            {
                throw new IndexOutOfRangeException(String.Format("Motion '{0}' is not found.", Code));
            }

            Animator.StartClip(this.clip);

            this.frame = Frame;
            this.motionFrame = Frame;

            // Rewinds and updates once so the new clip's first pose is shown immediately.
            Animator.Player.Time = 0;
            Animator.Update(1, this.Animator.World);

            // Tells a running Update that the motion changed: the remaining residents are skipped
            // and motionFrame is not advanced, so the new motion starts exactly at Frame.
            Break = true;
        }

        public void AddResidents(Moment[] moments)
        {
            nextResidents.AddRange(moments);
            hasNextResidents = true;
        }

        public void ClearResidents()
        {
            nextResidents.Clear();
            hasNextResidents = true;
        }

        public void Update(Int32 Step)
        {
            // Cleared first, so only an Enter made during this Update sets it.
            Break = false;

            this.frame += Step;

            // Resets to 0 rather than keeping the remainder. With Duration 30, frame 29 and Step 2
            // gives 31, which becomes 0 and raises ClipRepeats by one.
            if (this.frame >= this.clip.Duration)
            {
                this.frame = 0;
                this.ClipRepeats++;
            }

            if (Step > 0)
            {
                if (this.motion != null)
                {
                    // Reset before any moment runs, so only AddResidents or ClearResidents calls
                    // made during this Update trigger the swap below.
                    this.hasNextResidents = false;

                    // Wait is decremented before the check. Wait 3 skips the timeline on two
                    // Updates and applies it on the third; on the skipped ones Step becomes 0, so
                    // motionFrame stays put.
                    if (Wait > 0)
                    {
                        Wait--;
                    }

                    if (Wait <= 0)
                    {
                        this.motion.Timeline[this.motionFrame].Apply(this);
                    }
                    else
                    {
                        Step = 0;
                    }

                    // Residents run even while Wait holds the timeline, and they stop as soon as
                    // one of them enters a new motion.
                    foreach (var i in Residents)
                    {
                        if (Break) break;

                        i.Apply(this);
                    }
                    
                    if (hasNextResidents)
                    {
                        Residents.Clear();
                        Residents.AddRange(nextResidents);
                        nextResidents.Clear();
                        hasNextResidents = false;
                    }
                }
            }

            if (!Break)
            {
                this.motionFrame += Step;

                // Example: timeline length 10, motionFrame 9 and Step 1 wraps to 0.
                if (this.motion != null && motionFrame >= this.motion.Timeline.Length)
                {
                    this.motionFrame = 0;
                }
            }

            // A positive HitLag passes 0 instead of 1 and holds the animation, while the frame
            // counters above still move.
            Animator.Update(HitLag > 0 ? 0 : 1, Animator.World);

            Shock.Update();
        }

        private TimeSpan Span
        {
            get
            {
                // Sixty frames per second, so frame 30 is 0.5 seconds.
                return TimeSpan.FromSeconds(this.frame / (Double)FramesPerSecond);
            }
        }
    }
}
