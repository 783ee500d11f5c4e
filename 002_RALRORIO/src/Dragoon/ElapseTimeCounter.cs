using System;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
	class ElapseTimeCounter
	{
		public int frames;
		public event EventHandler TimedOut;
		public Property<GameState> State;
		public bool IsPlaying;

		public void Update()
		{
			if (IsPlaying && frames > 0 && State.Value == GameState.Play)
			{
				frames--;
				if (frames == 0 && TimedOut != null)
					TimedOut(this, EventArgs.Empty);
			}
		}
	}
}
