/*
 * Drives the player character on the field map: each move request sets the walk speed from the
 * queued path length, and a pooled name-plate text is requested on Create, attached under the
 * canvas when loaded, placed above the character in LateUpdate and returned in Final. The scroller
 * gets an offset from targetAt on immediate moves and every frame while walking left or right.
 * When a non-immediate move ends, a location sound effect from master data plays until the next
 * move request or Final stops it.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/**
 * プレイヤー.
 */
public class Player : FieldMapCharaBase
{
    /// <summary>
    /// Scroll requests pass targetAt minus the character position, so a character standing on
    /// targetAt requests a zero offset.
    /// </summary>
    private Vector3 targetAt = Vector3.zero;				// 画面のスクロール判定の基準点
    protected FieldMapScroller scroller = null;				// スクローラ
    protected float defaultMoveSpeed;						// 歩くスピード

	public Vector3 TargetAt		{ get{ return targetAt;	} set{ targetAt = value;	} }
	public float DefaultMoveSpeed	{ get{ return defaultMoveSpeed;	} set{ defaultMoveSpeed = value;	} }
	public FieldMapScroller Scroller	{ get{ return scroller;	} set{ scroller = value;	} }

    /// <summary>
    /// Handle from SoundManager.Play; 0 or less means no sound effect is held, which lets updateSE
    /// start one.
    /// </summary>
    private int seHandle = 0;

    public override void Final()
    {
        // The plate exists only after loadEndDelegate has run, and the creator singleton is
        // checked because it may be null here.
        if ( namePlate != null && FieldMapObjectCreator.Instance != null )
        {
            FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.PlayerText, namePlate.GetInstanceID() ) ;
        }

        base.Final();

        SoundManager.Stop( seHandle, -1 ) ;
    }

    /// <summary>
    /// 移動スピードを変更。
    /// </summary>
    private void setMoveSpeed( System.Collections.Queue _moveRequests )
    {
        if( _moveRequests.Count <= 0 )
        {
            return ;
        }

		// Sums the segment lengths between consecutive queued positions; a single request gives
		// distance 0.
		bool first = true ;
		float distance = 0 ;
		Vector3 prev = Vector3.zero ;
		foreach( Request req in _moveRequests )
		{
			if( first )
			{
				prev = req.Position ;
				first = false ;
			}
			else
			{
				distance += ( req.Position-prev).magnitude ;
				prev = req.Position ;
			}
		}
		float distancePerSec = 1.5f ;
		float speed = distance/distancePerSec ;
		// Clamps to defaultMoveSpeed..3×defaultMoveSpeed; e.g. segments of 5 and 6 give 11/1.5 ≈
		// 7.33, capped to 6 when defaultMoveSpeed is 2, while distance 0 is raised to 2.
		if( speed > defaultMoveSpeed*3 )
		{
			speed = defaultMoveSpeed*3 ;
		}
		else if( speed < defaultMoveSpeed )
		{
			speed = defaultMoveSpeed ;
		}
		moveSpeed = speed ;
    }

    /// <summary>
    /// 移動リクエスト.
    /// </summary>
    public override void MoveRequest( int _nowLocationNo, Vector3 _targetPosition, bool _isNow, MoveEndDelegate _func, object _data = null )
    {
        base.MoveRequest( _nowLocationNo, _targetPosition, _isNow, _func, _data ) ;
        // Immediate moves send the offset to the new target with argument 1.0, against 0.2 for the
        // per-frame follow in Update.
        if( _isNow && scroller != null )
        {
            scroller.Request( targetAt - _targetPosition, 1.0f ) ;
        }

        // 移動スピード調整.
        setMoveSpeed( requestQueue ) ;

        // Stops the sound from the previous arrival and clears the handle below, so updateSE can
        // play a new one when this move ends.
        if( seHandle > 0 )
        {
            SoundManager.Stop( seHandle, 1000 ) ;
        }
        // Only walked moves arm the arrival sound; an immediate move leaves movedFlg as it was.
        if( ! _isNow )
        {
            movedFlg = true ;
        }
        seHandle = 0 ;
    }
    private bool movedFlg = false ;

    private string playerText = string.Empty;
    private GameObject namePlate = null;

    /// <summary>
    /// 生成.
    /// </summary>
    /// <param name="_fileName">ファイル名.</param>
    /// <param name="_position">表示座標.</param>
    /// <param name="_showEdge">エッジを表示するか.</param>
    public override void Create(string _fileName, Vector3 _position, bool _showEdge)
    {
        // Reset so a recreated player plays no arrival sound until it has walked.
        movedFlg = false ;
        base.Create(_fileName, _position, _showEdge);
        ScaleRequest(true, 1.0f, null, null);

        List<FieldMapObjectType> requestObjectList = new List<FieldMapObjectType>();
        requestObjectList.Add(FieldMapObjectType.PlayerText);
        FieldMapObjectCreator.Instance.Request(requestObjectList, true, loadEndDelegate, null);
    }

    private void loadEndDelegate(FieldMapCreateRequest _request)
    {
        if (_request.IsFailed)
        {
            return;
        }

        if (FieldMapObjectCreator.Instance == null)
        {
            return;
        }

        // If Final already ran, the plate is not taken, since Final returns only a plate it
        // already holds.
        if (isFinal)
        {
            return;
        }

        // Uses the first result object and parents it under the canvas, keeping its world
        // position.
        namePlate = FieldMapObjectCreator.Instance.UseObject(FieldMapObjectType.PlayerText, _request.ResultObjects[0]);
        namePlate.name = namePlate.transform.name = FieldMapObjectCreator.Instance.GetResourceName(FieldMapObjectType.PlayerText);
        namePlate.transform.SetParent(canvasRoot.transform, true);

        var text = namePlate.GetComponent<UnityEngine.UI.Text>();
        if (text != null)
        {
            playerText = PlayerParameterCache.GetPlayerName();
            text.text = playerText;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = new Color(1, 0.94f, 0f);
            namePlate.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            namePlate.SetActive(true);
        }
    }

	/// <summary>
	/// Projects the root position through the field camera to the screen and back through the UI
	/// camera, with z zeroed.
	/// </summary>
	protected Vector3 calc2Dposition( Camera _camera, Camera _uiCamera )
	{
		Vector3 ret = Vector3.zero ;
		Vector3 position = rootObject.transform.position ;
		Vector3 screenPoint = _camera.WorldToScreenPoint( position ) ;
		ret = _uiCamera.ScreenToWorldPoint( screenPoint ) ;
		ret.z = 0 ;
		return ret ;
	}

    /// <summary>
    /// 更新.
    /// </summary>
    private void updateNamePlate( Vector3 _screenPosition, float _deltaTime )
    {
        if( namePlate == null )
        {
            return;
        }

        // Keeps the plate 130 units above the projected character position.
        namePlate.transform.position = _screenPosition + new Vector3( 0, 130, 0 ) ;
    }

    private void updateNameText(float _deltaTime)
    {
        if (namePlate == null)
        {
            return;
        }

        var text = namePlate.GetComponent<UnityEngine.UI.Text>();
        if (text != null)
        {
            string nameStr = PlayerParameterCache.GetPlayerName();
            // The Text is rewritten only when the cached player name has changed.
            if (nameStr != playerText)
            {
                playerText = nameStr;
                text.text = playerText;
            }
        }
    }

    private void updateSE(float _deltaTime)
    {
        if (prevRequest == null)
        {
            return;
        }

        bool isMoving = IsMoving();
		// Plays once the character stops after a walked move; the positive handle then blocks
		// repeats until MoveRequest resets it.
		if (isMoving == false && movedFlg && seHandle <= 0 )
		{
            string seName = string.Empty;
            LocationEntity locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
            // An unknown location leaves seName empty, so nothing plays.
            LocationDetail locationDetail = locationEntity.Find(prevRequest.NowLocationNo);
            if ( locationDetail != null )
            {
                seName = locationDetail.SeName ;
            }
            if(seName.Length > 0)
            {
                seHandle = SoundManager.Play(seName, -1, 100, false, false);
            }
		}
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public override void Update( Camera _camera, Camera _uiCamera, float _deltaTime )
    {
		base.Update( _camera, _uiCamera, _deltaTime ) ;
        updateNameText(_deltaTime);
        updateSE(_deltaTime);
        if( scroller == null )
        {
            return ;
        }

        // While walking left or right, the scroller follows the root's local position each frame.
        if( currentAnimeType == CharaAnimationType.Left || currentAnimeType == CharaAnimationType.Right )
        {
            scroller.Request( targetAt - rootObject.transform.localPosition, 0.2f ) ;
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public override void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
    {
        base.LateUpdate(_camera, _uiCamera, _deltaTime);
        Vector3 screenPosition = calc2Dposition(_camera, _uiCamera);
        updateNamePlate( screenPosition, _deltaTime ) ;
    }
}
