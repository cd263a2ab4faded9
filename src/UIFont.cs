using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 文字列表示
/// A text drawn by code (telops, damage numbers, demo balloons). Create makes the object; its
/// anchor argument is a set of bit flags (ANCHOR_*).
/// </summary>
public class UIFont : MonoBehaviour
{
	public const int ANCHOR_CENTER		= 256;		// 中央揃え
	public const int ANCHOR_LINEFEED	= 1024;		// 幅で折り返す
	public const int ANCHOR_BOLD		= 4096;		// 太字

	private Text text = null;

	/// <summary>
	/// _color is 0xRRGGBBAA. A width or height of 0 lets the text take the size it needs.
	/// </summary>
	public static UIFont Create(string _str, float _size, uint _color, int _anchor, float _x, float _y, float _width, float _height)
	{
		GameObject obj = new GameObject("UIFont");
		RectTransform rt = obj.AddComponent<RectTransform>();
		obj.transform.localPosition = new Vector3(_x, _y, 0.0f);

		UIFont font = obj.AddComponent<UIFont>();
		font.text = obj.AddComponent<Text>();
		font.text.fontSize = (int)_size;
		font.text.color = new Color32((byte)(_color >> 24), (byte)(_color >> 16), (byte)(_color >> 8), (byte)_color);
		font.text.alignment = ((_anchor & ANCHOR_CENTER) != 0) ? TextAnchor.MiddleCenter : TextAnchor.UpperLeft;
		font.text.horizontalOverflow = ((_anchor & ANCHOR_LINEFEED) != 0) ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;
		font.text.fontStyle = ((_anchor & ANCHOR_BOLD) != 0) ? FontStyle.Bold : FontStyle.Normal;
		font.text.supportRichText = true;

		if (_width > 0 && _height > 0) {
			rt.sizeDelta = new Vector2(_width, _height);
		}
		font.SetString(_str);
		return font;
	}

	public void SetString(string _str)
	{
		if (this.text == null) {
			this.text = this.gameObject.GetComponent<Text>();
		}
		this.text.text = (_str == null) ? string.Empty : _str;
	}

	/// <summary>
	/// Removes what the game font cannot show from an entered text: control characters, characters
	/// outside the basic plane (emoji) and private-use characters.
	/// </summary>
	public static string ValidateString(string _str)
	{
		if (string.IsNullOrEmpty(_str)) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder(_str.Length);
		foreach (char c in _str) {
			if (char.IsControl(c) || char.IsSurrogate(c)) {
				continue;
			}
			// 外字
			if (c >= '\uE000' && c <= '\uF8FF') {
				continue;
			}
			sb.Append(c);
		}
		return sb.ToString();
	}
}
