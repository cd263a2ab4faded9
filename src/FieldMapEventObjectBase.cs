/*
 * Drives a wandering event character. Init puts a FieldMapCharaBase over this object's root,
 * Create places it at a random point near home, and moveRequest sends it alternately to the sub
 * location and home, each time to a random point within 80 units. A touch pauses the walk and
 * calls MeetEvent, and MoveContinue lifts the pause. Nothing here calls moveRequest; derived
 * classes choose when, checking CanMove.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップをうろつくイベントキャラの基底クラス.
/// 自分のルートを FieldMapCharaBase に歩かせ、拠点(HomeLocationNo)とサブ拠点(SubLocationNo)の周りを往復する.
/// タッチされると歩くのを止めて MeetEvent を呼び、MoveContinue で再び歩き出す.
/// </summary>
public class FieldMapEventObjectBase : FieldMapTouchObject
{
	/// <summary>
	/// 拠点の周りをうろつく範囲.
	/// </summary>
	private const float WanderRange = 80f;

	/// <summary>
	/// Shares rootObject with this object, so walking the character moves this object.
	/// </summary>
	private FieldMapCharaBase chara = null;					// 歩かせる役

	private FieldMapEventObjectType eventObjectType = FieldMapEventObjectType.Audience;
	private string uniqueKey = string.Empty;
	private int itemNo = 0;
	private int homeAreaNo = 0;
	private int homeLocationNo = 0;
	private int subLocationNo = 0;
	private float moveSpeed = 70f;
	private float moveWaitTime = 15f;
	/// <summary>
	/// This is set when a walk starts, not on arrival: true means the current or last target is
	/// home.
	/// </summary>
	private bool atHome = true;								// 拠点側にいるか
	private bool isStop = false;							// タッチで止まっているか

	/// <summary>
	/// 削除してよいか(持ち主が見て Final する).
	/// </summary>
	protected bool isDelete = false;

	public FieldMapEventObjectType EventObjectType { get { return eventObjectType; } set { eventObjectType = value; } }
	public string UniqueKey { get { return uniqueKey; } set { uniqueKey = value; } }
	public int ItemNo { get { return itemNo; } set { itemNo = value; } }
	public int HomeAreaNo { get { return homeAreaNo; } set { homeAreaNo = value; } }
	public int HomeLocationNo { get { return homeLocationNo; } set { homeLocationNo = value; } }
	public int SubLocationNo { get { return subLocationNo; } set { subLocationNo = value; } }
	public float MoveSpeed { get { return moveSpeed; } set { moveSpeed = value; } }
	public float MoveWaitTime { get { return moveWaitTime; } set { moveWaitTime = value; } }
	public bool IsDelete { get { return isDelete; } set { isDelete = value; } }

	/// <summary>
	/// アニメーションの親(拡大縮小する).
	/// </summary>
	protected GameObject animationRoot
	{
		get { return (chara != null) ? chara.AnimationRoot : null; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public override void Init(string _rootName, GameObject _parent)
	{
		base.Init(_rootName, _parent);

		chara = new FieldMapCharaBase();
		// Passes this object's rootObject, so the character walks this object instead of making
		// its own root.
		chara.Init(rootObject);
		isDelete = false;
		isStop = false;
		atHome = true;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Final()
	{
		if (chara != null)
		{
			chara.Final();
		}
		base.Final();
	}

	/// <summary>
	/// 生成. 拠点がわかればその周りに置く.
	/// </summary>
	public virtual void Create(string _fileName, Vector3 _position, bool _showEdge)
	{
		Vector3 position = _position;
		Vector3 homePosition;
		// A home number of 0 or an unknown home keeps the given position, with no random offset.
		if (getLocationPosition(homeLocationNo, out homePosition))
		{
			position = homePosition + randomOffset();
		}
		atHome = true;
		// Speed is copied before Create, so the first walk uses this object's MoveSpeed.
		chara.MoveSpeedValue = moveSpeed;
		chara.Create(_fileName, position, _showEdge);
	}

	/// <summary>
	/// 拠点の位置(キャラと同じ親からの位置).
	/// </summary>
	private bool getLocationPosition(int _locationNo, out Vector3 _position)
	{
		_position = Vector3.zero;
		if (_locationNo <= 0 || SingletonBehaviour<LocationAgent>.Instance == null)
		{
			return false;
		}
		Location location = SingletonBehaviour<LocationAgent>.Instance.Get(_locationNo);
		if (location == null || location.RootObject == null)
		{
			return false;
		}
		_position = location.RootObject.transform.localPosition;
		return true;
	}

	private Vector3 randomOffset()
	{
		// The offset is applied only on x and z, each in -80..80; y stays that of the location.
		return new Vector3(Random.Range(-WanderRange, WanderRange), 0f, Random.Range(-WanderRange, WanderRange));
	}

	/// <summary>
	/// 次の目的地へ歩き出す. サブ拠点があれば拠点と交互に、なければ拠点の周りを歩く.
	/// </summary>
	protected void moveRequest()
	{
		if (rootObject == null)
		{
			return;
		}

		int targetLocationNo = homeLocationNo;
		// From home with a sub location the target is the sub location; from the sub side, or with
		// no sub location, it is home.
		if (atHome && subLocationNo > 0)
		{
			targetLocationNo = subLocationNo;
		}

		Vector3 target;
		// An unknown target falls back to home, then to the current position, so a walk is still
		// queued around where the character stands.
		if (!getLocationPosition(targetLocationNo, out target))
		{
			targetLocationNo = homeLocationNo;
			if (!getLocationPosition(targetLocationNo, out target))
			{
				target = rootObject.transform.localPosition;
			}
		}
		// Recorded now, so the next call alternates even if this walk is interrupted.
		atHome = (targetLocationNo == homeLocationNo);

		chara.MoveSpeedValue = moveSpeed;
		// The request is not IsNow and has no callback, so arrival shows only through IsMoving.
		chara.MoveRequest(targetLocationNo, target + randomOffset(), false, null, null);
	}

	/// <summary>
	/// 歩き出してよいか.
	/// </summary>
	protected bool CanMove()
	{
		if (isStop || isDelete || rootObject == null)
		{
			return false;
		}
		return !chara.IsScaling();
	}

	/// <summary>
	/// タッチで止めた移動を再開する.
	/// </summary>
	protected void MoveContinue()
	{
		isStop = false;
		// Unpausing resumes the same request from where it stopped; clearing isStop alone would
		// leave the character paused.
		chara.MovePause = false;
	}

	public bool IsMoving()
	{
		return chara.IsMoving();
	}

	public bool IsScaling()
	{
		return chara.IsScaling();
	}

	/// <summary>
	/// 拡大縮小リクエスト(FieldMapCharaBase.ScaleRequest).
	/// </summary>
	public void ScaleRequest(bool isAppearance, float timeScale, GameObject Parent, Vector3? appleyPosition)
	{
		chara.ScaleRequest(isAppearance, timeScale, Parent, appleyPosition);
	}

	/// <summary>
	/// タッチされた時. 歩くのを止めて MeetEvent を呼ぶ.
	/// </summary>
	public override void TouchEvent(TouchInfo _info)
	{
		if (!touchEnable || isDelete || rootObject == null)
		{
			return;
		}
		// The walk stops before MeetEvent runs, so an override that calls MoveContinue right away
		// leaves the character walking.
		isStop = true;
		chara.MovePause = true;
		MeetEvent(_info);
	}

	/// <summary>
	/// 出会った時の処理.
	/// </summary>
	protected virtual void MeetEvent(TouchInfo _info)
	{
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
		base.Update(_camera, _uiCamera, _deltaTime);
		chara.Update(_camera, _uiCamera, _deltaTime);
	}

	/// <summary>
	/// 更新後.
	/// </summary>
	public override void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
		base.LateUpdate(_camera, _uiCamera, _deltaTime);
		chara.LateUpdate(_camera, _uiCamera, _deltaTime);
	}
}
