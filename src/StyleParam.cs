/*
 * Fills a two-style panel: for Style1 and Style2 it shows name, level, a "+n" rise, a "New" mark,
 * a buff icon and an exp gauge. Styles come from the Master's CharaStyleEntity and buffs from
 * StyleBuffEntity. Exp arrives as accumulated totals. CalcStyleNow turns a level and a total into
 * the exp inside that level, and InitGauge draws it as two stacked fills: Fill1 for what is held
 * and Fill2 for what a merge adds. Children are found by path on every call, so the prefab must
 * keep names such as "Style1/Exp/Fill1".
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// スタイルパラメータ (two styles: name, level, buff icon and exp gauge)
/// Style exp is accumulated; each level takes Calc.STYLE_LEVEL_EXP.
/// </summary>
public class StyleParam : MonoBehaviour
{
	/// <summary>
	/// True while Style1 and Style2 have exchanged anchored positions. SwapStylePosition compares
	/// against it, so repeating the same request does not swap them back.
	/// </summary>
	private bool isSwapped = false;
	/// <summary>
	/// One BuffImages per style slot (0 for Style1, 1 for Style2), made on the first setStyle and
	/// reused by later calls.
	/// </summary>
	private BuffImages[] buffImages = new BuffImages[2];

	public StyleParam()
	{
	}

	/// <summary>StyleParamの生成</summary>
	public static StyleParam Create(Transform parent = null, bool worldPositionStays = false)
	{
		//プレハブの読み込み
		var obj = ResourceManager.Instance.Load("StyleParam", typeof(GameObject), "StyleParam");

		//生成
		var style = (Instantiate(obj) as GameObject).transform;
		style.gameObject.name = "StyleParam";

		style.SetParent(parent, worldPositionStays);

		return style.gameObject.GetComponent<StyleParam>();
	}

	/// <summary>サブウィンドウの生成</summary>
	public static GameObject CreateSubWindow(Transform parent = null, bool worldPositionStays = false, string name = "StyleFrame")
	{
		// Loaded under the same "StyleParam" tag that OnDestroy passes to Unload, like the panel
		// prefab in Create.
		var obj = ResourceManager.Instance.Load("StyleDetailFrame", typeof(GameObject), "StyleParam");

		var frame = (Instantiate(obj) as GameObject).transform;
		frame.gameObject.name = name;

		frame.SetParent(parent, worldPositionStays);
		// 長押し中のみ表示
		frame.gameObject.SetActive(false);

		return frame.gameObject;
	}

	public void SetParam(int _style1No, int _style1Lv, int _style2No, int _style2Lv, string _tag)
	{
		this.setStyle(0, _style1No, _style1Lv, _tag);
		this.setStyle(1, _style2No, _style2Lv, _tag);
	}

	private void setStyle(int _index, int _styleNo, int _styleLv, string _tag)
	{
		// _index 0 maps to the child "Style1", and 1 maps to "Style2".
		Transform _style = this.transform.FindChild("Style" + (_index + 1));
		CharaStyleDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(_styleNo);
		// スタイルなし
		if (detail == null) {
			_style.gameObject.SetActive(false);
			return;
		}
		_style.gameObject.SetActive(true);
		_style.FindChild("ActionName").GetComponent<Text>().text = detail.Name;
		_style.FindChild("Level").GetComponent<Text>().text = "Lv" + _styleLv;
		// Clears any "+n" that an earlier SetStyleLevelRiseValue left on this slot.
		_style.FindChild("Up").gameObject.SetActive(false);

		// バフアイコンは1つを使い回す
		StyleBuffDetail buff = SingletonBehaviour<Master>.Instance.FindEntity<StyleBuffEntity>().Find(detail.StyleBuffGroupNo);
		if (this.buffImages[_index] == null) {
			// This prefab is loaded under the caller's _tag, not "StyleParam", so the Unload in
			// OnDestroy does not name it.
			GameObject obj = Instantiate(ResourceManager.Instance.Load("BuffImages", typeof(GameObject), _tag)) as GameObject;
			obj.transform.SetParent(_style.FindChild("BuffIcon"), false);
			this.buffImages[_index] = obj.GetComponent<BuffImages>();
		}
		// buff is null when the style's group has no record, and it is passed on as it is.
		this.buffImages[_index].SetBuffIcons(buff, _tag);
	}

	public void SetNewIconStyle1(bool _isShow)
	{
		this.transform.FindChild("Style1/New").gameObject.SetActive(_isShow);
	}

	public void SetNewIconStyle2(bool _isShow)
	{
		this.transform.FindChild("Style2/New").gameObject.SetActive(_isShow);
	}

	/// <summary>
	/// Shows "+n" on each style that rises n levels.
	/// </summary>
	public void SetStyleLevelRiseValue(int _up1, int _up2)
	{
		setRise(this.transform.FindChild("Style1"), _up1);
		setRise(this.transform.FindChild("Style2"), _up2);
	}

	private static void setRise(Transform _style, int _up)
	{
		GameObject up = _style.FindChild("Up").gameObject;
		up.SetActive(_up > 0);
		// The text is written only for a positive rise; zero or a negative value just hides Up.
		if (_up > 0) {
			up.GetComponent<Text>().text = "+" + _up;
		}
	}

	/// <summary>
	/// Gauges of the present exp and, on top, the exp after the merge (_after*: accumulated).
	/// </summary>
	public void SetStyleExpNow(int _lv1, int _exp1, int _after1, int _lv2, int _exp2, int _after2)
	{
		setExpNow(this.transform.FindChild("Style1/Exp"), _lv1, _exp1, _after1);
		setExpNow(this.transform.FindChild("Style2/Exp"), _lv2, _exp2, _after2);
	}

	private static void setExpNow(Transform _gauge, int _lv, int _exp, int _after)
	{
		int nextNeeded = 0;
		int exp = 0;
		CalcStyleNow(_lv, _exp, ref nextNeeded, ref exp);
		// Fill2 covers _after - _exp, the gain in accumulated exp. For a step of 100, level 2, exp
		// 130 and after 180: Fill1 reaches 0.3 and Fill2 runs to 0.8.
		InitGauge(_gauge, exp, nextNeeded, _after - _exp);
	}

	/// <summary>
	/// Gauges after a merge: from the old exp to the new, at the level the new exp reaches.
	/// </summary>
	public void SetStyleExpFinish(int _oldLv1, int _oldExp1, int _newExp1, int _oldLv2, int _oldExp2, int _newExp2)
	{
		setExpFinish(this.transform.FindChild("Style1/Exp"), _oldLv1, _oldExp1, _newExp1);
		setExpFinish(this.transform.FindChild("Style2/Exp"), _oldLv2, _oldExp2, _newExp2);
	}

	private static void setExpFinish(Transform _gauge, int _oldLv, int _oldExp, int _newExp)
	{
		// The gauge uses the level the new total reaches, not _oldLv.
		int newLv = Calc.CalcStyleLevel(_newExp);
		int nextNeeded = 0;
		int exp = 0;
		CalcStyleNow(newLv, _newExp, ref nextNeeded, ref exp);
		// レベルが上がった場合はレベル内の経験値のみ表示
		if (newLv > _oldLv) {
			// After a level-up, the old exp belongs to lower levels. Fill1 is empty and Fill2
			// shows all the exp inside the new level.
			InitGauge(_gauge, 0, nextNeeded, exp);
		} else {
			// At the same level, Fill1 ends where the gain starts. For a step of 100, old 120 and
			// new 170, and CalcStyleLevel giving 2: exp is 70, Fill1 reaches 0.2 and Fill2 spans
			// 0.2 to 0.7.
			InitGauge(_gauge, exp - (_newExp - _oldExp), nextNeeded, _newExp - _oldExp);
		}
	}

	public void SetStyleWithAccumulationExp(int _lv1, int _exp1, int _lv2, int _exp2)
	{
		SetStyle(this.transform.FindChild("Style1/Exp"), _lv1, _exp1, this.transform.FindChild("Style2/Exp"), _lv2, _exp2);
	}

	/// <summary>
	/// With only one style shown, it takes the place of the other.
	/// </summary>
	public void SwapStylePosition(bool _isSwap)
	{
		RectTransform style1 = this.transform.FindChild("Style1").GetComponent<RectTransform>();
		RectTransform style2 = this.transform.FindChild("Style2").GetComponent<RectTransform>();
		// Only a change of state swaps the positions; a call with the current state leaves the
		// layout as it is.
		if (_isSwap == this.isSwapped) {
			return;
		}
		this.isSwapped = _isSwap;
		Vector2 pos = style1.anchoredPosition;
		style1.anchoredPosition = style2.anchoredPosition;
		style2.anchoredPosition = pos;
	}

	/// <summary>
	/// Moves the whole panel. Repeated calls add up, because each offset is added to the current
	/// position.
	/// </summary>
	public void AddOffset(float xofs, float yofs)
	{
		Vector2 v = GetComponent<RectTransform>().anchoredPosition;
		GetComponent<RectTransform>().anchoredPosition = v + new Vector2(xofs, yofs);
	}

	/// <summary>
	/// From a level and accumulated exp: the exp inside the level and what the level needs.
	/// </summary>
	public static void CalcStyleNow(int _lv, int _accumulationExp, ref int _nextNeeded, ref int _exp)
	{
		// The need per level is fixed: every level takes STYLE_LEVEL_EXP, whatever _lv is.
		_nextNeeded = Calc.STYLE_LEVEL_EXP;
		// The total minus the exp of the levels below, clamped to 0..STYLE_LEVEL_EXP. A total
		// below the level's start shows empty, and one past its end shows full.
		_exp = _accumulationExp - Calc.STYLE_LEVEL_EXP * (_lv - 1);
		if (_exp < 0) {
			_exp = 0;
		} else if (_exp > _nextNeeded) {
			_exp = _nextNeeded;
		}
	}

	/// <summary>
	/// Gauge under _gauge: Fill1 the exp, Fill2 the exp to be added after it.
	/// </summary>
	public static void InitGauge(Transform _gauge, int _exp, int _nextNeeded, int _addExp)
	{
		// A nextNeeded of 0 or less gives empty fills instead of a division by zero. Otherwise
		// both ends are clamped to 0..1, so a gain that overflows stops at the gauge's end.
		float now = (_nextNeeded > 0) ? Mathf.Clamp01((float)_exp / _nextNeeded) : 0.0f;
		float after = (_nextNeeded > 0) ? Mathf.Clamp01((float)(_exp + _addExp) / _nextNeeded) : 0.0f;

		RectTransform fill1 = _gauge.FindChild("Fill1").GetComponent<RectTransform>();
		// Only the x anchors change; the prefab's y anchors are kept.
		fill1.anchorMin = new Vector2(0.0f, fill1.anchorMin.y);
		fill1.anchorMax = new Vector2(now, fill1.anchorMax.y);

		RectTransform fill2 = _gauge.FindChild("Fill2").GetComponent<RectTransform>();
		// Fill2 starts where Fill1 ends and is hidden when nothing is added, as in SetStyle, which
		// passes 0.
		fill2.gameObject.SetActive(_addExp > 0);
		fill2.anchorMin = new Vector2(now, fill2.anchorMin.y);
		fill2.anchorMax = new Vector2(after, fill2.anchorMax.y);
	}

	/// <summary>
	/// Both gauges from levels and accumulated exp.
	/// </summary>
	public static void SetStyle(Transform _style1Gauge, int _lv1, int _exp1, Transform _style2Gauge, int _lv2, int _exp2)
	{
		// The same locals serve both styles, since CalcStyleNow overwrites both on each call.
		int nextNeeded = 0;
		int exp = 0;
		CalcStyleNow(_lv1, _exp1, ref nextNeeded, ref exp);
		InitGauge(_style1Gauge, exp, nextNeeded, 0);
		CalcStyleNow(_lv2, _exp2, ref nextNeeded, ref exp);
		InitGauge(_style2Gauge, exp, nextNeeded, 0);
	}

	void OnDestroy()
	{
		// The check keeps destruction from failing when ResourceManager.Instance is null.
		if (ResourceManager.Instance != null) {
			ResourceManager.Instance.Unload("StyleParam");
		}
	}
}
