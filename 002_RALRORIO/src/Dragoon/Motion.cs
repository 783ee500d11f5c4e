/*
 * Pairs a motion kind with the ordered moments that make up its timeline.
 */
namespace RALRORIO.Dragoon {
	/// <summary>
	/// モーションを表します。
	/// </summary>
	internal class Motion {
		public readonly MotionKind Kind;
		public readonly Moment[] Timeline;

		public Motion(MotionKind Kind, params Moment[] Timeline) {
			this.Kind = Kind;
			this.Timeline = Timeline;
		}
	}
}
