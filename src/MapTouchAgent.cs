/*
 * Turns single-finger input on the field map into map scrolling and touch-object events, gated by
 * a stop list and a short enable window. Touch objects register through AddTouchObject. Each
 * Update drops objects whose root was destroyed, marks which ones lie inside the DisplayItemArea
 * rectangle, invokes the scroll callback and fires external touches. Only while touchEnable is set
 * does it also scroll the scroller, tap the nearest object and track a touch from Began to Ended.
 * OnTouch reopens that window for TouchEnableTime seconds, and any name held in the stop list
 * closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PRIROVEL.Engine;
using GameObjectExtensions;

/*
 * フィールドマップでのタッチイベントの管理クラス
 */
public class MapTouchAgent : SingletonBehaviour<MapTouchAgent> {

	// 定数
	// スクロール時の慣性効果の遅さ
	private const float ScrollRate = 0.2f;
	// スクロールの滑らかさを調整する値
	private const float SmoothingRate = 50f;
	// タッチイベント有効までの時間
	private const float TouchEnableTime = 0.35f;

	// プロパティ
	public Camera TargetCamera {			// カメラの設定
		get { return( targetCamera ); }
		set { targetCamera = value; }
	}
	public Camera UiCamera {				// UIカメラの設定
		get { return( uiCamera ); }
		set { uiCamera = value; }
	}
	public Vector3 EarthPosition {			// 地面の位置
		get { return earthPosition; }
		set { earthPosition = value; }
	}
	public FieldMapScroller Scroller {		// スクローラ
		get { return scroller; }
		set { scroller = value; }
	}
	public ScrollUpdateFunction ScrollUpdateFunction {
		get { return scrollUpdateFunction; }
		set { scrollUpdateFunction = value; }
	}

	// メンバー変数
	private Camera						targetCamera;				// カメラ
	private Camera						uiCamera;					// UIカメラ
	private FieldMapScroller			scroller;					// スクローラクラス
	private List<FieldMapTouchObject>	touchObjectList;			// タッチオブジェクトリスト
	/// <summary>
	/// Instance ID of the root of the object picked on Began. A value of 0 means no touch is
	/// pending, and any Moved frame resets it so a drag never fires a touch event.
	/// </summary>
	private int							touchObjectNo;				// 検索で見つかったNo
	private Vector3						earthPosition = Vector3.zero;	// 地球の位置
	/// <summary>
	/// Holds requester names. While any name is present, touch handling and external touches are
	/// suspended. Invalid stores each name only once.
	/// </summary>
	private List<string>				stopList;					// タッチイベント完全停止ビットリスト
	/// <summary>
	/// These three fields are the drag anchors: the scroller position and the ground point at drag
	/// start, or at the latest limit hit. Each drag frame targets the anchor scroll position plus
	/// the change in ground point.
	/// </summary>
	private Vector3						beforeScrollPostion = Vector3.zero;		// ドラッグ開始時のスクロールの位置
	private Vector3						beforeWorldPostion = Vector3.zero;		// 移動前のワールド位置
	private Vector3						updateWorldPostion = Vector3.zero;		// タッチしているワールド位置
	/// <summary>
	/// Remaining seconds of the enable window, clamped at zero.
	/// </summary>
	private float						touchEnableTime;			// タッチイベント有効となる時間
	private bool						touchEnable = true;			// タッチイベントを処理するか
	private ScrollUpdateFunction		scrollUpdateFunction;		// スクロール更新関数コールバック
	// タッチイベントが発生するオブジェクトの範囲
	GameObject							displayItemArea;
	/// <summary>
	/// Display-area bounds in the local space of the area's parent, computed once in initialize;
	/// updateEnableTouch compares UI-camera positions against them using strict inequalities.
	/// </summary>
	float								displayAreaXMin;
	float								displayAreaXMax;
	float								displayAreaYMin;
	float								displayAreaYMax;

	/*
	 * 初期化
	 */
	protected override void initialize() {
		base.initialize();

		// オブジェクトリスト作成
		this.touchObjectList = new List<FieldMapTouchObject>();
		this.stopList = new List<string>();

		// カメラを初期化
		this.targetCamera = null;
		this.uiCamera = null;
		// スクローラを初期化
		this.scroller = null;
		// オブジェクトNoの初期化
		this.touchObjectNo = 0;
		// スクロールコールバックの初期化
		this.scrollUpdateFunction = null;

		// タッチオブジェクトの配置エリア
		this.displayItemArea = gameObject.FindChildRecursively( "DisplayItemArea" );
		// Requires a child named DisplayItemArea with a RectTransform. The bounds are its local
		// position plus or minus half its sizeDelta, so a width of 200 at x 0 gives -100 to 100.
		RectTransform rectTransform = this.displayItemArea.GetComponent<RectTransform>();
		float xSize = rectTransform.sizeDelta.x;
		float ySize = rectTransform.sizeDelta.y;
		// XY範囲の取得
		this.displayAreaXMin = rectTransform.localPosition.x - xSize * 0.5f;
		this.displayAreaXMax = rectTransform.localPosition.x + xSize * 0.5f;
		this.displayAreaYMin = rectTransform.localPosition.y - ySize * 0.5f;
		this.displayAreaYMax = rectTransform.localPosition.y + ySize * 0.5f;
	}

	/*
	 * 削除直前処理
	 */
	protected override void OnDestroy() {

		// スクローラの関連付けをクリア
		this.scroller = null;
		// 処理停止ビットリスト削除
		this.ClearStopList();
		// タッチオブジェクトの削除
		this.RemoveTouchObject();

		base.OnDestroy();
	}

	/*
	 *  タッチしたか(管理クラスから呼出用)
	 */
	public void OnTouch() {
		// Called for each touch from outside; it re-arms the enable window so Update processes
		// input for the next TouchEnableTime seconds.
		this.touchEnable = true;
		this.touchEnableTime = TouchEnableTime;
	}
	
	/*
	 * 無効(一切のタッチイベント処理を行わない。個別フラグもクリアされる)
	 */
	public void Invalid( string _requesterName ) {
		// A null list means initialize has not run yet. Duplicate names are ignored, so a single
		// Valid call with the same name lifts that requester's stop.
		if( null == this.stopList ) { return; }
		if( true == this.stopList.Contains( _requesterName ) ) { return; }
		this.stopList.Add( _requesterName );
	}

	/*
	 * 有効(stopList内の指定_requesterName文字列だけ削除)
	 */
	public void Valid( string _requesterName ) {
		if( null == this.stopList ) { return; }
		// Removes only the given name, so stopping continues while other requesters remain.
		this.stopList.Remove( _requesterName );
	}

	/*
	 * リクエストリストの削除
	 */
	public void ClearStopList() {
		if( null == this.stopList ) { return; }
		this.stopList.Clear();
	}

	/*
	 * タッチの一切の処理を停止してよいものはtrue
	 */
	public bool IsStop() {
		// True whenever the list holds at least one name, no matter which requester added it.
		bool result = false;

		// 停止ビットが1つでもあれば停止する
		if( 0 < this.stopList.Count ) {
			result = true;
		}
		
		return( result );
	}

	/*
	 * 画面のスクリーン位置から地面の位置(平面と想定)を返す
	 */
	public static Vector3 ConvertEarthPosition( Camera _camera, Vector3 _earthPosition, Vector3 _screenPos ) {
		Vector3 convertPos = Vector3.zero;
		// Casts a ray from the camera through the screen point and intersects it with the
		// horizontal plane y = _earthPosition.y. A screen depth of 10000 gives a far point on the
		// ray, and time is the distance along the unit ray to that plane. Example: a camera at y
		// 10, a plane at y 0 and a ray.y of -0.5 give a time of 20, so the result is cameraPos +
		// 20 * ray.
		_screenPos.z = 10000f;
		Vector3 farPos = _camera.ScreenToWorldPoint( _screenPos );
		Vector3 cameraPos = _camera.gameObject.transform.position;
		Vector3 ray = ( farPos - cameraPos ).normalized;
		float targetPlane = _earthPosition.y;
		float time = ( targetPlane - cameraPos.y ) / ray.y;
		convertPos = cameraPos + time * ray;
		return( convertPos );
	}
	
	/*
	 * 地形オブジェクトが削除されていたら、配列から削除
	 */
	private void updateIrregularRemove( float _deltaTime ) {
		// Walks backwards so that removing an entry does not skip the next one; an entry whose
		// RootObject compares as null (destroyed) is dropped.
		for( int i = this.touchObjectList.Count - 1; i >= 0; i-- ) {
			FieldMapTouchObject touchObject = this.touchObjectList[i];
			if( null != touchObject.RootObject ) {
				continue;
			}
			this.touchObjectList.Remove( touchObject );
		}
	}

	/*
	 * 地形スクロールの移動
	 */
	private bool updateScroller( float _deltaTime ) {

		bool result = false;		// trueにするとカメラが移動する
		if( null == this.scroller ) {
			return( result );
		}
		// Reads only the first touch. Returns true when a drag frame issued a scroll request;
		// Began and Ended return false.
		int iTouchCount = InputManager.Instance.ValidTouchCount();
		if( 0 >= iTouchCount ) {
			return( result );
		}

		TouchInfo touchInfo = InputManager.Instance.GetTouchInfo(0);

		// タッチ位置を3D世界へ変換
		if( TouchEventType.Began == touchInfo.TouchType ) {
			// Began records the anchors: the current scroller position and the ground point under
			// the finger.
			this.beforeScrollPostion = this.scroller.gameObject.transform.localPosition;
			this.beforeWorldPostion = this.updateWorldPostion = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
		} else if( true == this.scroller.HitLimit ) {
			// While the scroller reports HitLimit, the anchors are re-taken every frame, so the
			// delta is zero and the request holds the current position. Once the limit clears,
			// dragging resumes from here rather than jumping by the distance moved against the
			// limit.
			this.beforeScrollPostion = this.scroller.gameObject.transform.localPosition;
			this.beforeWorldPostion = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
			this.updateWorldPostion = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
			Vector3 moveWorldPos = this.updateWorldPostion - this.beforeWorldPostion;
			this.scroller.Request( this.beforeScrollPostion + moveWorldPos, 1.0f );
			result = true;
		} else if( touchInfo.TouchType == TouchEventType.Moved ) {
			this.updateWorldPostion = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
			// The target is the anchor scroll position plus the ground movement since the anchor;
			// a finger ground point moving from (0,0,0) to (3,0,2) requests anchor + (3,0,2).
			Vector3 moveWorldPos = this.updateWorldPostion - this.beforeWorldPostion;
			this.scroller.Request( this.beforeScrollPostion + moveWorldPos, 1.0f );
			result = true;
		} else if( touchInfo.TouchType == TouchEventType.Ended ) {
			Vector3 endWorldPostion = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
			// On release, the full drag plus SmoothingRate units along the last frame's movement
			// direction is requested at ScrollRate. Example: anchor ground (0,0,0), last (4,0,0)
			// and end (5,0,0) request anchor scroll + (55,0,0). If the finger did not move in the
			// last frame, the normalized zero vector adds nothing.
			Vector3 worldPos = endWorldPostion - this.beforeWorldPostion;
			Vector3 smoothingPos = endWorldPostion - this.updateWorldPostion;
			this.scroller.Request( this.beforeScrollPostion + worldPos + MapTouchAgent.SmoothingRate * smoothingPos.normalized, MapTouchAgent.ScrollRate );
		}
		
		return( result );
	}

	/*
	 * タッチイベントオブジェクトを追加する
	 */
	public void AddTouchObject( FieldMapTouchObject _touchObject ) {
		// Returns silently if initialize has not yet created the list.
		if( null == this.touchObjectList ) {
			return;
		}
		this.touchObjectList.Add( _touchObject );
	}

	/*
	 * タッチオブジェクトをすべて削除する
	 */
	public void RemoveTouchObject() {
		this.touchObjectList.Clear();
	}

	/*
	 * タッチイベントオブジェクトを削除する
	 */
	public void RemoveTouchObject( FieldMapTouchObject _touchObject ) {
		foreach( FieldMapTouchObject touchObject in this.touchObjectList ) {
			// Matches by RootObject instance ID and removes only the first match; the break is
			// required because the list is changed inside the foreach.
			if( touchObject.RootObject.GetInstanceID() == _touchObject.RootObject.GetInstanceID() ) {
				this.touchObjectList.Remove( touchObject );
				break;
			}
		}
	}

	/*
	 * 表示エリア内ならタッチ許可する
	 */
	private void updateEnableTouch( float _deltaTime ) {

		// Does nothing until both cameras are assigned.
		if( null == this.targetCamera ) {
			return;
		}
		if( null == this.uiCamera ) {
			return;
		}
		if( null == this.touchObjectList ) {
			return;
		}

		// Each object's root position goes from world to screen through the map camera, then from
		// screen to world through the UI camera. The object is enabled only if that point lies
		// strictly inside the display-area bounds, so points on an edge count as outside.
		foreach( FieldMapTouchObject touchObject in this.touchObjectList ) {
			// オブジェクトの画面座標
			Vector3 screenPoint = this.targetCamera.WorldToScreenPoint( touchObject.RootObject.transform.position );
			// 画面座標からUIカメラの座標へ変換
            Vector3 uiPosition = this.uiCamera.ScreenToWorldPoint( screenPoint );

			if( this.displayAreaXMin < uiPosition.x && this.displayAreaXMax > uiPosition.x &&
				this.displayAreaYMin < uiPosition.y && this.displayAreaYMax > uiPosition.y ) {
	            touchObject.TouchEnable = true;
	        } else {
	            touchObject.TouchEnable = false;
	        }
		}
	}
	
	/*
	 * タッチされた位置の近くにあるオブジェクトを返す
	 */
	private FieldMapTouchObject getNearTouchObject( Vector3 _touchPos ) {
		// Among the objects whose CheckTouch accepts the ground point, keeps the one with the
		// smallest reported distance. Because the comparison is a strict >, the earliest of equal
		// distances wins, and null is returned when no object accepts.
		FieldMapTouchObject nearObject = null;
		float nearDist = float.MaxValue;
		foreach( FieldMapTouchObject touchObject in this.touchObjectList ) {
			float checkDist = 0f;
			if( false == touchObject.CheckTouch( this.targetCamera, _touchPos, ref checkDist ) ) {
				continue;
			}
			if( nearDist > checkDist ) {
				nearDist = checkDist;
				nearObject = touchObject;
			}
		}
		return(nearObject);
	}
	
	/*
	 * タップされたタッチオブジェクトの確認
	 */
	private void updateTapObject( float _deltaTime ) {
		// Calls Tap on the nearest object on every frame with a non-None touch phase, not only on
		// Began.
		int iTouchCount = InputManager.Instance.ValidTouchCount();
		if( 0 >= iTouchCount ) {
			return;
		}
		TouchInfo touchInfo = InputManager.Instance.GetTouchInfo( 0 );
		if( TouchEventType.None == touchInfo.TouchType ) {
			return;
		}
		var earthTouchPosition = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );
		FieldMapTouchObject nearTouchObject = getNearTouchObject( earthTouchPosition );
		if( null == nearTouchObject ) {
			return;
		}
		nearTouchObject.Tap();
	}
	
	/*
	 * タッチされたタッチオブジェクトの確認
	 */
	private void updateTouchObject( float _deltaTime ) {
		int iTouchCount = InputManager.Instance.ValidTouchCount();
		if( 0 >= iTouchCount ) {
			return;
		}
		TouchInfo touchInfo = InputManager.Instance.GetTouchInfo( 0 );

		// タッチ位置を3D世界へ変換
		var earthTouchPosition = MapTouchAgent.ConvertEarthPosition( targetCamera, this.earthPosition, touchInfo.DevicePos );

		// Began stores the nearest object's root ID, Moved clears it, and Ended delivers
		// TouchEvent only to the object with that ID that is still TouchEnable. A press that
		// drags, or whose object leaves the display area, therefore fires nothing.
		if( touchInfo.TouchType == TouchEventType.Began ) {
			FieldMapTouchObject nearTouchObject = getNearTouchObject( earthTouchPosition );
			// 発見できなかった場合は抜ける
			if( null == nearTouchObject ) {
				return;
			}
			// 発見出来たのでIDを保存
			this.touchObjectNo = nearTouchObject.RootObject.GetInstanceID();
		} else if( touchInfo.TouchType == TouchEventType.Ended ) {
			List<FieldMapTouchObject> hitTouchObject = this.touchObjectList;
			if( 0 >= hitTouchObject.Count ) {
				this.touchObjectNo = 0;
				return;
			}

			foreach( FieldMapTouchObject touchObject in this.touchObjectList ) {
				if( false == touchObject.TouchEnable ) {
					continue;
				}
				if( touchObject.RootObject.GetInstanceID() != this.touchObjectNo ) {
					continue;
				}
				touchObject.TouchEvent( touchInfo );
				break;
			}
			// Cleared after every release, whether or not an event was delivered.
			this.touchObjectNo = 0;
		} else if( touchInfo.TouchType == TouchEventType.Moved ) {
			this.touchObjectNo = 0;
		}
	}

	/*
	 * 別のタッチ処理の起動を許可するか
	 */
	private void updateScrollFunction( float _deltaTime, bool _isScroll ) {
		// Runs every frame regardless of touchEnable and passes that flag as _isScroll. Only
		// callbacks with a non-null Target, meaning instance methods, are invoked.
		if( null != this.scrollUpdateFunction && null != this.scrollUpdateFunction.Target ) {
			TouchInfo touchInfo = InputManager.Instance.GetTouchInfo( 0 );
			this.scrollUpdateFunction( _isScroll, touchInfo );
		}
	}

	/*
	 * スクリプト側からタッチイベントを発生させる
	 * ※機能一時停止の場合は発生させない
	 */
	private void updateExternalTouch( float _deltaTime, bool _isEnable ) {
		// Update gates this on whether stopList is empty, not on touchEnable, so it also runs
		// outside the enable window.
		if( false == _isEnable ) {
			return;
		}
		int iTouchCount = InputManager.Instance.ValidTouchCount();
		if( 0 >= iTouchCount ) {
			return;
		}
		TouchInfo touchInfo = InputManager.Instance.GetTouchInfo( 0 );
		if( TouchEventType.None == touchInfo.TouchType ) {
			return;
		}

		// 外部タッチ可能なタッチオブジェクトを取得する
		List<FieldMapTouchObject> hitTouchObject = new List<FieldMapTouchObject>();
		foreach( FieldMapTouchObject touchObject in this.touchObjectList ) {
			if( true == touchObject.ExternalTouchFlg ) {
				hitTouchObject.Add( touchObject );
			}
		}

		// 外部タッチオブジェクトが存在しない場合は処理を抜ける
		if( hitTouchObject.Count <= 0 ) {
			return;
		}
		// もっとも手前にあるオブジェクトに処理を渡す
		FieldMapTouchObject hitObject = hitTouchObject[0];
		// Forwards the raw touch to the first ExternalTouchFlg object in registration order; the
		// other objects are ignored.
		hitObject.TouchEvent( touchInfo );
	}

	/*
	 * フレーム更新
	 */
	private void Update() {
		// The order below matters. Destroyed objects are pruned before any loop reads
		// RootObject.transform, and the enable flags are refreshed before updateTouchObject checks
		// TouchEnable.
		float deltaTime = Time.deltaTime;

		// 完全停止ならスクロールの移動や、すべり効果もない
		if( 0 < this.stopList.Count ) {
			// A stop entry clears touchEnable. After all entries are removed it stays off until
			// OnTouch re-arms it.
			this.touchEnable = false;
		}

		// 存在しないキャラを配列から削除する
		this.updateIrregularRemove( deltaTime );

		// 表示範囲内にオブジェクトがあるかで、タッチ出来るか判断
		this.updateEnableTouch( deltaTime );

		// スクロール系の更新は、操作できない状態でも行わないといけない
		this.updateScrollFunction( deltaTime, this.touchEnable );

		// 外部からのタッチイベント強制実行
		this.updateExternalTouch( deltaTime, ( 0 >= this.stopList.Count ) );

		// タッチイベント有効時間の減算
		this.touchEnableTime -= deltaTime;
		if( 0f > this.touchEnableTime ) {
			this.touchEnableTime = 0f;
		}

		// 操作可能タッチ状態でなければ、処理を行わない
		if( false == this.touchEnable ) {
			return;
		}

		// タッチイベント有効なら
		this.updateScroller( deltaTime );					// 拡大縮小や、スクロール
		this.updateTapObject( deltaTime );					// タップされたオブジェクトを探す
		this.updateTouchObject( deltaTime );				// タッチされたオブジェクトを探す

		// 何も操作されない場合はタッチイベントエリア無効
		if( this.touchEnableTime <= 0f ) {
			// Closing the window only after processing lets its last frame still handle input.
			this.touchEnable = false;
		}
	}
}
