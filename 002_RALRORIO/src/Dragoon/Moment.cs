/*
 * Defines the instructions placed on a motion timeline, each of which acts on a MotionControl when
 * applied. Test moments such as IsLandedMoment, IsAliveMoment and the Input moments write
 * Control.Condition, which BranchMoment later reads. GetBoutState writes Control.Register, which
 * SwitchMoment later reads, so a test must run before the moment that consumes its result. Other
 * moments set combat values on the animator's bodies, adjust velocity or the world transform, play
 * sounds, change motions or register resident moments. When Control.Flip is set,
 * direction-dependent moments mirror their inputs.
 */
using System;
using System.Diagnostics;
using RALRORIO.XModel;

namespace RALRORIO.Dragoon {
	/// <summary>
	/// タイムライン上の各時刻で実行される指示を表します。
	/// </summary>
	internal class Moment {
		protected Moment() { }

		public virtual void Apply(MotionControl Control) { }
	}

	//--------------------------------------------------------

	internal class IsLandedMoment : Moment {
		public static readonly IsLandedMoment Instance = new IsLandedMoment();
		public IsLandedMoment() { }
		public override void Apply(MotionControl Control) {
			// Counts as landed only when grounded and not rising, so a grounded frame that still
			// has upward velocity reads false.
			Control.Condition = Control.Landed && Control.Velocity.Y <= 0.0f;
		}
	}

	internal class GetBoutState : Moment {
		public GetBoutState() { }
		public override void Apply(MotionControl Control) {
			// The enum is stored as its integer value so that SwitchMoment can use it as an index
			// into its cases.
			Control.Register = (Int32)Control.BoutState;
		}
	}

	internal class SwitchMoment : Moment {
		private readonly Moment defaultMoment;
		private readonly Moment[] cases;

		public SwitchMoment(Moment @default, params Moment[] cases) {
			this.defaultMoment = @default;
			this.cases = cases;
		}

		public override void Apply(MotionControl Control) {
			// A register that is out of range runs the default, if there is one. With three cases,
			// Register 2 runs cases[2], while 3 or -1 runs the default. A null case entry does
			// nothing.
			if (Control.Register < 0 || Control.Register >= cases.Length) {
				if (defaultMoment != null) defaultMoment.Apply(Control);
				return;
			}
			var moment = cases[Control.Register];
			if (moment != null) moment.Apply(Control);
		}
	}

	internal class DefenseMoment : Moment {
		private readonly Single value;
		private readonly Zone zone;
		/// <summary>
		/// Each entry is cast to Int32 to index Control.Animator.Bodies, so every listed value must
		/// be a valid index there.
		/// </summary>
		private static readonly BodyPart[] BodyParts = new[] {
			BodyPart.Abdomen,
			BodyPart.BustL,
			BodyPart.BustR,
			BodyPart.Chest,
			BodyPart.Finger11L,
			BodyPart.Finger11R,
			BodyPart.Finger12L,
			BodyPart.Finger12R,
			BodyPart.Finger13L,
			BodyPart.Finger13R,
			BodyPart.FingersL,
			BodyPart.FingersR,
			BodyPart.FootL,
			BodyPart.FootR,
			BodyPart.HandL,
			BodyPart.HandR,
			BodyPart.Head,
			BodyPart.Hip,
			BodyPart.LArmL,
			BodyPart.LArmR,
			BodyPart.LLegL,
			BodyPart.LLegR,
			BodyPart.Neck,
			BodyPart.ShoulderL,
			BodyPart.ShoulderR,
			BodyPart.Thumb1L,
			BodyPart.Thumb1R,
			BodyPart.ToeL,
			BodyPart.ToeR,
			BodyPart.UArmL,
			BodyPart.UArmR,
			BodyPart.ULegL,
			BodyPart.ULegR,
			BodyPart.Waist,
		};

		public DefenseMoment(Single value, Zone zone) {
			this.value = value;
			this.zone = zone;
		}

		public override void Apply(MotionControl Control) {
			var bodies = Control.Animator.Bodies;
			for (Int32 i = 0; i < BodyParts.Length; i++) {
				// The same value is written to every listed part, replacing earlier values rather
				// than adding to them.
				bodies[(Int32)BodyParts[i]].Defense = this.value;
			}
			Control.Defense = this.value;
			Control.DefenseZone = zone;
		}
	}

	internal class PreOffenseMoment : Moment {
		public static readonly PreOffenseMoment Instance = new PreOffenseMoment();
		public PreOffenseMoment() { }
		public override void Apply(MotionControl Control) {
			// Only increments the counter, because the base Apply does nothing.
			Control.PreOffense++;
			base.Apply(Control);
		}
	}

	internal class OffenseMoment : Moment {
		private readonly Single value;
		private readonly Single knockBack;
		private readonly Zone zone;
		private readonly SoundKind sound;
		private readonly MotionKind forceMotion;
		private readonly MotionKind receiveGuardMotion;
		private readonly BodyPart[] parts;

		/// <summary>
		/// Shorthand form that hits with BodyParts.All, forces MotionKind.Damage, uses
		/// MotionKind.Minimum as the guard motion, plays no sound and keeps knockBack at 1.
		/// </summary>
		public OffenseMoment(Single value, Zone zone) {
			this.value = value;
			this.knockBack = 1.0f;
			this.zone = zone;
			this.sound = SoundKind.None;
			this.parts = BodyParts.All;
			this.forceMotion = MotionKind.Damage;
			this.receiveGuardMotion = MotionKind.Minimum;
		}

		public OffenseMoment(Single value, Zone zone, MotionKind forceMotion, MotionKind receiveGuardMotion, SoundKind sound, params BodyPart[] parts) {
			this.value = value;
			this.knockBack = 1.0f;
			this.zone = zone;
			this.sound = sound;
			this.parts = parts;
			this.forceMotion = forceMotion;
			this.receiveGuardMotion = receiveGuardMotion;
		}

		public OffenseMoment(Single value, Single knockBack, Zone zone, MotionKind forceMotion, MotionKind receiveGuardMotion, SoundKind sound, params BodyPart[] parts) {
			this.value = value;
			this.knockBack = knockBack;
			this.zone = zone;
			this.sound = sound;
			this.parts = parts;
			this.forceMotion = forceMotion;
			this.receiveGuardMotion = receiveGuardMotion;
		}

		public override void Apply(MotionControl Control) {
			// The whole offense setup is skipped unless HitLag is negative, which leaves the
			// previous values in place.
			if (Control.HitLag < 0) {
				var bodies = Control.Animator.Bodies;
				// Only the parts given here receive the offense value; all other parts keep what
				// they had.
				foreach (var part in this.parts) {
					bodies[(Int32)part].Offense = this.value;
				}
				Control.Offense = this.value;
				Control.KnockBack = this.knockBack;
				Control.OffenseZone = zone;
				Control.OffenseSound = sound;
				Control.OffenseForceMotion = forceMotion;
				Control.ReceiveGuardMotion = receiveGuardMotion;
			}
		}
	}

	internal class SoundMoment : Moment {
		public readonly SoundKind Sound;
		
		public SoundMoment(SoundKind Sound) {
			this.Sound = Sound;
		}

		public override void Apply(MotionControl Control) {
			Control.Animator.Audio.Play(Sound);
		}
	}

	internal class JumpMoment : Moment {
		public readonly MotionKind Code;
		public readonly Int32 Frame;

		public JumpMoment(MotionKind Code, Int32 Frame) {
			this.Code = Code;
			this.Frame = Frame;
		}

		public override void Apply(MotionControl Control) {
			// Unlike BranchMoment, enters the motion without looking at Control.Condition.
			Control.Enter(Code, Frame);
		}
	}

	internal class IsAliveMoment : Moment {
		public IsAliveMoment() { }
		public override void Apply(MotionControl Control) {
			Control.Condition = Control.State.Life > 0;
		}
	}

	internal class WasLoopMoment : Moment {
		public WasLoopMoment() { }
		public override void Apply(MotionControl Control) {
			Control.Condition = Control.ClipRepeats > 0;
		}
	}

	internal class IsNeedToCaracole : Moment {
		public IsNeedToCaracole() { }
		public override void Apply(MotionControl Control) {
			Control.Condition = Control.IsNeedToCaracole;
		}
	}

	internal class AimTo : Moment {
		public AimTo() { }
		public override void Apply(MotionControl Control) {
			Control.AimTo();
		}
	}

	internal class ClearResidentsMoment : Moment {
		public ClearResidentsMoment() { }
		public override void Apply(MotionControl Control) {
			Control.ClearResidents();
		}
	}

	internal class ResidentMoment : Moment {
		private readonly Moment[] moments;

		public ResidentMoment(params Moment[] moments) {
			this.moments = moments;
		}

		public override void Apply(MotionControl Control) {
			Control.AddResidents(this.moments);
		}
	}

	internal class SerialInputMoment : Moment {
		public readonly SerialInputKey[] Keys;

		public SerialInputMoment(params SerialInputKey[] keys) {
			this.Keys = keys;
		}

		public override void Apply(MotionControl Control) {
			// Matches the key sequence in Control.Input.Current, taking the flip state into
			// account. Unlike the single-button Input moments, it does not check Control.Playable.
			Control.Condition = Control.Input.Current.Test(Keys, Control.Flip);
		}
	}

	internal class InputMoment : Moment {
		public readonly InputButtons Down;

		public InputMoment(InputButtons Down) {
			this.Down = Down;
		}

		public override void Apply(MotionControl Control) {
			var buttons = Control.ApplyFlip(Down);
			// Every requested button must be held this frame, and the control must be Playable.
			Control.Condition = Control.Playable && (Control.Input.State.Current & buttons) == buttons;
		}
	}

	internal class InputUpMoment : Moment {
		public readonly InputButtons Up;

		public InputUpMoment(InputButtons Up) {
			this.Up = Up;
		}

		public override void Apply(MotionControl Control) {
			var buttons = Control.ApplyFlip(Up);
			// True only when none of the buttons is held, so any one held button makes it false.
			Control.Condition = Control.Playable && (Control.Input.State.Current & buttons) == 0;
		}
	}

	internal class InputReleaseMoment : Moment {
		public readonly InputButtons Up;

		public InputReleaseMoment(InputButtons Up) {
			this.Up = Up;
		}

		public override void Apply(MotionControl Control) {
			var buttons = Control.ApplyFlip(Up);
			// Detects a release edge: all buttons were held on the previous frame and none are
			// held now.
			Control.Condition = Control.Playable
				&& (Control.Input.State.Current & buttons) == 0
				&& (Control.Input.State.Previous & buttons) == buttons
				;
		}
	}

	internal class InputPressMoment : Moment {
		public readonly InputButtons Down;

		public InputPressMoment(InputButtons Down) {
			this.Down = Down;
		}

		public override void Apply(MotionControl Control) {
			var buttons = Control.ApplyFlip(Down);
			// Detects a press edge: none were held on the previous frame and all are held now.
			Control.Condition = Control.Playable
				&& (Control.Input.State.Current & buttons) == buttons
				&& (Control.Input.State.Previous & buttons) == 0
				;
		}
	}

	internal class VelocityMoment : Moment {
		private readonly Microsoft.Xna.Framework.Vector3 velocity;

		public VelocityMoment(Microsoft.Xna.Framework.Vector3 Velocity) {
			this.velocity = Velocity;
		}

		public override void Apply(MotionControl Control) {
			// Mirroring negates X and Z and keeps Y, so (2, 1, 0) becomes (-2, 1, 0). The result
			// is added to the current velocity, not assigned.
			if (Control.Flip) {
				Control.Velocity += velocity * new Microsoft.Xna.Framework.Vector3(-1f, 1f, -1f);
			} else {
				Control.Velocity += velocity;
			}
		}
	}

	internal class TransformMoment : Moment {
		/// <summary>
		/// Negates X and Z. The matrix is its own inverse, so FlipMatrix * Transform * FlipMatrix
		/// expresses the transform in mirrored space.
		/// </summary>
		private static readonly Microsoft.Xna.Framework.Matrix FlipMatrix = new Microsoft.Xna.Framework.Matrix(
			-1.0f, 0.0f, 0.0f, 0.0f,
			0.0f, 1.0f, 0.0f, 0.0f,
			0.0f, 0.0f, -1.0f, 0.0f,
			0.0f, 0.0f, 0.0f, 1.0f
		);
		public readonly Microsoft.Xna.Framework.Matrix Transform;

		public TransformMoment(Microsoft.Xna.Framework.Matrix Transform) {
			this.Transform = Transform;
		}

		public override void Apply(MotionControl Control) {
			if (Control.Flip) {//もし裏返しなら
				// This way a translation of (1, 0, 2) becomes (-1, 0, -2). The product is
				// multiplied onto the right of World, so it builds on earlier transforms.
				Control.Animator.World *= FlipMatrix * Transform * FlipMatrix;
			} else {
				Control.Animator.World *= Transform;
			}
		}
	}

	internal class BranchMoment : Moment {
		public readonly MotionKind Kind;
		public readonly Int32 Frame;

		/// <summary>
		/// Frame is left at 0, so the branch enters with Frame 0.
		/// </summary>
		public BranchMoment(MotionKind Kind) {
			this.Kind = Kind;
		}

		public BranchMoment(MotionKind Kind, Int32 Frame) {
			this.Kind = Kind;
			this.Frame = Frame;
		}

		public override void Apply(MotionControl Control) {
			// Does nothing while Condition is false, so a moment that sets the condition must run
			// before this one.
			if (Control.Condition) Control.Enter(Kind, Frame);
		}
	}

	internal class PinchMoment : Moment {
		private readonly Boolean value;

		public PinchMoment(Boolean Receivable) {
			this.value = Receivable;
		}

		public override void Apply(MotionControl Control) {
			Control.Pinch = value;
			// Turning pinch off also ends the current combo through Control.State.FinishCombo.
			if (!Control.Pinch) Control.State.FinishCombo();
		}
	}

	internal class WaitMoment : Moment {
		private readonly Int32 waitFrames;
		/// <summary>
		/// One and Two are shared instances for the most common wait lengths.
		/// </summary>
		public static WaitMoment One = new WaitMoment(1);
		public static WaitMoment Two = new WaitMoment(2);

		public WaitMoment(Int32 WaitFrames) {
			this.waitFrames = WaitFrames;
		}

		public override void Apply(MotionControl Control) {
			// Overwrites any wait that is already set instead of adding to it.
			Control.Wait = waitFrames;
		}
	}

	internal class DebugMoment : Moment {
		public static readonly DebugMoment Instance = new DebugMoment();
		public DebugMoment() { }
		public override void Apply(MotionControl Control) {
			// Stops in the debugger whenever this moment is applied.
			Debugger.Break();
		}
	}
}
