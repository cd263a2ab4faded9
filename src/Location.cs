using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップの陣地用クラス.
/// </summary>
public class Location : FieldMapObjectBase
{
	/// <summary>
	/// ロケーション番号(待機陣地は0).
	/// </summary>
	int locationNo;
	/// <summary>
	/// ロケーションタイプ.
	/// </summary>
	int locationType;

	/// <summary>
	/// 3D カメラ.
	/// </summary>
	Camera camera3D;
	/// <summary>
	/// UI カメラ.
	/// </summary>
	Camera uiCamera;

	LocationUnlockState unlockState;

	/// <summary>
	/// SPクエストで使用するSP番号.
	/// </summary>
	int specialNo;

	/// <summary>
	/// プレイヤーの到着終了後に処理する.
	/// </summary>
	/// <param name="_charaBase">Chara base.</param>
	/// <param name="_request">Request.</param>
	void playerArriveLocation( FieldMapCharaBase  _charaBase, FieldMapCharaBase.Request _request )
	{
		// Movement can end after the touch agent is destroyed; in that case nothing is saved and
		// touch is not reopened.
		if( SingletonBehaviour< MapTouchAgent >.Instance == null ){ return; }

		//場所の情報をローカルキャッシュに保存
		if ( locationNo > 0 )
		{
			SingletonBehaviour< LocalCache >.Instance.Add(FieldMap.SaveChacheKey, locationNo);
		}
		SingletonBehaviour< MapTouchAgent >.Instance.Valid("Location");

		SingletonBehaviour< PFSceneManager >.Instance.LoadSceneAdditive( "EpisodeList" );
		// The location's screen point is turned into a UI camera world point, so the episode list
		// opens from the tapped location. Both cameras must be set beforehand.
		Vector3 pos = camera3D.WorldToScreenPoint(rootObject.transform.position);
		pos = uiCamera.ScreenToWorldPoint(pos);
		EpisodeList.SetFirstPos(pos);

		EpisodeList.SetLocationNo(locationNo);
	}
	/// <summary>
	/// 次のロケーションへの到着終了後に処理する.
	/// </summary>
	/// <param name="_charaBase">Chara base.</param>
	/// <param name="_request">Request.</param>
	void playerArriveMiddle( FieldMapCharaBase  _charaBase, FieldMapCharaBase.Request _request )
	{
		if( SingletonBehaviour< MapTouchAgent >.Instance == null ){ return; }

		//場所の情報をローカルキャッシュに保存
		if ( locationNo > 0 ) { SingletonBehaviour< LocalCache >.Instance.Add(FieldMap.SaveChacheKey, locationNo); }
		SingletonBehaviour< MapTouchAgent >.Instance.Valid("Location");
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="_rootName">Root name.</param>
	/// <param name="_parent">Parent.</param>
	public override void Init(string _rootName, GameObject _parent)
	{
		base.Init(_rootName, _parent);

	}
	
	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Final()
	{
		base.Final();
	}

	/// <summary>
	/// 作成処理.
	/// </summary>
	/// <param name="_detail">Detail.</param>
	/// <param name="_position">Position.</param>
	public void Create(LocationDetail _detail, Vector3 _position)
	{
		locationNo = _detail.LocationNo;
		locationType = _detail.LocationType;
		rootObject.transform.position = _position;
	}

	/// <summary>
	/// タッチされた時.
	/// </summary>
	public void TouchEvent(TouchInfo _info)
	{
		if (SingletonBehaviour<FieldMapPlayerAgent>.Instance == null)
		{
			return;
		}

		if (SingletonBehaviour<FieldMapRouteManager>.Instance == null)
		{
			return;
		}

		Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
		if( player != null)
		{
			int playerLocationNo = player.GetLastLocationNo();
			FieldMapCharaBase.MoveEndDelegate onEndDelegate = null;
			// Type 1 opens the episode list only when unlocked; type 2 never opens it. For any
			// other type the callback stays null and no arrival logic runs.
			if( locationType == 1 )
			{
				if ( unlockState.Equals(LocationUnlockState.Lock) )
				{
					onEndDelegate = playerArriveMiddle;
				}
				else
				{
					onEndDelegate = playerArriveLocation;
				}
			}
			else if( locationType == 2 )
			{
				onEndDelegate = playerArriveMiddle;
			}

			// When the player already stands here, the arrival logic runs at once with no
			// movement.
			if (playerLocationNo == locationNo)
			{
				if (onEndDelegate != null)
				{
					onEndDelegate(player, null);
				}
				return;
			}

			List<FieldMapRouteManager.LinkInfo> linkList = new List<FieldMapRouteManager.LinkInfo>();
			SingletonBehaviour<FieldMapRouteManager>.Instance.GetRoute( playerLocationNo, locationNo, linkList );
			// An empty route means the location can't be reached, so map touch is left as it is.
			if (linkList.Count <= 0)
			{
				return;
			}

			for( int i = 0; i < linkList.Count; i++ )
			{
				FieldMapRouteManager.LinkInfo  info = linkList[i];
				FieldMapCharaBase.MoveEndDelegate d	= null;
				// Only the last leg gets the arrival callback. For a three-leg route, legs 0 and 1
				// have none and leg 2 calls onEndDelegate.
				if (i >= linkList.Count -1)
				{
					d = onEndDelegate;
				}
				player.MoveRequest( info.LocationNo, info.position, false, d );
			}
			// Touch stays off until the arrival callback turns it on again.
			if (onEndDelegate != null)
			{
				SingletonBehaviour< MapTouchAgent >.Instance.Invalid("Location");
			}

		}
	}

	/// <summary>
	/// UnlockState プロパティ.
	/// </summary>
	public LocationUnlockState UnlockState
	{
		get{ return this.unlockState; }
		set
		{
			this.unlockState = value;
		}
	}

	/// <summary>
	/// LocationNo プロパティ.
	/// </summary>
	public int LocationNo
	{
		get{ return this.locationNo; }
	}

    /// <summary>
    /// Camera3D プロパティ.
    /// </summary>
    public Camera Camera3D
	{
		get
		{
			return	this.camera3D;
		}
		set
		{
			this.camera3D = value;
		}
	}

	/// <summary>
	/// UiCamera プロパティ.
	/// </summary>
	public Camera UiCamera
	{
		get
		{
			return this.uiCamera;
		}
		set
		{
			this.uiCamera = value;
		}
	}

	/// <summary>
	/// SpecialNo プロパティ.
	/// </summary>
	public int SpecialNo
	{
		get { return specialNo; }
		set { specialNo = value; }
	}
}
