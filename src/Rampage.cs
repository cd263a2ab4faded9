/*
 * Runs the group "rampage" attack in battle. init counts the fighters on each side whose current
 * attack moves forward, decides how many clash points to draw, plays a sound and holds the camera
 * with AcceptForce(true). Update then steps through a state machine: wait one frame; show the
 * background and send every non-stunned actor to a clash point; shake for 3.4 seconds; white out
 * and apply one shared damage total to every living enemy; white back in and release the camera.
 * IsFinished turns true once step reaches 5.
 */
using UnityEngine;
using System.Collections.Generic;
public class Rampage : MonoBehaviour {

	BattleController bc;
	List<Vector2> battlePoint;
	float time;
	int step;
	SpriteStudio bg;
	Fade fade;
	int numBattle;

	public static Rampage Create(BattleController controller)
	{
		GameObject obj = new GameObject("Rampage");
		Rampage r = obj.AddComponent<Rampage>();
		r.init(controller);

		return r;
	}

	void init(BattleController controller)
	{
		bc = controller;

		// 描画人数の決定
		List<BattlePlayer> list1 = bc.GetPlayerList();
		List<BattleEnemy> list2 = bc.GetEnemyList();
		
		int num1 = 0;
		foreach(BattlePlayer bp in list1)
		{
			// Players count when present, not stunned and attacking with a nonzero ForwardFlg;
			// enemies must also have Hp above 0.
			if (bp != null && bp.state != BattleActor.State.Stun && bp.GetCurrentAttackDetail().ForwardFlg != 0)
			{
				num1++;
			}
		}
		int num2 = 0;
		foreach(BattleEnemy be in list2)
		{
			if(be != null && be.Hp > 0 && be.state != BattleActor.State.Stun && be.GetCurrentAttackDetail().ForwardFlg != 0)
			{
				num2++;
			}
		}

		// The smaller side's count sets the number of points. It is clamped to at least 1 and at
		// most a random cap of 2, 3 or 4, because the integer Random.Range excludes its maximum.
		// With 5 players, 3 enemies and a roll of 2, the result is 2.
		if (num1 > num2) {
			numBattle = num2;
		} else {
			numBattle = num1;
		}
		
		if (numBattle < 1)
			numBattle = 1;
	
		int maxBattle = UnityEngine.Random.Range(2,5);
		if (numBattle > maxBattle)
			numBattle = maxBattle;

		// 描画位置の決定
		battlePoint = new List<Vector2>();
		// The span from top to bottom is truncated to an int and divided into numBattle+1 equal
		// gaps with integer division. With a span of 300 and 2 points, between is 100 and the
		// points sit at top-100 and top-200, each with a random x from -100 to 100.
		int between = (int)(BattleController.top-BattleController.btm)/(numBattle+1);
		for(int i=1; i<=numBattle; ++i)
		{
			float range = UnityEngine.Random.Range(-100f, 100f);
			battlePoint.Add(new Vector2(range, BattleController.top-between*i));
		}

		// 音
		SoundManager.Play("SE_BA_UI_ITTARE");

		// 画面の拡大率を標準に戻す
		GameCamera cam = bc.GetGameCamera();
		cam.AcceptForce(true);
	}

	void Update()
	{
		GameCamera cam;
		List<BattlePlayer> list1 = bc.GetPlayerList();
		List<BattleEnemy> list2 = bc.GetEnemyList();

		switch(step)
		{
		case 0:
			step++;
			break;
		case 1:
			// 乱舞の背景表示
			bg = SpriteStudio.Create("eff_rampage_bg.dss", 0, true, "SS");
			bg.transform.localPosition = new Vector3(0, 0, 899);
			bg.gameObject.layer = 8;

			// build advances only for forward-moving actors, so others share the next forward
			// actor's point. The modulo keeps the index in range, and players continue counting
			// from where the enemies stopped.
			int build = 0;
			foreach(BattleEnemy be in list2)
			{
				if(be != null && be.Hp > 0 && be.state != BattleActor.State.Stun)
				{
					be.setRampage(battlePoint[build%numBattle]);
					if (be.GetCurrentAttackDetail().ForwardFlg != 0)
						build++;
				}
			}
			
			foreach(BattlePlayer bp in list1)
			{
				if(bp != null && bp.state != BattleActor.State.Stun)
				{
					bp.setRampage(battlePoint[build%numBattle]);
					if (bp.GetCurrentAttackDetail().ForwardFlg != 0)
						build++;
				}
			}
			
			// 画面を標準位置に戻す
			cam = bc.GetGameCamera();
			cam.ZoomIn(new Vector2(0, 190), 1.2f, 0.5f, true);
			time = 3.4f;
			step++;
			break;
		case 2:
			shake();
			time -= Time.deltaTime;
			if(time < 0)
			{
				fade = Fade.Create(Fade.Type.WhiteOut, 1f, 0, 1);
				step++;
			}
			break;
		case 3:
			shake();
			if(fade.IsFinished())
			{
				Destroy(bg.gameObject);
				Destroy(fade.gameObject);
				fade = Fade.Create(Fade.Type.WhiteIn, 0.3f, 0, 1);
				
				// ダメージ計算
				SecureInt raw = 0;
				foreach(BattlePlayer bp in list1)
				{
					if(bp != null && bp.state != BattleActor.State.Stun)
					{
						raw += bp.AttackPower;
					}
				}
				raw = (int)(raw * 0.4f);
				if(bc.IsPVP()){
					raw = (int)(raw * 1f);
				}

				// 演出とダメージ表示
				int killCount = 0;
				foreach(BattleEnemy be in list2)
				{
					if(be!=null && be.Hp>0){
						be.Damage((int)raw, true, false);
						// Survivors are reset, while kills are counted and reported once after the
						// loop.
						if(be.Hp > 0) {
							be.Reset();
						} else {
							killCount++;
						}
						be.ShowDamage((int)raw, be, true, false);
					}
				}
				bc.Work.Stats.KillCount(killCount);

				foreach(BattlePlayer bp in list1)
				{
					if(bp != null && bp.state != BattleActor.State.Stun)
					{
						bp.Reset();
					}
				}
				
				// The camera reset and the UI come back while the white-in is still playing; step
				// 4 waits for that fade before releasing the camera.
				cam = bc.GetGameCamera();
				cam.Reset(0);
				bc.EnableUI();
				step++;
			}
			break;
		case 4:
			if (fade.IsFinished())
			{
				cam = bc.GetGameCamera();
				cam.AcceptForce(false);
				Destroy(fade.gameObject);
				step++;
			}
			break;
		default:
			break;
		}
	}

	public bool IsFinished()
	{
		return step==5;
	}

	void shake()
	{
		// Each frame during steps 2 and 3 has about a 10% chance to start a camera shake.
		if(UnityEngine.Random.Range(0f, 1f) < 0.1f)
		{
			GameCamera cam = bc.GetGameCamera();
			cam.SetShake(0.2f, 10, 1);
		}
	}
}
