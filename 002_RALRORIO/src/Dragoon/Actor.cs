/*
 * ActorState holds a fighter's life, combo count and round wins. It raises Falled when life first
 * drops to zero, ComboChanged when the combo changes, and StateReset on Clear. Actor ties an
 * Animator to a MotionControl: setting Animator builds a fresh MotionControl, moves the Falled
 * subscription to it and enters Confront. Update runs once per frame and moves the world matrix by
 * a damped, gravity-pulled velocity. It then advances the motion unless hit lag holds it, and
 * updates the card frame. Animator must be set before Clear or Update, because its setter is what
 * creates the MotionControl they use.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO;
using RALRORIO.XModel;

namespace RALRORIO.Dragoon
{
	class ActorState
	{
		int life;
		public int Life
		{
			get { return life; }
			set
			{
				// Life never goes below 0, and Falled fires only on the step from nonzero to zero.
				// From life 10, a 15 damage hit stores 0 and raises Falled once; later hits leave
				// 0 and raise nothing. Handlers already see the stored 0.
				value = Math.Max(0, value);
				if (life != 0 && value <= 0)
				{
					life = value;
					if (Falled != null)
						Falled.Invoke(this, EventArgs.Empty);
				}
				else
					life = value;
			}
		}

		int combo;
		public event EventHandler Falled;
		public event EventHandler ComboChanged;

		public int Combo
		{
			get { return combo; }
			protected set
			{
				if (combo != value)
				{
					combo = value;
					if (ComboChanged != null)
						ComboChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Each hit both lowers life and adds one to the combo, so ComboChanged fires on every hit.
		/// </summary>
		public void ReceiveHit(int damage)
		{
			Life -= damage;
			Combo++;
		}
		public void FinishCombo()
		{
			Combo = 0;
		}

		public int RoundWin;

		public ActorState()
		{
			Clear();
		}

		public void Clear()
		{
			// Writing the field directly skips the Life setter, so restoring 100 never raises
			// Falled; RoundWin is not reset here.
			life = 100;
			Combo = 0;
			if (StateReset != null)
				StateReset(this, EventArgs.Empty);
		}
		public event EventHandler StateReset;
	}

	class Actor
	{
		public CostumePlayer CostumePlayer;

		Animator animator;
		MotionControl motion;
		public CardFrame CardFrame;

		event EventHandler landed;

		public void PerformLand()
		{
			if (landed != null)
				landed(this, EventArgs.Empty);
		}
		public event EventHandler Landed
		{
			add { landed += value; }
			remove { landed -= value; }
		}
		public MotionControl MotionControl
		{
			get { return motion; }
			protected set { motion = value; }
		}

		public Matrix Home;

		public void Clear()
		{
			motion.Clear();
			motion.Jump(MotionKind.Ready, 0);
			this.Animator.World = Home;
			motion.Velocity = Vector3.Zero;
		}

		Matrix forward = Matrix.CreateTranslation(0, 0, -1);
		Matrix backward = Matrix.CreateTranslation(0, 0, 1);

		public float[] OffenseWeights = new float[]{
			1f,
			2f,
			3f,
			4f,
			5f,
			6f,
			7f,
			8f,
			9f,
			10f,
			11f,
			12f,
			13f,
			14f,
			15f,
			16f,
			17f,
			18f,
			19f,
			20f,
			21f,
			22f,
			23f,
			24f,
			25f,
			26f,
			27f,
			28f,
			29f,
			30f,
			31f,
		};

		public Actor(Sound audio)
		{
			this.audio = audio;
		}

		readonly Sound audio;
		public Sound Audio
		{
			get { return audio; }
		}

		/// <summary>
		/// Reacts to the current motion state's Falled by jumping straight into the fall motion.
		/// </summary>
		void Falled(object sender, EventArgs e)
		{
			motion.Jump(MotionKind.FallFromConfront);
		}

		public Animator Animator
		{
			get { return animator; }
			set
			{
				// The old state is unhooked first, so a replaced MotionControl no longer triggers
				// this actor's fall.
				if (motion != null)
					motion.State.Falled -= Falled;
				animator = value;
				this.MotionControl = new MotionControl(new Clips(animator.Base.Model.Animations), this.Animator);
				motion.State.Falled += Falled;
				this.MotionControl.Enter(MotionKind.Confront);
			}
		}

		public void Update(GameTime gameTime)
		{
			this.MotionControl.Input.Update();
			Matrix world = this.Animator.World;
			if (this.MotionControl.Playable)
			{
				InputButtons current = this.MotionControl.Input.State.Current;
				InputButtons previous = this.MotionControl.Input.State.Previous;
			}
			// Per frame X is zeroed, Y loses 2 for gravity, Z halves while landed, and each axis
			// is clamped to ±100; landed (5, 0, 10) becomes (0, -2, 5).
			Vector3 vel = this.MotionControl.Velocity;
			vel.X = 0;
			vel.Y -= 2;
			if (this.MotionControl.Landed)
				vel.Z *= 0.5f;
			Vector3 min = new Vector3(-100, -100, -100);
			Vector3 max = new Vector3(100, 100, 100);
			Vector3.Clamp(ref vel, ref min, ref max, out vel);

			this.MotionControl.Velocity = vel;

			// Position moves by a tenth of the velocity each frame.
			world.Translation += vel * 0.1f;
			this.Animator.World = world;
			// A positive HitLag freezes the motion and counts down; HitLag 3 gives three frozen
			// frames, then motion advances and HitLag rests at -1.
			if (this.MotionControl.HitLag <= 0)
			{
				this.MotionControl.Update(1);
				this.MotionControl.HitLag = -1;
			}
			else
			{
				this.MotionControl.Update(0);
				this.MotionControl.HitLag--;
			}
			this.CardFrame.Update(this.Animator.Layout.VisualWorld);
		}
		public void ResetAllBodiesOffense()
		{
			// Zeroes Offense only for the parts listed in BodyParts.All.
			foreach (BodyPart part in BodyParts.All)
				this.Animator.Bodies[(int)part].Offense = 0;
		}
	}
}
