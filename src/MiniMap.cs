/*
 * Mirrors world objects onto a UI minimap and moves a frame that marks the camera's view.
 * AddObject only queues a request. The next Update sends it to FieldMapObjectCreator, whose
 * callback takes a pooled marker, colors and parents it by type, and registers it with its target.
 * Each Update then drops markers whose target was destroyed, repositions non-enemy markers, sends
 * queued requests, and resizes and moves the camera frame. Positions are taken relative to
 * MapObject and scaled by the ratio of minimap extent to map extent, both set through the Min/Max
 * properties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameObjectExtensions;

/*
 * MiniMap
 */
public class MiniMap : SingletonBehaviour<MiniMap> {

	// プロパティ
	public GameObject MapObject {
		get { return this.mapObect; }
		set { this.mapObect = value; }
	}
    /// <summary>
    /// Each bound setter recomputes the matching extent from both current bounds, so once both Min
    /// and Max are set the width or height is correct whatever the order.
    /// </summary>
    public float MiniXMax {
        get { return( miniXMax ); }
        set { miniXMax = value; miniMapWidth = miniXMax - miniXMin; }
    }
    public float MiniXMin {
        get { return( miniXMin ); }
        set { miniXMin = value; miniMapWidth = miniXMax - miniXMin; }
    }
    public float MiniYMax {
        get { return( miniYMax ); }
        set { miniYMax = value; miniMapHeight = miniYMax - miniYMin; }
    }
    public float MiniYMin {
        get { return( miniYMin ); }
        set { miniYMin = value; miniMapHeight = miniYMax - miniYMin; }
    }
    /// <summary>
    /// World-space map bounds; world X maps to minimap x and world Z maps to minimap y.
    /// </summary>
    public float XMax {
        get { return( xMax ); }
        set { xMax = value; mapWidth = xMax - xMin; }
    }
    public float XMin {
        get { return( xMin ); }
        set { xMin = value; mapWidth = xMax - xMin; }
    }
    public float ZMax {
        get { return( zMax ); }
        set { zMax = value; mapHeight = zMax - zMin; }
    }
    public float ZMin {
        get { return( zMin ); }
        set { zMin = value; mapHeight = zMax - zMin; }
    }
	/// <summary>
	/// World size of the camera view, scaled into minimap units to size the frame.
	/// </summary>
	public float CameraWidth {
		get { return( cameraWidth ); }
		set { cameraWidth = value; }
	}
	public float CameraHeight {
		get { return( cameraHeight ); }
		set { cameraHeight = value; }
	}
	/// <summary>
	/// World point that the camera frame is centred on.
	/// </summary>
	public Vector3 TargetAt {
		get { return( targetAt ); }
		set { targetAt = value; }
	}

	// メンバー変数
	private float						miniXMax;
	private float						miniXMin;
	private float						miniYMax;
	private float						miniYMin;
    private float						miniMapWidth;           	// ミニマップの横幅
    private float						miniMapHeight;          	// ミニマップの縦高さ
    private float						xMax;                   	// マップの最大X値
    private float						xMin;                   	// マップの最小X値
    private float						zMax;                   	// マップの最大Z値
    private float						zMin;                   	// マップの最小Z値
    private float						mapWidth;               	// マップの横幅
    private float						mapHeight;              	// マップの高さ
	private float						cameraWidth;
	private float 						cameraHeight;
	private GameObject					mapObect;
	private GameObject					cameraObject;
	private GameObject					miniMapObjectRoot;			// ミニマップ内に置かれるオブジェクトの親
	private GameObject					miniMapObjectCharaRoot;		// ミニマップ内に置かれるキャラオブジェクトの親
	private GameObject					miniMapObjectPlayerRoot;	// ミニマップ内に置かれる主人公オブジェクトの親
	private Queue<Request>				request;					// ミニマップオブジェクトの追加
	private List<MapObjectInfo>			objectList;					// 追加されているミニマップオブジェクトリスト
	private Vector3						targetAt = Vector3.zero;	// 視線の中心

	/*
	 *  表示するオブジェクトのリクエスト定義
	 */
	private class Request {
		public MiniMapObjectType		type;				// オブジェクトのタイプ
		public GameObject				targetObj;			// ミニマップ上に表示したい対象のオブジェクト
		public Color					color = Color.white;// ミニマップ上のオブジエクト色
	}

	/*
	 * ミニマップ上に表示中のオブジェクト情報
	 */
	private class MapObjectInfo {
		public MiniMapObjectType		type;				// オブジェクトのタイプ
		public GameObject				targetObj;			// ミニマップ上に表示したい対象のオブジェクト
		public GameObject				displayObj;			// ミニマップ上に表示されているオブジェクト
	}

	/*
	 * 初期化
	 */
	protected override void initialize() {
		base.initialize();

		// ミニマップへの追加情報リスト作成
		this.request = new Queue<Request>();
		// ミニマップ追加済みオブジェクト情報リスト生成
		this.objectList = new List<MapObjectInfo>();

		// ミニマップオブジェクトの親の確保
		this.miniMapObjectRoot = gameObject.FindChildRecursively( "ObjectRoot" );
		this.miniMapObjectCharaRoot = gameObject.FindChildRecursively( "ObjectCharaRoot" );
		this.miniMapObjectPlayerRoot = gameObject.FindChildRecursively( "ObjectPlayerRoot" );

		// カメラオブジェクトの確保
		this.cameraObject = gameObject.FindChildRecursively( "MiniMapCamera" );
	}

	/*
	 * 削除直前処理
	 */
	protected override void OnDestroy() {

		// Returns every marker to the creator pool before teardown; the release is skipped if the
		// creator is already gone.
		for( int i = this.objectList.Count - 1; i >= 0; i-- ) {
			MapObjectInfo obj = this.objectList[i];
			if( null != obj.displayObj && null != FieldMapObjectCreator.Instance ) {
				FieldMapObjectType type = this.miniMapObjectType2FieldMapObjectType( obj.type );
				FieldMapObjectCreator.Instance.UnUseObject( type, obj.displayObj.GetInstanceID() );
			}
			this.objectList.RemoveAt( i );
		}
		this.objectList.Clear();

		base.OnDestroy();
	}

	/*
	 * オブジェクトを追加する
	 */
	public void AddObject( GameObject _targetObj, MiniMapObjectType _type, Color _color ) {
		// A null queue means initialize has not run. The marker appears only after the next Update
		// sends the request and the creator's callback completes.
		if( null == this.request ) {
			return;
		}
		Request add = new Request();
		add.targetObj = _targetObj;
		add.type = _type;
		add.color = _color;
		this.request.Enqueue( add );
	}

	/*
	 * オブジェクト削除
	 */
	public void RemoveObject( GameObject _targetObj ) {
		if( null == this.objectList ) {
			return;
		}
		for( int i = this.objectList.Count - 1; i >= 0; i-- ) {
			MapObjectInfo obj = this.objectList[i];
			// Matches by target instance ID, releases that marker to the pool and removes only the
			// first match.
			if( obj.targetObj.GetInstanceID() != _targetObj.GetInstanceID() ) {
				continue;
			}
			if( null != obj.displayObj && null != FieldMapObjectCreator.Instance ) {
				FieldMapObjectType type = this.miniMapObjectType2FieldMapObjectType( obj.type );
				FieldMapObjectCreator.Instance.UnUseObject( type, obj.displayObj.GetInstanceID() );
			}
			this.objectList.RemoveAt( i );
			break;
		}
	}

	/*
	 * ミニマップオブジェクトのタイプからフィールドマップオブジェクトのタイプへ変換
	 */
	private FieldMapObjectType miniMapObjectType2FieldMapObjectType( MiniMapObjectType _type ) {
		// Chara and Player share MiniMapCharacter, and every other type, Enemy included, uses
		// MiniMapLocation. The release calls use the same mapping, so a marker goes back to the
		// pool type it came from.
		FieldMapObjectType obj = FieldMapObjectType.MiniMapLocation;
		if( MiniMapObjectType.Chara == _type ) {				// キャラ
			obj = FieldMapObjectType.MiniMapCharacter;
		} else if( MiniMapObjectType.Player == _type ) {		// プレイヤー
			obj = FieldMapObjectType.MiniMapCharacter;
		}
		return( obj );
	}

	/*
	 * 追加リクエストの更新
	 */
	private void updateRequest() {
		if( null == this.request ) {
			return;
		}
		// Each request becomes a one-item creator request that carries the Request as its data.
		// The queue is cleared afterwards, so each request is sent only once.
		foreach( Request req in this.request ) {
			if( null == req ) {
				continue;
			}
			// リクエスト作成
			List<FieldMapObjectType> list = new List<FieldMapObjectType>();
			FieldMapObjectType type = this.miniMapObjectType2FieldMapObjectType( req.type );
			list.Add( type );
			FieldMapObjectCreator.Instance.Request( list, true, new FieldMapCreateEndDelegate( this.loadEndDelegate ), req );
		}
		this.request.Clear();
	}

	/*
	 * オブジェクト読み込み終了コールバック
	 */
	private void loadEndDelegate( FieldMapCreateRequest _request ) {
		// A failed load, or a missing creator or root, drops the request silently, and nothing is
		// added to objectList.
		if( true == _request.IsFailed ) {
			return;
		}
		if( null == this.miniMapObjectRoot ) {
			return;
		}
		if( null == FieldMapObjectCreator.Instance ) {
			return;
		}

		Request req = _request.Data as Request;
		FieldMapObjectType type = this.miniMapObjectType2FieldMapObjectType( req.type );
		// ResultObjects[0] is the single object requested in updateRequest.
		GameObject obj = FieldMapObjectCreator.Instance.UseObject( type, _request.ResultObjects[0] );
		string name = FieldMapObjectCreator.Instance.GetResourceName( type );
		obj.transform.name = name;
		obj.name = name;
		// 画像コンポーネントの取得
		Image image = obj.GetComponent<Image> ();
		// 色を変更する
		image.color = req.color;
		// 親を変更
		GameObject parent = this.miniMapObjectRoot;
		// Chara and Player markers go under their own roots and all others under ObjectRoot;
		// Player markers are drawn at 1.5 scale.
		if( MiniMapObjectType.Chara == req.type ) {
			parent = this.miniMapObjectCharaRoot;
		} else if( MiniMapObjectType.Player == req.type ) {
			parent = this.miniMapObjectPlayerRoot;
		}
		obj.transform.SetParent( parent.transform, false );
		if( MiniMapObjectType.Player == req.type ) {
			obj.transform.localScale = ( 1.5f ) * Vector3.one;
		}else{
			obj.transform.localScale = Vector3.one;
		}
		obj.SetActive(true);
		
		// 追加リストにポインタ情報を登録
		MapObjectInfo info = new MapObjectInfo ();
		info.type = req.type;
		info.targetObj = req.targetObj;
		info.displayObj = obj;
		this.objectList.Add( info );
		// Positioned right away. This is the only placement Enemy markers receive, since
		// updateCharaPosition skips them.
		this.updateObjectposition( info );
		_request.Data = null;
		req = null;
	}

	/*
	 * ワールド座標でのマップ位置を返す
	 */
	private Vector3 worldToMapPosition( Vector3 _position ) {
		Vector3 mapPosition = _position;
		if( null == this.mapObect ) {
			return( mapPosition );
		}
		// Without a MapObject, the world position is used unchanged.
		mapPosition = _position - this.mapObect.transform.position;
		return( mapPosition );
	}

	/*
	 * 対象オブジェクトが削除されていたら、配列から削除
	 */
	private void updateIrregularRemove( float _deltaTime ) {
		// Walks backwards so removal is safe; a destroyed target has its marker released to the
		// pool before the entry is removed.
		for( int i = this.objectList.Count - 1; i >= 0; i-- ) {
			MapObjectInfo obj = this.objectList[i];
			if( null != obj.targetObj )
				continue;

			if( null != obj.displayObj && null != FieldMapObjectCreator.Instance ) {
				FieldMapObjectType type = this.miniMapObjectType2FieldMapObjectType( obj.type );
				FieldMapObjectCreator.Instance.UnUseObject( type, obj.displayObj.GetInstanceID() );
			}
			this.objectList.Remove( obj );
		}
	}
	
	/*
	 * 対象オブジェクトの位置を更新
	 */
	private void updateObjectposition( MapObjectInfo _info ) {
		if( null == _info.targetObj ) {
			return;
		}
		if( null == _info.displayObj ) {
			return;
		}

		Vector3 point = this.worldToMapPosition( _info.targetObj.transform.position );
		// The map-relative position is scaled into minimap units and offset so that the MapObject
		// position lands at the minimap centre. Example: minimap x from -100 to 100 (width 200),
		// map width 1000 and point.x 250 give 0.2*250 + -100 + 100 = 50.
		float disp_x = ( this.miniMapWidth / this.mapWidth * ( point.x ) ) + this.miniXMin + ( 0.5f * this.miniMapWidth );
		float disp_y = ( this.miniMapHeight / this.mapHeight * ( point.z ) ) + this.miniYMin + ( 0.5f * this.miniMapHeight );
		_info.displayObj.transform.localPosition = new Vector3( disp_x, disp_y, 0 );
	}

	/*
	 * 追加されているオブジェクトの座標更新
	 */
	private void updateCharaPosition( float _deltaTime ) {
		// 描画中のミニマップオブジェクトの位置を更新
		foreach( MapObjectInfo info in this.objectList ) {
			if( MiniMapObjectType.Enemy == info.type ) {	// 敵は処理を抜ける
				continue;
			}
			this.updateObjectposition( info );
		}
	}

	/*
	 *  視線位置を更新
	 */
	private void updateCameraPosition( float _deltaTime ) {
		if( null == this.cameraObject ) {
			return;
		}
		
		// マップ位置の取得
		Vector3 cameraPosition = this.worldToMapPosition( targetAt );
		// The frame parent's local position is subtracted from the mapped point, which otherwise
		// uses the same scale and centring as the markers.
		float centerDefaultX = this.cameraObject.transform.parent.transform.localPosition.x;
		float centerDefaultY = this.cameraObject.transform.parent.transform.localPosition.y;
		
		// ミニマップ視線マーク座標計算
		float disp_player_sight_x = ( this.miniMapWidth / this.mapWidth * ( cameraPosition.x ) );
		float disp_player_sight_y = ( this.miniMapHeight / this.mapHeight * ( cameraPosition.z ) );

		// 視線空間幅、高さ計算
		float width = ( ( this.miniMapWidth / this.mapWidth ) * ( this.cameraWidth ) );
		float height = ( ( this.miniMapHeight / this.mapHeight ) * ( this.cameraHeight ) );
		if( width > this.miniMapWidth ) {
			width = this.miniMapWidth;
		}
		if( height > this.miniMapHeight ) {
			height = this.miniMapHeight;
		}
		
		// 表示範囲の大きさ設定
		RectTransform rect = this.cameraObject.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2( width, height );
		// 表示範囲の位置設定
		this.cameraObject.transform.localPosition = new Vector3(
			disp_player_sight_x - centerDefaultX + ( this.miniXMin + ( 0.5f * this.miniMapWidth ) ),
			disp_player_sight_y - centerDefaultY + ( this.miniYMin + ( 0.5f * this.miniMapHeight ) ),
			0
		);
	}

	/*
	 * フレーム更新
	 */
	private void Update() {
		// Dead targets are pruned before repositioning. Queued requests are sent afterwards, so
		// new markers are placed by their load callback.
		float deltaTime = Time.deltaTime;

		// 存在しないキャラを配列から削除する
		this.updateIrregularRemove( deltaTime );
		// 描画中キャラの座標更新
		this.updateCharaPosition( deltaTime );
		// 新規追加の確認
		this.updateRequest();
		// 視点の位置を更新
		this.updateCameraPosition( deltaTime );
	}
}
