/*
 * Describes one step of a button sequence: which change to look for, on which buttons, and how
 * many frames back Search may look for it.
 */
using System;

namespace RALRORIO.Dragoon {
	/// <summary>
	/// 連続入力キーを表します。
	/// </summary>
	internal struct SerialInputKey {
		public SerialInputKeyCommand Command;
		public InputButtons Buttons;
		public SerialInputSpanCondition SpanCondition;
		public Int32 Span;
		
		public SerialInputKey(
			SerialInputKeyCommand command,
			InputButtons buttons,
			SerialInputSpanCondition spanCondition,
			Int32 span
		) {
			this.Command = command;
			this.Buttons = buttons;
			this.SpanCondition = spanCondition;
			this.Span = span;
		}
	}
}
