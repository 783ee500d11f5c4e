/*
 * Counts round frames down by one per Update while IsPlaying, Frames is positive and State is
 * Play. It raises TimedOut once on reaching zero.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
	class ElapseTimeCounter
	{
		public int Frames;
		public event EventHandler TimedOut;
		public Property<GameState> State;
		public bool IsPlaying;

		public void Update()
		{
			if (IsPlaying && Frames > 0 && State.Value == GameState.Play)
			{
				Frames--;
				if (Frames == 0 && TimedOut != null)
					TimedOut(this, EventArgs.Empty);
			}
		}
	}
}
