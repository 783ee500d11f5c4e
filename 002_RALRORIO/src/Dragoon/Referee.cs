/*
 * Runs the round flow as a BoutStep state machine with steps Ready, Play, Result and CloseResult,
 * then the next round. Each step waits restFrames Updates before moving on. A bout ends when
 * either actor's state raises Falled or the timer times out. Both paths call Determine, which
 * compares lives, gives each side its relative outcome, stops play and the timer, switches music
 * and counts wins. The actors' MotionControl must exist when this is constructed, because their
 * states are subscribed to then. Update does nothing unless the game state is Play.
 */
using System;
using System.Text;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
	class Referee
	{
		public int Round;

		BoutResult result;
		public BoutResult Result
		{
			get { return result; }
		}
		BoutStep step;

		public readonly StringBuilder Message = new StringBuilder();
		readonly StringBuilder text = new StringBuilder();

		int restFrames;

		readonly ElapseTimeCounter timer;

		public Actor Left;
		public Actor Right;

		readonly Settings settings;
		readonly MusicPlayer music;

		public Referee(Actor left, Actor right, ElapseTimeCounter timer, Settings settings, Property<GameState> state, MusicPlayer music)
		{
			this.Left = left;
			this.Right = right;
			this.timer = timer;
			this.settings = settings;
			this.State = state;
			this.music = music;

			// Either actor falling ends the bout through Determine.
			this.Left.MotionControl.State.Falled += State_Falled;
			this.Right.MotionControl.State.Falled += State_Falled;
			timer.TimedOut += TimedOut;
			left.Clear();
			right.Clear();
			Initialize();
		}

		public BoutStep Step
		{
			get { return step; }
			protected set
			{
				step = value;
				if (Stepped != null)
					Stepped(this, EventArgs.Empty);
			}
		}
		void Determine()
		{
			// Sign(right life − left life)+2 gives 1, 2 or 3, and Left takes that value as its own
			// RelativeBoutState. Right takes the flipped entry: left 30 and right 0 give 1, so
			// Right gets flipStates[1], which is Lost.
			result = (BoutResult)(Math.Sign(Right.MotionControl.State.Life - Left.MotionControl.State.Life) + 2);
			Left.MotionControl.BoutState = (RelativeBoutState)result;
			Right.MotionControl.BoutState = flipStates[(int)result];
			// The result stays up 240 frames before CloseResult.
			restFrames = 240;
			Step = BoutStep.Result;
			music.Play(MusicKind.Result, true);
			Left.MotionControl.Playable = false;
			Right.MotionControl.Playable = false;
			timer.IsPlaying = false;
			CountWin(Left);
			CountWin(Right);
		}
		/// <summary>
		/// Won and Drew both add a round win, so a draw credits both actors; the count stops at
		/// int.MaxValue.
		/// </summary>
		static void CountWin(Actor actor)
		{
			switch (actor.MotionControl.BoutState)
			{
				case RelativeBoutState.Won:
				case RelativeBoutState.Drew:
					if (actor.MotionControl.State.RoundWin < int.MaxValue) actor.MotionControl.State.RoundWin++;
					break;
				default:
					break;
			}
		}
		public event EventHandler Stepped;

		/// <summary>
		/// Indexed by BoutResult's numeric value; it swaps Won and Lost and keeps Drew and
		/// Undecided.
		/// </summary>
		public static RelativeBoutState[] flipStates = new RelativeBoutState[]{
			RelativeBoutState.Undecided,
			RelativeBoutState.Lost,
			RelativeBoutState.Drew,
			RelativeBoutState.Won,
		};
		private void State_Falled(object sender, EventArgs e)
		{
			Determine();
		}

		private void TimedOut(object sender, EventArgs e)
		{
			Determine();
		}

		public void InitializeBout()
		{
			Helper.Clear(Message);
			Message.Append("Round ");
			Message.AppendCustom(Round, 1, ' ');
			result = BoutResult.Undecided;
			Step = BoutStep.Ready;
			// 180 frames pass in Ready before "Fight!" and play begin.
			restFrames = 180;
			// The timer reloads from settings each bout.
			timer.Frames = settings.FramesPerRound.Value;
			Left.Clear();
			Right.Clear();
		}
		public void Initialize()
		{
			Round = 1;
			InitializeBout();
		}

		public readonly Property<GameState> State;
		public void Update()
		{
			if (State.Value != GameState.Play)
				return;
			switch (Step)
			{
				case BoutStep.Ready:
					if (restFrames > 0)
						restFrames--;
					else
					{
						Step = BoutStep.Play;
						Helper.Format(Message, "Fight!");
						// "Fight!" stays 60 frames, then the Play step clears Message.
						restFrames = 60;
						Left.MotionControl.Playable = true;
						Right.MotionControl.Playable = true;
						timer.IsPlaying = true;
						music.Play(MusicKind.Task1);
					}
					break;
				case BoutStep.Play:
					if (restFrames > 0)
						restFrames--;
					else
						Helper.Clear(Message);
					break;
				case BoutStep.Result:
					if (restFrames > 0)
						restFrames--;
					else
					{
						restFrames = 240;
						// Moves to the BoutStep after Result, with another 240 frames to wait.
						Step = Step + 1;
					}
					break;
				case BoutStep.CloseResult:
					if (restFrames > 0)
						restFrames--;
					else
					{
						// After CloseResult's wait the round number rises and the next bout starts
						// at Ready.
						Round++;
						InitializeBout();
					}
					break;
				default:
					break;
			}
		}
	}
}
