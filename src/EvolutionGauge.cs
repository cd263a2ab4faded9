/*
 * Drives three stat gauges for HP, attack and recovery under the child transforms Hp, Attack and
 * Recover. Each setter creates its BattleBaseParam.GaugeObject on the first call and gives it a
 * fixed color and label. On every call it then overwrites the max, current, limit-break and two
 * rise values and redraws the gauge. The setters are independent, so a gauge whose setter is never
 * called is never created.
 */
using UnityEngine;

public class EvolutionGauge : MonoBehaviour {

	private BattleBaseParam.GaugeObject hpGauge;
	private BattleBaseParam.GaugeObject attackGauge;
	private BattleBaseParam.GaugeObject recoverGauge;

	/// <summary>
	/// HPの設定
	/// </summary>
	/// <param name="max_hp">Max_hp.</param>
	/// <param name="current_hp">Current_hp.</param>
	/// <param name="limit_break_hp">Limit_break_hp.</param>
	public void SetHp(int max_hp,int current_hp,int limit_break_hp,int rise_hp = 0, int rise_limit_break_hp = 0){
		// 新規
		if (hpGauge == null) {
			// Created only once; later calls reuse the same object, so the color, label and child
			// set here are never changed again.
			hpGauge = new BattleBaseParam.GaugeObject ();
			hpGauge.GaugeColor = "#a7ff6c";
			hpGauge.Init ("体力",base.transform.FindChild("Hp"));
		}
		hpGauge.GaugeParam.MaxValue = max_hp;
		hpGauge.GaugeParam.CurrentValue = current_hp;
		hpGauge.GaugeParam.LimitBreakValue = limit_break_hp;
		// The rise values default to 0, so a call that passes only three numbers clears any rise
		// shown by an earlier call.
		hpGauge.GaugeParam.RiseValue = rise_hp;
		hpGauge.GaugeParam.LimitBreakRiseValue = rise_limit_break_hp;
		// 描画更新
		hpGauge.UpdateValue ();
		hpGauge.UpdateGauge();
	}


	/// <summary>
	/// 攻撃力の設定
	/// </summary>
	/// <param name="max_attack">Max_attack.</param>
	/// <param name="current_attack">Current_attack.</param>
	/// <param name="limit_break_attack">Limit_break_attack.</param>
	public void SetAttack(int max_attack,int current_attack,int limit_break_attack,int rise_attack = 0, int rise_limit_break_attack = 0){
		// 新規
		if (attackGauge == null) {
			// Same lazy creation as the HP gauge, bound to the Attack child.
			attackGauge = new BattleBaseParam.GaugeObject ();
			attackGauge.GaugeColor = "#ff6a6a";
			attackGauge.Init ("攻撃",base.transform.FindChild("Attack"));
		}
		attackGauge.GaugeParam.MaxValue = max_attack;
		attackGauge.GaugeParam.CurrentValue = current_attack;
		attackGauge.GaugeParam.LimitBreakValue = limit_break_attack;
		attackGauge.GaugeParam.RiseValue = rise_attack;
		attackGauge.GaugeParam.LimitBreakRiseValue = rise_limit_break_attack;
		// 描画更新
		attackGauge.UpdateValue ();
		attackGauge.UpdateGauge();
	}

	/// <summary>
	/// 回復力の設定
	/// </summary>
	/// <param name="max_recover">Max_recover.</param>
	/// <param name="current_recover">Current_recover.</param>
	/// <param name="limit_break_recover">Limit_break_recover.</param>
	public void SetRecover(int max_recover,int current_recover,int limit_break_recover,int rise_recover = 0, int rise_limit_break_recover = 0){
		// 新規
		if (recoverGauge == null) {
			// Same lazy creation as the HP gauge, bound to the Recover child.
			recoverGauge = new BattleBaseParam.GaugeObject ();
			recoverGauge.GaugeColor = "#ff6ac2";
			recoverGauge.Init ("回復",base.transform.FindChild("Recover"));
		}
		recoverGauge.GaugeParam.MaxValue = max_recover;
		recoverGauge.GaugeParam.CurrentValue = current_recover;
		recoverGauge.GaugeParam.LimitBreakValue = limit_break_recover;
		recoverGauge.GaugeParam.RiseValue = rise_recover;
		recoverGauge.GaugeParam.LimitBreakRiseValue = rise_limit_break_recover;
		// 描画更新
		recoverGauge.UpdateValue ();
		recoverGauge.UpdateGauge();
	}
}
