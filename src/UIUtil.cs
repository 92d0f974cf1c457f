/*
 * Static UI helpers. textWriter reveals a string one character every 0.05 seconds and adds colour
 * tags whole. Two endless coroutines either swap text fragments or toggle a graphic at a fixed
 * interval. A size helper widens a rect's width for the screen aspect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

public class UIUtil {
	/// <summary>
	/// テキストの文字を順次表示させる
	/// </summary>
	/// <param name="text"></param>
	/// <param name="st"></param>
	/// <param name="isSpace"></param>
	/// <returns></returns>
	public static IEnumerator textWriter(Text text, string st, bool isSpace = false) {
		int len = 0;
		StringBuilder sb = new StringBuilder();
		text.text = sb.ToString();

		// Matches an eight-character tag such as [FF0000], which is six uppercase hex digits in
		// brackets.
		Regex r = new Regex(@"^\[[0-9A-F]{6}\]$");

		// 最初を一呼吸おく
		yield return null;
		while (len < st.Length) {
			string s = st.Substring(len, 1);
			// 色の指定([の場合)は、] までの文字数分表示しない
			if (s.Equals("[")) {
				// [-] は 3文字
				if (len + 3 <= st.Length) {
					// A recognised tag is added whole together with the next character, so it
					// never appears half-typed. A bracket that matches neither form is typed as a
					// normal character.
					s = st.Substring(len, 3);
					if (s.Equals("[-]")) {
						sb.Append(s);
						len += 3;
					// [FF0000] は 8文字
					} else if (len + 8 <= st.Length) {
						s = st.Substring(len, 8);

						if (r.IsMatch(s)) {
							sb.Append(s);
							len += 8;
						}
					}
				}
				// A tag at the very end leaves nothing more to type.
				if (len >= st.Length)
					break;
			}

			sb.Append(st.Substring(len, 1));
			text.text = sb.ToString();

			// isSpace pads each untyped character except the last with two spaces and keeps the
			// line breaks, so the line count follows the full string.
			if (isSpace) {
				string spaces = string.Empty;
				for (int i = len + 1; i < st.Length - 1; i++) {
					if (st[i] == '\n') {
						spaces += "\n";
					} else {
						spaces += "  ";
					}
				}
				text.text += spaces;
			}

			len++;
			
			// 一文字(0.05秒)ごとに表示
			yield return new WaitForSeconds(0.05f);
		}

		// 終わったらコルーチンをストップする
		yield return null;
	}

	/// <summary>
	/// テキストの文字列を切り替える
	/// </summary>
	/// <param name="text"></param>
	/// <param name="interval"></param>
	/// <param name="st1"></param>
	/// <param name="st2"></param>
	/// <returns></returns>
	public static IEnumerator TextSwitcher(Text text, float interval, string st1, string st2) {
		bool isSwitch = true;
		while (true) {
			yield return new WaitForSeconds (interval);

			// isSwitch starts true and is flipped first. So after the first interval st2 becomes
			// st1, then st1 becomes st2, and so on until the coroutine is stopped.
			isSwitch = !isSwitch;
			var st = text.text;
			if (isSwitch) {
				text.text = st.Replace(st1, st2);
			} else {
				text.text = st.Replace(st2, st1);
			}
		}
	}

	/// <summary>
	/// 画像やテキストを点滅させる
	/// </summary>
	/// <param name="g"></param>
	/// <param name="interval"></param>
	/// <returns></returns>
	public static IEnumerator Flash(Graphic g, float interval = 1.0f) {
		bool isSwitch = true;
		while (true) {
			yield return new WaitForSeconds (interval);

			isSwitch = !isSwitch;
			// g is hidden after one interval and shown after the next, forever. The caller has to
			// stop the coroutine.
			g.enabled = isSwitch;
		}
	}

	/// <summary>
	/// Canvasのリサイズに対応して変化したUIサイズ
	/// </summary>
	/// <param name="canvas"></param>
	/// <param name="rect"></param>
	/// <returns></returns>
	public static Vector2 SizeDeltaWithChangeAspect(Canvas canvas, Rect rect) {
		CanvasScaler scaler = canvas.gameObject.GetComponent<CanvasScaler> ();

		// With a 1080x1920 reference on a 1440x1920 screen, scale is 1, width is 1080 and up is
		// about 1.33. A 100-wide rect becomes about 133 wide, and the height is unchanged.
		float scale = Screen.height / scaler.referenceResolution.y; 
		float width = scaler.referenceResolution.x * scale;
		float up    = Screen.width / width;
		return new Vector2 (rect.width * up, rect.height);
	}
}
