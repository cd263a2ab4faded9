using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// 基本パラメータ (level, exp and the hp/attack/recover gauges of a card)
/// The Is* flags choose whether the coming rises are shown.
/// </summary>
public class BattleBaseParam : MonoBehaviour
{
	/// <summary>
	/// Values of one gauge: its scale maximum, the base value, the limit break and the rises of both.
	/// </summary>
	public class GaugeParamWithRise
	{
		public int MaxValue = 0;
		public int CurrentValue = 0;
		public int LimitBreakValue = 0;
		public int RiseValue = 0;
		public int LimitBreakRiseValue = 0;
	}

	/// <summary>
	/// One gauge row (Gauge/Back, Fill1 base, Fill2 limit break, Fill3 base rise, Fill4 limit break
	/// rise, Value/Current, Value/BreakDown, Value/Rise) under its parent.
	/// </summary>
	public class GaugeObject
	{
		public GaugeParamWithRise GaugeParam = new GaugeParamWithRise();
		public string GaugeColor = "#ffffff";
		public float GaugeMaxValue = 10000.0f;

		private Transform parent;

		public void Init(string _labelName, Transform _parent)
		{
			this.parent = _parent;
			Text label = _parent.FindChild("Label").GetComponent<Text>();
			label.text = _labelName;
		}

		public void UpdateValue()
		{
			int total = this.GaugeParam.CurrentValue + this.GaugeParam.LimitBreakValue;
			this.parent.FindChild("Value/Current").GetComponent<Text>().text = total.ToString();
			this.parent.FindChild("Value/BreakDown").GetComponent<Text>().text = "(<color=" + this.GaugeColor + ">" + this.GaugeParam.CurrentValue + "</color>+<color=#ffde00>" + this.GaugeParam.LimitBreakValue + "</color>)";

			int rise = this.GaugeParam.RiseValue;
			GameObject riseObj = this.parent.FindChild("Value/Rise").gameObject;
			riseObj.SetActive(rise > 0);
			riseObj.GetComponent<Text>().text = "+" + rise;
		}

		public void UpdateGauge()
		{
			GaugeParamWithRise p = this.GaugeParam;
			Transform gauge = this.parent.FindChild("Gauge");

			// 最大値に応じた背景の長さ
			setAnchor(gauge.FindChild("Back"), 0.2f, 0.2f + p.MaxValue / this.GaugeMaxValue);

			// Base, limit break, then the rises, end to end as shares of the maximum. A rise of 0 leaves its fill
			// empty but shown: Merge finds the rise fills by path (GameObject.Find) every frame.
			float max = (p.MaxValue > 0) ? p.MaxValue : 1;
			int baseRise = p.RiseValue - p.LimitBreakRiseValue;
			float x0 = 0.0f;
			float x1 = x0 + p.CurrentValue / max;
			float x2 = x1 + p.LimitBreakValue / max;
			float x3 = x2 + ((baseRise > 0) ? baseRise : 0) / max;
			float x4 = x3 + p.LimitBreakRiseValue / max;
			setAnchor(gauge.FindChild("Fill1"), x0, x1);
			setAnchor(gauge.FindChild("Fill2"), x1, x2);
			setAnchor(gauge.FindChild("Fill3"), x2, x3);
			setAnchor(gauge.FindChild("Fill4"), x3, x4);
		}

		private static void setAnchor(Transform _fill, float _min, float _max)
		{
			RectTransform rt = _fill.GetComponent<RectTransform>();
			rt.anchorMin = new Vector2(_min, rt.anchorMin.y);
			rt.anchorMax = new Vector2(_max, rt.anchorMax.y);
		}
	}

	public bool IsShowRiseValue = false;		// パラメータ上昇量を表示
	public bool IsShowAfterLevel = false;		// 上昇後のレベルを表示
	public bool IsShowExpRiseValue = false;		// 獲得経験値を表示

	private GaugeObject hpGauge;
	private GaugeObject attackGauge;
	private GaugeObject recoverGauge;

	/// <summary>BattleBaseParamの生成</summary>
	public static BattleBaseParam Create(Transform parent = null, bool worldPositionStays = false)
	{
		//プレハブの読み込み
		var obj = ResourceManager.Instance.Load("BattleBaseParam", typeof(GameObject), "BattleBaseParam");

		//生成
		var param = (Instantiate(obj) as GameObject).transform;
		param.gameObject.name = "BattleBaseParam";

		param.SetParent(parent, worldPositionStays);

		return param.gameObject.GetComponent<BattleBaseParam>();
	}

	public void AddOffset(float xofs, float yofs)
	{
		Vector2 v = GetComponent<RectTransform>().anchoredPosition;
		GetComponent<RectTransform>().anchoredPosition = v + new Vector2(xofs, yofs);
	}

	/// <summary>
	/// The card's own values from the card cache.
	/// </summary>
	public void SetParam(long _serial)
	{
		CardClass card = CardCache.Find(_serial);
		if (card == null) {
			return;
		}
		CardDetail detail = card.Detail;
		System.Collections.Hashtable expDetail = CardCache.getExpDetail(_serial);
		int rest = (card.CardLevel >= detail.CardLevelMax) ? 0 : (int)expDetail["leftExp"];

		this.SetLevel(detail.CardLevelMax, card.CardLevel, detail.CardLevelMax, card.CardLevel);
		this.SetExp((int)expDetail["ratio"], (int)expDetail["nowLevelExp"], rest, 0);
		this.SetHp(detail.HpMax + detail.LimitbreakHpMax, card.Hp, card.LimitBreakHp, 0, 0);
		this.SetAttack(detail.AttackMax + detail.LimitbreakAttackMax, card.Atk, card.LimitBreakAtk, 0, 0);
		this.SetRecover(detail.RecoverMax + detail.LimitbreakRecoverMax, card.Recover, card.LimitBreakRecover, 0, 0);
	}

	/// <summary>
	/// "Lv now/max", and the level after when IsShowAfterLevel and it is higher.
	/// </summary>
	public void SetLevel(int _maxLevel, int _level, int _afterMaxLevel, int _afterLevel)
	{
		Transform level = this.transform.FindChild("Level");
		level.FindChild("Current").GetComponent<Text>().text = _level.ToString();
		level.FindChild("Max").GetComponent<Text>().text = "/" + _maxLevel;

		GameObject next = this.transform.FindChild("NextLevel").gameObject;
		bool isShow = this.IsShowAfterLevel && _afterLevel > _level;
		next.SetActive(isShow);
		if (isShow) {
			next.GetComponent<Text>().text = "Lv" + _afterLevel;
		}
	}

	/// <summary>
	/// _percent: share of the level filled; _levelExp: exp of the level's start; _rest: exp to
	/// the next level; _getExp: exp coming (shown with IsShowExpRiseValue).
	/// </summary>
	public void SetExp(float _percent, int _levelExp, int _rest, int _getExp)
	{
		Transform exp = this.transform.FindChild("Exp");
		exp.FindChild("Value/Current").GetComponent<Text>().text = _levelExp.ToString();
		exp.FindChild("NextLevel/Plus").GetComponent<Text>().text = _rest.ToString();

		RectTransform fill = exp.FindChild("Gauge/Fill1").GetComponent<RectTransform>();
		fill.anchorMax = new Vector2(Mathf.Clamp01(_percent / 100.0f), fill.anchorMax.y);

		GameObject rise = exp.FindChild("Rise").gameObject;
		bool isShow = this.IsShowExpRiseValue && _getExp > 0;
		rise.SetActive(isShow);
		if (isShow) {
			rise.GetComponent<Text>().text = "+" + _getExp;
		}
	}

	public void SetHp(int _max, int _now, int _limitBreak, int _rise, int _limitBreakRise)
	{
		this.setGauge(ref this.hpGauge, "体力", "Hp", "#a7ff6c", _max, _now, _limitBreak, _rise, _limitBreakRise);
	}

	public void SetAttack(int _max, int _now, int _limitBreak, int _rise, int _limitBreakRise)
	{
		this.setGauge(ref this.attackGauge, "攻撃", "Attack", "#ff6a6a", _max, _now, _limitBreak, _rise, _limitBreakRise);
	}

	public void SetRecover(int _max, int _now, int _limitBreak, int _rise, int _limitBreakRise)
	{
		this.setGauge(ref this.recoverGauge, "回復", "Recover", "#ff6ac2", _max, _now, _limitBreak, _rise, _limitBreakRise);
	}

	private void setGauge(ref GaugeObject _gauge, string _label, string _name, string _color, int _max, int _now, int _limitBreak, int _rise, int _limitBreakRise)
	{
		if (_gauge == null) {
			_gauge = new GaugeObject();
			_gauge.GaugeColor = _color;
			_gauge.Init(_label, this.transform.FindChild(_name));
		}
		_gauge.GaugeParam.MaxValue = _max;
		_gauge.GaugeParam.CurrentValue = _now;
		_gauge.GaugeParam.LimitBreakValue = _limitBreak;
		_gauge.GaugeParam.RiseValue = this.IsShowRiseValue ? _rise : 0;
		_gauge.GaugeParam.LimitBreakRiseValue = this.IsShowRiseValue ? _limitBreakRise : 0;
		_gauge.UpdateValue();
		_gauge.UpdateGauge();
	}

	void OnDestroy()
	{
		if (ResourceManager.Instance != null) {
			ResourceManager.Instance.Unload("BattleBaseParam");
		}
	}
}
