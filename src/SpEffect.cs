/*
 * Stages a special attack. init pauses every other actor in the actor's list and records whether
 * the attack's buff group is area-wide. Update waits for the actor's speed effect to start and
 * end, then shows a concentration overlay and zooms the camera onto the target or the actor. Once
 * the actor leaves MoveF and AttackSP, the overlay plays out and the camera is released and reset.
 * After the overlay finishes, the other actors are unpaused; the next frame re-enables the UI for
 * non-enemies and destroys this object and the overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class SpEffect : MonoBehaviour {
	BattleActor actor;
	SpriteStudio concentrate;
	int step;
	bool isArea;
	
	public static SpEffect Create(BattleActor ba)
	{
 		GameObject obj = new GameObject("SpEffect");
 		obj.transform.SetParent(ba.GetBattleController().transform, false);
 		SpEffect s = obj.AddComponent<SpEffect>();
 		s.init(ba);
 		return s;
	}

	void init(BattleActor ba)
	{
		actor = ba;
		step = 0;
		pauseOther(true);
		
		// エリアAP検知
		int buffNo = ba.GetCurrentAttackDetail().AttackBuffGroupNo;
		Master mstr = SingletonBehaviour<Master>.Instance;
		string attack = "attackBuffGroupNo=="+buffNo;
		List<AttackBuffDetail> list = mstr.FindEntity<AttackBuffEntity>().FindCollection(attack);
		isArea = false;
		if (list != null)
		{
			foreach(AttackBuffDetail abd in list)
			{
				// 全体/敵全体/味方全体 AP(エリアAP)
				if(abd.EffectTarget >= 8 && abd.EffectTarget <= 11){
					isArea = true;
				}
			}
		}
	}

	void Update()
	{
		switch(step)
		{
		case 0:
			if(actor.IsSpeedEffect())
				step++;
			break;
		case 1:
			GameCamera cam;
	        if (!actor.IsSpeedEffect())
	        {
				concentrate = SpriteStudio.Create("eff_concentrate.dss", 0, true, "SS");
				concentrate.gameObject.layer = 5;
				concentrate.transform.SetParent(this.transform, false);
				concentrate.transform.localPosition = new Vector3(0, 190, 399);
				
				// カメラを寄せる
				List<BattleActor> list = actor.GetBattleController().GetActorList(!actor.Param.IsEnemy);

				// The zoom happens only when TargetNo indexes the list; the overlay still shows
				// and step 2 still releases the camera either way.
				if (actor.TargetNo < list.Count && 0 <= actor.TargetNo) {
					float tateyure = 170;
					Vector2 target;
					// Attacks that move forward centre on the target and the others on the
					// attacker, raised 170 units and nudged sideways by side.
					if (actor.GetCurrentAttackNeedMoveF())
					{
						target = new Vector2(list[actor.TargetNo].gameObject.transform.position.x, list[actor.TargetNo].gameObject.transform.position.y + tateyure);
						target.x += (actor.Param.IsEnemy ? 45 : -70); // もろにいってます
					} else {
						target = new Vector2(actor.gameObject.transform.position.x, actor.gameObject.transform.position.y + tateyure);
						target.x += (actor.Param.IsEnemy ? -40 : 40); // もろにいってます
					}
					cam = actor.GetBattleController().GetGameCamera();
					cam.AcceptForce(true);
					
                    Vector3 pp = BattleController.PseudoPerspective(target.x, target.y);
					// Applies the same x * pp.y projection used for actor placement.
					target.x -= target.x * (1 - pp.y);
					
					// The zoom factor is 0.7 for area attacks or 0.9 otherwise, divided by pp.x;
					// for example, 0.7 / 0.9 ≈ 0.78. It runs over the overlay's in-animation time.
					float s = (isArea ? 0.7f : 0.9f)/pp.x;
					cam.ZoomIn(new Vector2(target.x, target.y), s, concentrate.GetInAnimationTime(), true);
				}
				
				step++;
			}
			break;
		case 2:
			if(actor.state != BattleActor.State.MoveF && actor.state != BattleActor.State.AttackSP)
			{
				concentrate.StartOutAnimation();
				cam = actor.GetBattleController().GetGameCamera();
				cam.AcceptForce(false);
				cam.Reset(concentrate.GetOutAnimationTime());
				step++;
			}
			break;
		case 3:
			if (concentrate.IsFinished())
			{
				pauseOther(false);
				step++;
			}
			break;
		case 4:
			if (!actor.Param.IsEnemy)
				actor.GetBattleController().EnableUI();
			
			Destroy(concentrate.gameObject);
			Destroy(gameObject);
			break;
		}
	}

	// 味方じゃないキャラが殴られてる途中でPauseしたら止まる
	void pauseOther(bool f)
	{
		List<BattleActor> list = actor.GetBattleController().GetActorList(actor.Param.IsEnemy/*敵味方同じ事を前提*/);
		foreach(BattleActor ba in list)
		{
			// Actors are compared by Idx so that only the attacker keeps acting.
			if(ba.Param.Idx != actor.Param.Idx)
				ba.PauseAct(f);
		}
	}
}
