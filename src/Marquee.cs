using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// マーキー(流れる文字)
/// Scrolls its texts one after another from the right edge to the left and starts over after the
/// last; with SetNoMove the text stands still.
/// </summary>
public class Marquee : MonoBehaviour
{
	/// <summary>
	/// 移動速度(1秒あたり)
	/// </summary>
	public float Speed = 100.0f;

	private Text text = null;
	private List<string> texts = new List<string>();
	private int index = 0;
	private bool isNoMove = false;
	private float offsetX = 0.0f;

	private Text getText()
	{
		if (this.text == null) {
			this.text = this.gameObject.GetComponent<Text>();
		}
		return this.text;
	}

	public void SetText(string _text)
	{
		List<string> list = new List<string>();
		list.Add(_text);
		this.SetTexts(list);
	}

	public void SetTexts(List<string> _texts)
	{
		this.texts = (_texts == null) ? new List<string>() : new List<string>(_texts);
		this.index = 0;
		this.Reset();
	}

	public void ClearText()
	{
		this.texts.Clear();
		this.index = 0;
		this.getText().text = string.Empty;
	}

	/// <summary>
	/// Starts the current text again from the right edge.
	/// </summary>
	public void Reset()
	{
		this.getText().text = (this.index < this.texts.Count) ? this.texts[this.index] : string.Empty;
		this.offsetX = this.isNoMove ? 0.0f : this.getAreaWidth();
		this.applyPosition();
	}

	public void SetNoMove(bool _isNoMove)
	{
		this.isNoMove = _isNoMove;
		if (_isNoMove) {
			this.offsetX = 0.0f;
			this.applyPosition();
		}
	}

	public void ChangeFont(string _fontName)
	{
		Font font = Resources.Load(_fontName, typeof(Font)) as Font;
		if (font != null) {
			this.getText().font = font;
		}
	}

	void Update()
	{
		if (this.isNoMove || this.texts.Count <= 0) {
			return;
		}
		this.offsetX -= this.Speed * Time.deltaTime;
		// 左端まで流れきったら次の文言
		if (this.offsetX < -this.getTextWidth()) {
			this.index = (this.index + 1) % this.texts.Count;
			this.Reset();
			return;
		}
		this.applyPosition();
	}

	private float getAreaWidth()
	{
		RectTransform parent = this.transform.parent as RectTransform;
		return (parent != null) ? parent.rect.width : 0.0f;
	}

	private float getTextWidth()
	{
		Text t = this.getText();
		// Without layout, a character is taken as one font size wide.
		return t.text.Length * t.fontSize;
	}

	private void applyPosition()
	{
		RectTransform rt = this.transform as RectTransform;
		if (rt == null) {
			return;
		}
		Vector2 pos = rt.anchoredPosition;
		pos.x = this.offsetX;
		rt.anchoredPosition = pos;
	}
}
