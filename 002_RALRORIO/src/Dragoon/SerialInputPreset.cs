/*
 * Holds ready-made key sequences for Test, each listed with its oldest step first.
 */
namespace RALRORIO.Dragoon {
	/// <summary>
	/// 連続入力プリセットを提供します。
	/// </summary>
	internal static class SerialInputPreset {
		/// <summary>
		/// Read from the end: Slash pressed within 10 frames, Left pressed within 20 frames before
		/// that, Left released earlier still, then Down pressed. When flipped, Left becomes Right.
		/// </summary>
		public static readonly SerialInputKey[] Key423P = new[] {
			new SerialInputKey(SerialInputKeyCommand.Pressed, InputButtons.Down, SerialInputSpanCondition.Quick, 20),
			new SerialInputKey(SerialInputKeyCommand.Released, InputButtons.Left, SerialInputSpanCondition.Quick, 20),
			new SerialInputKey(SerialInputKeyCommand.Pressed, InputButtons.Left, SerialInputSpanCondition.Quick, 20),
			new SerialInputKey(SerialInputKeyCommand.Pressed, InputButtons.Slash, SerialInputSpanCondition.Quick, 10),
		};

		/// <summary>
		/// In time order: Right pressed, then Down released, then Slash pressed within the last 10
		/// frames.
		/// </summary>
		public static readonly SerialInputKey[] Key234P = new[] {
			new SerialInputKey(SerialInputKeyCommand.Pressed, InputButtons.Right, SerialInputSpanCondition.Quick, 20),
			new SerialInputKey(SerialInputKeyCommand.Released, InputButtons.Down, SerialInputSpanCondition.Quick, 20),
			new SerialInputKey(SerialInputKeyCommand.Pressed, InputButtons.Slash, SerialInputSpanCondition.Quick, 10),
		};
	}
}
