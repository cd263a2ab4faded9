/*
 * Tracks one locked-on battle enemy as an index into BattleController's enemy list and keeps a
 * marker object on it. CheckLockon receives the touch position every frame but acts only on the
 * frame a touch begins. It then picks the nearest living enemy whose scaled hit box contains the
 * point and toggles the lock. EraseLockon drops the lock when that enemy is removed. Init creates
 * the marker, and Show and Hide control whether it may appear.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戦闘の敵のロックオン.
/// 敵を押すとその敵を狙い(targetEnemy は敵リストの番号、狙っていなければ -1)、同じ敵をもう一度押すと外す.
/// 座標は Battle が使う 768x1024 の画面中心が原点の座標.
/// </summary>
public class Lockon
{
	/// <summary>
	/// 敵の当たりの大きさ(遠近の縮尺1の時).
	/// </summary>
	private const float HitHalfWidth = 80f;
	/// <summary>
	/// The box rises from the enemy's foot position, and both sizes are multiplied by the enemy's
	/// perspective scale.
	/// </summary>
	private const float HitHeight = 220f;

	/// <summary>
	/// 狙っている敵(敵リストの番号). 狙っていなければ -1.
	/// </summary>
	public int targetEnemy = -1;

	private GameObject marker = null;		// 狙っている敵に付ける印
	private bool isShow = false;
	private bool isTouch = false;			// 前のフレームで押していたか

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void Init(Transform _parent)
	{
		targetEnemy = -1;
		marker = new GameObject("Lockon");
		if (_parent != null)
		{
			marker.layer = _parent.gameObject.layer;
			marker.transform.SetParent(_parent, false);
		}
		marker.SetActive(false);
		isShow = false;
		isTouch = false;
	}

	public void Show()
	{
		isShow = true;
		updateMarker(null);
	}

	public void Hide()
	{
		isShow = false;
		if (marker != null)
		{
			marker.SetActive(false);
		}
	}

	/// <summary>
	/// 押した位置の敵を狙う. 押し始めたフレームだけ見て、狙いが変わった時に true を返す.
	/// </summary>
	public bool CheckLockon(BattleController _bc, float _x, float _y)
	{
		// Callers pass coordinates at or below -10000 when nothing is touched.
		bool touch = (_x > -10000f && _y > -10000f);
		// Over the touch states false, true, true in three frames, only the second frame counts as
		// a begin.
		bool began = touch && !isTouch;
		isTouch = touch;
		if (!began)
		{
			updateMarker(_bc);
			return false;
		}

		List<BattleEnemy> enemyList = _bc.GetEnemyList();
		int hit = -1;
		float hitDistance = float.MaxValue;
		for (int i = 0; i < enemyList.Count; i++)
		{
			BattleEnemy enemy = enemyList[i];
			if (enemy == null || !enemy.IsLive())
			{
				continue;
			}
			Vector3 pos = BattleController.GetPseudoPerspectivePos(enemy.currentPos);
			float scale = BattleController.PseudoPerspective(enemy.currentPos.x, enemy.currentPos.y).x;
			float dx = _x - pos.x;
			float dy = _y - pos.y;
			// At scale 0.5 the box is 40 wide to each side and 110 high, so a touch at dx 30, dy
			// 50 hits, while dy -5, below the feet, misses.
			if (Mathf.Abs(dx) > HitHalfWidth * scale || dy < 0f || dy > HitHeight * scale)
			{
				continue;
			}
			// Sum of the horizontal offset and the distance from the box's mid-height; with equal
			// distances the lower list index wins.
			float distance = Mathf.Abs(dx) + Mathf.Abs(dy - HitHeight * scale * 0.5f);
			if (distance < hitDistance)
			{
				hitDistance = distance;
				hit = i;
			}
		}
		if (hit < 0)
		{
			updateMarker(_bc);
			return false;
		}

		// Tapping the enemy already locked clears the lock; tapping another enemy moves the lock
		// to it.
		targetEnemy = (targetEnemy == hit) ? -1 : hit;
		updateMarker(_bc);
		return true;
	}

	/// <summary>
	/// 倒れた敵(_no は敵の番号)を狙っていたら外す.
	/// </summary>
	public void EraseLockon(BattleController _bc, int _no)
	{
		List<BattleEnemy> enemyList = _bc.GetEnemyList();
		for (int i = 0; i < enemyList.Count; i++)
		{
			// The enemy is matched by Param.No, not by its list index.
			if (enemyList[i] == null || enemyList[i].Param.No != _no)
			{
				continue;
			}
			if (targetEnemy == i)
			{
				targetEnemy = -1;
			}
			break;
		}
		updateMarker(_bc);
	}

	private void updateMarker(BattleController _bc)
	{
		if (marker == null)
		{
			return;
		}
		// The marker appears only after Show and while an enemy is locked; a null _bc, as passed
		// by Show, leaves its position unchanged.
		bool active = isShow && targetEnemy >= 0;
		if (active && _bc != null)
		{
			List<BattleEnemy> enemyList = _bc.GetEnemyList();
			if (targetEnemy < enemyList.Count && enemyList[targetEnemy] != null)
			{
				Vector3 pos = BattleController.GetPseudoPerspectivePos(enemyList[targetEnemy].currentPos);
				// The marker takes the enemy's projected position with z one less than the
				// enemy's.
				marker.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 1f);
			}
		}
		if (marker.activeSelf != active)
		{
			marker.SetActive(active);
		}
	}
}
