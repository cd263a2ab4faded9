/*
 * Debug helpers. One builds a uGUI button with a centred white label. The others draw lines
 * through Debug.DrawLine, which lasts a single frame by default, so callers must draw again every
 * frame to keep the lines visible.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI補助(デバッグ表示)
/// </summary>
public static class UIUtil
{
	/// <summary>
	/// デバッグ用ボタンを作成する: a button with a text label at (x, y) under _parent.
	/// </summary>
	public static GameObject DebugButton(float _x, float _y, int _fontSize, string _text, Color _color, string _name, GameObject _parent)
	{
		GameObject buttonObj = new GameObject(_name);
		buttonObj.AddComponent<RectTransform>();
		if (_parent != null) {
			buttonObj.transform.SetParent(_parent.transform, false);
		}
		// Set after SetParent, so (_x, _y) is relative to the parent; with no parent it is a world
		// position.
		buttonObj.transform.localPosition = new Vector3(_x, _y, 0.0f);

		Image image = buttonObj.AddComponent<Image>();
		image.color = _color;
		buttonObj.AddComponent<Button>();

		GameObject textObj = new GameObject("Text");
		textObj.AddComponent<RectTransform>();
		textObj.transform.SetParent(buttonObj.transform, false);
		Text text = textObj.AddComponent<Text>();
		// _text must not be null, because its Length also sizes the button: 4 characters at font
		// size 20 give a 100 × 30 button.
		text.text = _text;
		text.fontSize = _fontSize;
		text.alignment = TextAnchor.MiddleCenter;
		text.color = Color.white;

		// 文字数に合わせた大きさ
		buttonObj.GetComponent<RectTransform>().sizeDelta = new Vector2(_fontSize * (_text.Length + 1), _fontSize * 1.5f);
		return buttonObj;
	}

	/// <summary>
	/// 十字を描く(シーンビュー)
	/// </summary>
	public static void DebugCrossHair(Vector3 _center, Color _color)
	{
		const float size = 8.0f;
		UnityEngine.Debug.DrawLine(_center + Vector3.left * size, _center + Vector3.right * size, _color);
		UnityEngine.Debug.DrawLine(_center + Vector3.down * size, _center + Vector3.up * size, _color);
	}

	public static void DebugLine(Vector3 _from, Vector3 _to, Color _color)
	{
		UnityEngine.Debug.DrawLine(_from, _to, _color);
	}

	/// <summary>
	/// 2点を対角とする矩形を描く
	/// </summary>
	public static void DebugRect(Vector3 _p1, Vector3 _p2, Color _color)
	{
		// p3 and p4 are the remaining corners and take _p1.z, so from (0,0,0) and (2,1,0) the code
		// draws through (0,1,0) and (2,0,0). If _p2 has another z, the edges that meet _p2 slant.
		Vector3 p3 = new Vector3(_p1.x, _p2.y, _p1.z);
		Vector3 p4 = new Vector3(_p2.x, _p1.y, _p1.z);
		DebugLine(_p1, p3, _color);
		DebugLine(p3, _p2, _color);
		DebugLine(_p2, p4, _color);
		DebugLine(p4, _p1, _color);
	}
}
