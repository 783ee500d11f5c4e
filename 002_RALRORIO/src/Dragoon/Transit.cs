/*
 * Each Update adds Velocity to Amount within InternalMin and InternalMax, and exposes Amount
 * clamped to OutputMin and OutputMax. The wide internal range delays the output. From -255 with
 * Velocity 16, output stays 0 for fifteen updates and then reads 1.
 */
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
	class Transit
	{
		public float InternalMin = -255;
		public float InternalMax = 256;
		public float OutputMin;
		public float OutputMax = 1;
		public float Amount;
		public float Velocity;

		public float OutputAmount
		{
			get;
			protected set;
		}

		public void Update()
		{
			this.Amount = MathHelper.Clamp(this.Amount + this.Velocity, this.InternalMin, this.InternalMax);
			this.OutputAmount = MathHelper.Clamp(this.Amount, this.OutputMin, this.OutputMax);
		}
	}
}
