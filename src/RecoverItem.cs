/*
 * Spawns a recovery drop at an actor and picks a random target from bc.GetLiveActorList(!isEnemy).
 * Update waits for the drop animation to leave its IN state and then waits 1.5 seconds. It then
 * flies the drop 0.3 seconds along a curved path to the target's chest, swaps in a pickup effect,
 * heals the target, and destroys itself once that effect ends. The static num counts live items so
 * callers can wait on IsEmpty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecoverItem : MonoBehaviour {

	/// <summary>
	/// These are effect indices passed to MakeEffect; init logs an error when index 4 does not
	/// yield the "battle_drop_cure" animation.
	/// </summary>
	const int cure = 4;  // 回復する時のエフェクト
	const int geteff = 5;  // 拾った時のエフェクト
	const float waitTime = 1.5f; // 生成してから飛ぶまでの待機時間
	const float flightTime = 0.3f; // 飛ぶまでの時間

	BattleActor targetActor;

	SpriteStudio ss;

	Vector2 pos;
	Vector2 target;
	Vector2 controlPoint;
	Vector2 offset;

	float power = 0;
	bool isEnemy;
	float time;
	int step;
	
	/// <summary>
	/// Counts live items so that IsEmpty can report when every recovery has landed. It is
	/// decremented when an item finishes in step 4 or is destroyed before finishing.
	/// </summary>
	private static int num = 0;
	bool counted;
	public static bool IsEmpty()
	{
		return (num==0);
	}
	
	public static RecoverItem Create(BattleActor actor, float val)
	{
		GameObject obj = new GameObject("RecoverItem");
		// A child of the battle, so it is destroyed with it and OnDestroy gives its count back.
		obj.transform.SetParent(actor.GetBattleController().transform, false);
 		RecoverItem r = obj.AddComponent<RecoverItem>();
		// num is raised only when init found a target; otherwise counted stays false, so OnDestroy
		// on the destroyed object does not lower it.
		if(r.init(actor, val)){
			num ++;
			r.counted = true;

			// 音
			SoundManager.Play("SE_BA_UI_RECOVER_DERU");
 			return r;
		}else{
			Destroy(obj);
			return null;
		}
	}

	bool init(BattleActor actor, float val)
	{
		// エフェクト生成
		ss = EffectFactory.Instance.MakeEffect("battle_drop.dss", cure, false);
		if(ss.GetAnimname() != "battle_drop_cure"){
			Debug.LogError("battle_drop_cure in battle_drop.dss ID mismatch");
		}
		ss.gameObject.layer = 8; // SS用

		// 座標計算
		pos = actor.transform.localPosition;
		Vector3 pp = BattleController.PseudoPerspective(pos.x, pos.y);
		// The expression equals x * pp.y; for example, x = 200 with pp.y = 0.8 places the effect
		// at 160.
		float x = pos.x - pos.x * (1 - pp.y);
		ss.transform.localPosition = new Vector3(x, pos.y, actor.transform.localPosition.z);
		
		power = val;
		isEnemy = actor.Param.IsEnemy;
		time = 0;
		ss.SetMasterHFlip(isEnemy);

		BattleController bc = actor.GetBattleController();
		// 生きてるやつを対象とする
		List<BattleActor> list = new List<BattleActor>(bc.GetLiveActorList(!isEnemy));
		if(list.Count>0)
		{
			// 回復力の合計を元にベース値を算出
			int total = 0;
			foreach(BattleActor a in list){
				total += (int)a.RecoverPower;
			}
			// Each RecoverPower is truncated, summed and divided by 6 with integer division, then
			// scaled by val. Powers of 300, 300 and 100 give 700, then 116, and with val 1.5 the
			// result is 174.
			total /= 6;
			power = total * val;
			
			// The integer Random.Range excludes its maximum, so the index always falls within the
			// list.
			targetActor = list[Random.Range(0,list.Count)];
			return true;
		}else
			return false;
	}

	void Update()
	{
		switch(step)
		{
		case 0:
			if(ss.GetInOutState() != SpriteStudio.INOUT.IN)
				step++;
			break;
		case 1:
			// 待機
			time += Time.deltaTime;
			if(time >= waitTime)
			{
				// The drop aims at the chest plus the offset of the "item01" part, with x mirrored
				// for non-enemies to match the flip set in init.
				offset = new Vector2(ss.GetPartsDispX("item01"), ss.GetPartsDispY("item01"));
				if(!isEnemy) offset.x *= -1;
				target = targetActor.GetChestPos()+offset;
				Vector2 v = new Vector2(target.x-pos.x, target.y-pos.y);
				v.Normalize();
				// The control point is pushed sideways from a point 20–50% along the path,
				// perpendicular to travel, by a random -20 to 149 units. Crossing with ±z makes
				// the bend side depend on isEnemy.
				Vector3 cross = (isEnemy ? Vector3.forward : Vector3.back);
				Vector3 vec = Vector3.Cross(v, cross)*(float)Random.Range(-20, 150);
				Vector2 mid = Vector2.Lerp(pos, target, Random.Range(0.2f, 0.5f));
				controlPoint = new Vector2(mid.x+vec.x, mid.y+vec.y);
				
				time = 0;
				step++;
			}
			break;
		case 2:
			// 移動
			time += Time.deltaTime;
			if(time >= flightTime)
			{
				time = flightTime;
				step++;
			}
			// The target is refreshed every frame so the drop follows a moving actor. The nested
			// Lerp is a quadratic Bézier, and clamping time to flightTime makes the last frame
			// land exactly at t = 1.
			target = targetActor.GetChestPos()+offset;
			float usedTime = time/flightTime;
			Vector2 p = Vector2.Lerp(Vector2.Lerp(pos, controlPoint, usedTime), Vector2.Lerp(controlPoint, target, usedTime), usedTime);
			Vector3 pp = BattleController.PseudoPerspective(targetActor.transform.localPosition.x, targetActor.transform.localPosition.y);
			float x = p.x - p.x * (1 - pp.y);
			ss.transform.localPosition = new Vector3(x, p.y, pp.z-1);
			break;
		case 3:
			// 消す & 治す
			EffectFactory.Instance.Recycle(ss);
			
			target = targetActor.GetChestPos();
			ss = EffectFactory.Instance.MakeEffect("battle_drop.dss", geteff, false);
			ss.gameObject.layer = 8;
			Vector3 pp2 = BattleController.PseudoPerspective(targetActor.transform.localPosition.x, targetActor.transform.localPosition.y);
			float x2 = target.x - target.x * (1 - pp2.y);
			ss.transform.localPosition = new Vector3(x2, target.y, pp2.z-1);
			DoHeal();
			
			// 音
			SoundManager.Play("SE_BA_UI_RECOVER_UP");
			
			step++;
			break;
		case 4:
			// Destroy is deferred to the end of the frame, so step reaches 5 before OnDestroy
			// runs, and OnDestroy therefore skips a second decrement.
			if (ss.IsFinished())
			{
				EffectFactory.Instance.Recycle(ss);
				Destroy(gameObject);
				num--;
				step++;
			}
			break;
        }
    }

	void OnDestroy()
	{
		// Covers items destroyed before step 4 completes, for example with their battle parent;
		// the count is returned and the current effect recycled.
		if (counted && step < 5) {
			num--;
			if (ss != null) EffectFactory.Instance.Recycle(ss);
		}
	}

	void DoHeal() {
		BattleController bc = targetActor.GetBattleController();
		// In PVP the heal goes to the enemy or the player with the target's No; otherwise it
		// always goes to the player with that No.
		if (bc.IsPVP()) {
			if (targetActor.Param.IsEnemy) {
				BattleEnemy e = bc.GetEnemy(targetActor.Param.No);
				e.Heal((int)(power*1f));
			}
			else {
				BattlePlayer p = bc.GetPlayer(targetActor.Param.No);
				p.Heal((int)(power*1f), true);
			}
		}
		else {
			BattlePlayer p = bc.GetPlayer(targetActor.Param.No);
			p.Heal((int)power, true);
		}
	}
}
