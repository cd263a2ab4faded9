/*
 * Draws status icons above one battle actor: a rotating buff icon, a rotating debuff icon, and
 * boss, angry, stun, damage-over-time and optional helper markers. Create parents a new object
 * under the actor and runs init, which builds every sprite under one root object and then lays
 * them out with ReCalculatePseudoPerspective. Each frame Update hides the whole root unless the
 * actor is Idle, Stun or Damage. It then asks BuffDebuff which buffs apply to this actor and
 * cycles the positive and negative slots through them, one per interval. The other markers change
 * only through the public Set methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffIcon : MonoBehaviour {

	/// <summary>
	/// Seconds each buff stays in its slot before the next buff of the same sign is shown.
	/// </summary>
	const float interval = 1.0f;
	BattleController bc;
	BattleActor actor;
	SpriteStudio positive;
	SpriteStudio negative;
	SpriteStudio angry;
	SpriteStudio stun;
	SpriteStudio dot;
	SpriteStudio boss;
	SpriteStudio helper;
	/// <summary>
	/// Parent of every icon, so Update can hide or show all of them with one SetActive call.
	/// </summary>
	GameObject root;
	/// <summary>
	/// Seconds since init, added up in Update; only its whole-interval count picks which buff is
	/// shown.
	/// </summary>
	float	time;

	/// <summary>
	/// The actor's Param must be set, since init and ReCalculatePseudoPerspective read
	/// Param.IsEnemy at once.
	/// </summary>
	public static BuffIcon Create(BattleController controller , BattleActor actor){
		GameObject obj = new GameObject("BuffIcon");
		obj.transform.SetParent(actor.transform , false);
		
		BuffIcon me = obj.AddComponent<BuffIcon>();
		me.init(controller , actor);
		
		return me;
	}

	void	init(BattleController controller , BattleActor act){
		this.bc = controller;
		this.actor = act;
		time = 0;

		root = new GameObject("root");
		root.transform.SetParent(transform,false);
		// These first positions come from the actor's current position, but the
		// ReCalculatePseudoPerspective call at the end of init replaces them with positions from
		// basePos.
		Vector3 pp = BattleController.PseudoPerspective(act.currentPos.x , act.currentPos.y);	

		//上バフ
		float py = ( 300 + (actor.Param.IsEnemy ? 30 : 0) ) * pp.x;
		float px =  -act.basePos.x * (1.0f - pp.y);
		positive = SpriteStudio.Create("ui_hp_01.dss" , "baff_up" , true , "SS");
		positive.SetLoop(true);
		positive.gameObject.layer = 8;
		positive.transform.localPosition = new Vector3(px - 30 , py , -200);
		positive.transform.localScale = new Vector3(0.8f,0.8f,1);
		positive.transform.SetParent(root.transform , false);

		//下バフ
		negative = SpriteStudio.Create("ui_hp_01.dss" , "baff_down" , true , "SS");
		negative.SetLoop(true);
		negative.gameObject.layer = 8;
		negative.transform.localPosition = new Vector3(px + 30 , py , -200);
		negative.transform.localScale = new Vector3(0.8f,0.8f,1);
		negative.transform.SetParent(root.transform , false);

		//ボスアイコン
		py = (250) * pp.x;
		boss = SpriteStudio.Create("ui_hp_01.dss" , "strong_enemy" , true , "SS");
		boss.SetLoop(true);
		// Boss, angry, stun and dot markers start hidden. The two buff slots start visible, and
		// Update hides them when no buff of their sign exists.
		boss.gameObject.SetActive(false);
		boss.gameObject.layer = 8;
		boss.transform.localPosition = new Vector3(px - 45 , py - 20 , -200);
		boss.transform.SetParent(root.transform , false);

		//激昂・撹乱アイコン
		angry = SpriteStudio.Create("status_icon.dss", 0 , true, "SS");
		angry.gameObject.SetActive(false);
		angry.gameObject.layer = 8;
		angry.transform.localPosition = new Vector3(px + 25 , py , -200);
		angry.transform.SetParent(root.transform , false);

		//スタン・DoTアイコン
		py = (280) * pp.x;
		stun = SpriteStudio.Create("eff_abnormal_01.dss", "faint" , true, "SS");
		stun.gameObject.SetActive(false);
		stun.gameObject.layer = 8;
		stun.transform.localPosition = new Vector3(px - 25 , py, -200);
		stun.transform.SetParent(root.transform , false);
		
		dot = SpriteStudio.Create("eff_abnormal_01.dss", "injury" , true, "SS");
		dot.gameObject.SetActive(false);
		dot.gameObject.layer = 8;
		dot.transform.localPosition = new Vector3(px + 25 , py, -200);
		dot.transform.SetParent(root.transform , false);

		//援軍アイコン
		py = (260) * pp.x;
		// Helper stays null until SetHelper is called with a nonzero value, and
		// ReCalculatePseudoPerspective skips it while null.
		helper = null;
		
		ReCalculatePseudoPerspective();
	}

	/// <summary>
	/// A friend value of 0 adds no icon, 1 uses the friend sprite and any other value the helper
	/// sprite. The icon is tilted 4 degrees about z, then placed by ReCalculatePseudoPerspective.
	/// </summary>
	public void SetHelper(int friend){
		if(friend == 0){
			return;
		}
		helper = SpriteStudio.Create("ui_hp_01.dss" , friend==1 ? "friend_chara" : "help_chara"  , true , "SS");
		helper.gameObject.layer = 8;
		helper.transform.Rotate(0,0,4);
		helper.transform.SetParent(root.transform , false);
		ReCalculatePseudoPerspective();
	}

	/// <summary>
	/// Places every icon relative to the actor's base position. px shifts icons sideways by the
	/// share of basePos.x that the pseudo perspective's y factor takes away, and py scales a
	/// 300-unit height by its x factor. Example: pp.y of 0.9 at basePos.x 100 gives px of -10.
	/// Enemies sit 20 units higher and use a different stun and dot layout.
	/// </summary>
	public void ReCalculatePseudoPerspective(){
		Vector3 pp = BattleController.PseudoPerspective(actor.basePos.x , actor.basePos.y);
		float px =  -actor.basePos.x * (1.0f - pp.y);
		bool isEnemy = actor.Param.IsEnemy;
		float py = (300)*pp.x + (isEnemy ? 20 : 0);
		positive.transform.localPosition = new Vector3(px - 30 , py , -200);
		negative.transform.localPosition = new Vector3(px + 15 , py , -200);

		angry.transform.localPosition = new Vector3(px + 25 , py - (45) , -200);
		if(actor.Param.IsEnemy){
			stun.transform.localPosition = new Vector3(px - 5 , py - 40 , -200);
			dot.transform.localPosition =  new Vector3(px + 25 , py - (65), -200);
		}else{
			stun.transform.localPosition = new Vector3(px - 10 , py - 20 , -200);
			dot.transform.localPosition =  new Vector3(px - 50 , py - (50), -200);
		}

		boss.transform.localPosition = new Vector3(px + 50 , py - (55) , -201);
		// Unity's object truth test is false for a null or destroyed helper, so this runs only
		// after SetHelper has made one.
		if(helper){
			helper.transform.localPosition = new Vector3(px - 20 , (180)*pp.x, -200);
		}
	}
	
	void Update () {
		time += Time.deltaTime;
		// Icons are hidden while the actor is in any state other than Idle, Stun or Damage. Active
		// state toggles only on change, so no SetActive call is made each frame.
		if(actor.state != BattleActor.State.Idle && actor.state != BattleActor.State.Stun && actor.state != BattleActor.State.Damage){
			if(root.activeSelf){
				root.SetActive(false);
			}
			return;
		}else{
			if(!root.activeSelf){
				root.SetActive(true);
			}
		}

		// Buffs are split by the sign of Power: zero and above go to the positive slot, below zero
		// to the negative slot.
		List<BuffDebuff.Buff> activeBuffsToDisplay = BuffDebuff.AnalyzeForBuffIcon( bc.GetBuffs() , actor.Param );
		int maxPositive = 0;
		int maxNegative = 0;
		for (int i = 0; i < activeBuffsToDisplay.Count; i++) {
			if (activeBuffsToDisplay [i].Power >= 0) {
				maxPositive ++;
			}
			if (activeBuffsToDisplay [i].Power < 0) {
				maxNegative ++;
			}
		}

		int show;
		if (maxPositive > 0) {
			// Picks the show-th buff of this sign. With time 3.4 and two positive buffs, 3 % 2 =
			// 1, so the loop counts past the first positive buff and shows the second. The result
			// depends on the list order from AnalyzeForBuffIcon.
			show = (int)(time / interval) % maxPositive;
			for (int i = 0; i < activeBuffsToDisplay.Count; i++) {
				if (activeBuffsToDisplay [i].Power >= 0) {
					if ((--show) < 0) {
						setIcon (positive, activeBuffsToDisplay [i]);
						break;
					}
				}
			}
			// As with root above, active state changes only on a transition.
			if (!positive.gameObject.activeSelf) {
				positive.gameObject.SetActive (true);
			}
		} else {
			if (positive.gameObject.activeSelf) {
				positive.gameObject.SetActive (false);
			}
		}

		if (maxNegative > 0) {
			// Same one-per-interval rotation as the positive slot, counted only over buffs with
			// negative Power.
			show = (int)(time / interval) % maxNegative;
			for (int i = 0; i < activeBuffsToDisplay.Count; i++) {
				if (activeBuffsToDisplay [i].Power < 0) {
					if ((--show) < 0) {
						setIcon (negative, activeBuffsToDisplay [i]);
						break;
					}
				}
			}
			if (!negative.gameObject.activeSelf) {
				negative.gameObject.SetActive (true);
			}
		} else {
			if (negative.gameObject.activeSelf) {
				negative.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Selects the icon by shifting the icon part's UV across a sheet of 45-unit cells, 11 to a
	/// row. Index 13 gives column 2 and row 1, an offset of (90, 45).
	/// </summary>
	void setIcon(SpriteStudio ss, BuffDebuff.Buff buff){
		int iconIndex = BuffDebuff.GetIconIndex(buff.BuffId);

		ss.SetUVOffset("icon" , 45 * (iconIndex % 11) , 45 * (int)(iconIndex / 11) );
	}
	
	public void SetAngry(bool f){
		angry.gameObject.SetActive(f);
	}

	/// <summary>
	/// Each call with true restarts the in animation, even if the icon was already showing.
	/// </summary>
	public void SetStun(bool f){
		stun.gameObject.SetActive(f);
		if(f){
			stun.StartInAnimation();
		}
	}
	
	/// <summary>
	/// Unlike SetStun, the in animation plays only when the icon goes from hidden to shown, so
	/// repeated true calls leave it running.
	/// </summary>
	public void SetDot(bool f){
		if(f){
			if(!dot.gameObject.activeSelf){
				dot.gameObject.SetActive(true);
				dot.StartInAnimation();
			}
		}else{
			dot.gameObject.SetActive(false);
		}
	}
	
	public void SetJammingSpAttack(bool f){
	}
	
	public void SetBoss(bool f){
		boss.gameObject.SetActive(f);
		if(f){
			boss.StartInAnimation();
		}
	}


	/// <summary>
	/// Adds two positive and two negative buffs for this side through the controller and turns
	/// every marker on, so the whole layout can be seen at once.
	/// </summary>
	void debugAllOn(bool isEnemy){
		List<BuffDebuff.Buff> buffs = new List<BuffDebuff.Buff>();
		
		BuffDebuff.Buff buff = new BuffDebuff.Buff();
		buff.Caster = isEnemy ? 1 : 0;
		buff.BuffId = BuffDebuff.BuffId.AttackPower; 
		buff.Source = BuffDebuff.BuffSource.Attack;
		buff.Target = 2; //全体
		buff.Power = 1f; 
		buff.EffectValue1 = 0f;
		buff.Remain = 2; //2ターン
		buff.Rate = 1.00f;
		buff.ReleseRate = 0.0f;
		buff.EffectRange = 8; //エネミーのみ
		buff.EffectChara = new int[] {};
		buff.EffectForce = new int[] {};
		buff.EffectGroup = new int[] {};
		buffs.Add(buff);

		buff = new BuffDebuff.Buff();
		buff.Caster = isEnemy ? 1 : 0;
		buff.BuffId = BuffDebuff.BuffId.DefensePower; 
		buff.Source = BuffDebuff.BuffSource.Attack;
		buff.Target = 2; //全体
		buff.Power = 1f; 
		buff.EffectValue1 = 0f;
		buff.Remain = 2; //2ターン
		buff.Rate = 1.00f;
		buff.ReleseRate = 0.0f;
		buff.EffectRange = 8; //エネミーのみ
		buff.EffectChara = new int[] {};
		buff.EffectForce = new int[] {};
		buff.EffectGroup = new int[] {};
		buffs.Add(buff);

		buff = new BuffDebuff.Buff();
		buff.Caster = isEnemy ? 1 : 0;
		buff.BuffId = BuffDebuff.BuffId.CriticalRate; 
		buff.Source = BuffDebuff.BuffSource.Attack;
		buff.Target = 2; //全体
		buff.Power = -1f; 
		buff.EffectValue1 = 0f;
		buff.Remain = 2; //2ターン
		buff.Rate = 1.00f;
		buff.ReleseRate = 0.0f;
		buff.EffectRange = 8; //エネミーのみ
		buff.EffectChara = new int[] {};
		buff.EffectForce = new int[] {};
		buff.EffectGroup = new int[] {};
		buffs.Add(buff);
		
		buff = new BuffDebuff.Buff();
		buff.Caster = isEnemy ? 1 : 0;
		buff.BuffId = BuffDebuff.BuffId.TensionBoost; 
		buff.Source = BuffDebuff.BuffSource.Attack;
		buff.Target = 2; //全体
		buff.Power = -1f; 
		buff.EffectValue1 = 0f;
		buff.Remain = 2; //2ターン
		buff.Rate = 1.00f;
		buff.ReleseRate = 0.0f;
		buff.EffectRange = 8; //エネミーのみ
		buff.EffectChara = new int[] {};
		buff.EffectForce = new int[] {};
		buff.EffectGroup = new int[] {};
		buffs.Add(buff);

		bc.AddBuffs(buffs.ToArray());

		SetAngry(true);
		SetDot(true);
		SetStun(true);
		SetJammingSpAttack(true);
		SetBoss(true);
	}

}
