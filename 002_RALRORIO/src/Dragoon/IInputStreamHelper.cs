/*
 * Matches button sequences against a frame-indexed input history. GetRelative reads the buttons at
 * an offset from the current frame. Search scans backward for one SerialInputKey and moves a
 * shared time cursor to the frame where it matched. Test chains Search so that each key must occur
 * before the next one.
 */
using System;

namespace RALRORIO.Dragoon {
	/// <summary>
	/// IInputStreamに関連する補助的なメソッドを実装したユーティリティクラスです。
	/// </summary>
	internal static class IInputStreamHelper {
		/// <summary>
		/// 現在の行動入力から相対フレームでの位置から入力を取得します。
		/// </summary>
		/// <param name="stream">行動入力</param>
		/// <param name="relativeFrame">現在フレームからの相対位置</param>
		/// <returns>現在値から相対位置の入力</returns>
		public static InputButtons GetRelative(this IInputStream stream, Int32 relativeFrame) {
			var index = stream.Frame + relativeFrame;
			// Offsets that reach before the stream's first frame read as no buttons held.
			if (index < 0) {
				return InputButtons.None;
			} else {
				return stream.Stream[index];
			}
		}

		/// <summary>
		/// 行動入力を検索します。
		/// </summary>
		/// <param name="record">行動入力</param>
		/// <param name="time">検索を開始するフレーム</param>
		/// <param name="key">検索キー</param>
		/// <param name="flip">左右を反転するかどうか</param>
		/// <returns>成功したかどうか</returns>
		public static Boolean Search(this IInputStream record, ref Int32 time, ref SerialInputKey key, Boolean flip) {
			var buttons = ApplyFlip(key.Buttons, flip);
			var index = key.Span;
			// time is decremented before each check and is returned by ref. From time 0 with Span
			// 20, offsets -1 to -20 are tried, and a Span of 0 returns false at once.
			while (index-- > 0) {
				time--;
				var c0 = GetRelative(record, time - 0);
				var c1 = GetRelative(record, time - 1);
				switch (key.Command) {
					case SerialInputKeyCommand.Down: // 押し下げ
						if ((c0 & buttons) == buttons) return true;
						break;
					case SerialInputKeyCommand.Up: // 押し放し
						if ((c0 & buttons) == 0) return true;
						break;
					case SerialInputKeyCommand.Pressed: // 押した
						if ((c0 & buttons) == buttons && (c1 & buttons) == 0) return true;
						break;
					case SerialInputKeyCommand.Released: // 放した
						if ((c0 & buttons) == 0 && (c1 & buttons) == buttons) return true;
						break;
				}
			}
			return false;
		}

		public static Boolean Test(this IInputStream record, SerialInputKey[] keys, Boolean flip) {
			var time = 0;
			var index = keys.Length;
			// Keys are searched from last to first, so the final key must be the most recent. An
			// empty array returns true.
			while (index-- > 0) {
				if (!Search(record, ref time, ref keys[index], flip)) return false;
			}
			return true;
		}

		public static InputButtons ApplyFlip(this InputButtons buttons, Boolean flip) {
			if (flip) {
				// Left and Right are swapped, so when both are set, both stay set.
				var bits = buttons & ~(InputButtons.Left | InputButtons.Right);
				if ((buttons & InputButtons.Left) != 0) bits |= InputButtons.Right;
				if ((buttons & InputButtons.Right) != 0) bits |= InputButtons.Left;
				return bits;
			} else {
				return buttons;
			}
		}
	}
}
