/*
 * Provides the base behaviour of a touchable field map event object, driven by a swappable
 * per-frame state function that Update calls after the base update. Create starts a scale
 * animation from zero and the appearance state, after which wandering alternates between a timed
 * wait and a move; a delete request scales the object back and marks it deleted. A touch either
 * runs the subclass's AfterDemoFunc at once or plays the demo for DemoNo and runs it when that
 * demo closes. Unless the object is DEMO_ONLY, a pooled pop icon and name plate load
 * asynchronously and LateUpdate places them over the object in UI space.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;
using Demo;
using UnityEngine.UI;

public class EventObject : FieldMapEventObjectBase
{
    /// <summary>
    /// Signature of the handler held in StateFunc; Update calls whichever is current, and handlers
    /// move on by replacing it.
    /// </summary>
    protected delegate void StateFunction(float _deltaTime);
    /// <summary>
    /// Signature of the callback a subclass puts in AfterDemoFunc, run when a touch's demo ends or
    /// at once when there is no demo.
    /// </summary>
    protected delegate void AfterDemoFunction();

    private GameObject namePlate = null;
    private GameObject popIcon = null;

    private string playerText = string.Empty;
    public string PlayerText { get { return playerText; } set { playerText = value; } }

    private Vector3 iconOffset = Vector3.zero;
    public Vector3 IconOffset { get { return iconOffset; } set { iconOffset = value; } }

    private int viewIconNo = 0;
    public int ViewIconNo { get { return viewIconNo; } set { viewIconNo = value; } }

    private int demoNo = 0;
    public int DemoNo { get { return demoNo; } set { demoNo = value; } }

    private StateFunction stateFunc = null;
    protected StateFunction StateFunc { get { return stateFunc; } set { stateFunc = value; } }

    private AfterDemoFunction afterDemoFunc = null;
    protected AfterDemoFunction AfterDemoFunc { get { return afterDemoFunc; } set { afterDemoFunc = value; } }

    private bool deleteRequest = false;         //リクエストにより削除されるイベント

    /// <summary>
    /// Here this only raises a flag: updateWait starts the scale-out on its next call, and
    /// MeetEvent ignores touches from then on.
    /// </summary>
    public virtual void DeleteRequest()
    {
        deleteRequest = true;
    }
    public bool IsDereteRequest()
    {
        return deleteRequest;
    }

    //タッチ表示用
    private CardDetail dispCardDetail = null;
    public CardDetail DispCardDetail {
        get { return dispCardDetail; }
        set { dispCardDetail = value; }
    }

    /// <summary>
    /// Called through the pop icon's PopupDragHandler; the flag lasts until LateUpdate clears it
    /// after placing the icon.
    /// </summary>
    private void popDragDelegate()
    {
        externalTouchFlg = true;
    }

    /// <summary>
    /// Time spent waiting while CanMove is true; reset to zero each time a move starts.
    /// </summary>
    private float nowWaitTime = 0.0f;

    /// <summary>
    /// Hides the pop icon when false even if touch is enabled; Init turns it on.
    /// </summary>
    private bool localIconActive = false;
    protected bool LocalIconActive { get { return localIconActive; } set { localIconActive = value; } }

    //-----------------------------------------------------------------------------

    public override void Init(string _rootName, GameObject _parent)
    {
        base.Init(_rootName, _parent);
        localIconActive = true;
        stateFunc = null;
        afterDemoFunc = null;
    }

    public override void Final()
    {
        // The handler's callback is cleared before the icon goes back to the pool, so a reused
        // icon no longer calls into this object.
        if (popIcon != null && SingletonBehaviour<FieldMapObjectCreator>.Instance != null)
        {
            PopupDragHandler popHandler = popIcon.GetComponent<PopupDragHandler>();
            if (popHandler != null)
            {
                popHandler.popHandler = null;
            }

            SingletonBehaviour<FieldMapObjectCreator>.Instance.UnUseObject(FieldMapObjectType.CharaPopIcon, popIcon.GetInstanceID());
        }

        if (namePlate != null && SingletonBehaviour<FieldMapObjectCreator>.Instance != null)
        {
            SingletonBehaviour<FieldMapObjectCreator>.Instance.UnUseObject(FieldMapObjectType.PlayerText, namePlate.GetInstanceID());
        }

        dispCardDetail = null;

        base.Final();
    }

    public override void Create(string _fileName, Vector3 _position, bool _showEdge)
    {
        base.Create(_fileName, _position, _showEdge);

        // DEMO_ONLY objects never get a pop icon or name plate, so popIcon stays null and
        // LateUpdate returns early for them.
        if (EventObjectType != EventType.DEMO_ONLY)
        {
            List<FieldMapObjectType> _objTypes = new List<FieldMapObjectType>();

            _objTypes.Add(FieldMapObjectType.CharaPopIcon);
            _objTypes.Add(FieldMapObjectType.PlayerText);

            // The order CharaPopIcon then PlayerText is the order loadEndDelegate reads
            // ResultObjects[0] and [1].
            SingletonBehaviour<FieldMapObjectCreator>.Instance.Request(_objTypes,
            true, new FieldMapCreateEndDelegate(this.loadEndDelegate), null);
        }

        // The object starts at zero scale with the scale animation running; updateAppearance waits
        // for it to finish before wandering.
        animationRoot.transform.localScale = Vector3.zero;
        ScaleRequest(isAppearance: false, timeScale: 1.2f, Parent: null, appleyPosition: null);
        stateFunc = new StateFunction(this.updateAppearance);

        deleteRequest = false;
    }

    /// <summary>
    /// Runs when the pooled objects are ready; it gives up on a failed request, a missing creator,
    /// or an object finalized while loading.
    /// </summary>
    private void loadEndDelegate(FieldMapCreateRequest _request)
    {
        if (_request.IsFailed)
        {
            return;
        }

        if( null == SingletonBehaviour<FieldMapObjectCreator>.Instance )
        {
            return;
        }

        if( isFinal )
        { //すでに破棄済み
            return;
        }

        popIcon = SingletonBehaviour<FieldMapObjectCreator>.Instance.UseObject(FieldMapObjectType.CharaPopIcon, _request.ResultObjects[0]);

        string resourceName = SingletonBehaviour<FieldMapObjectCreator>.Instance.GetResourceName(FieldMapObjectType.CharaPopIcon);

        popIcon.transform.name = resourceName;
        popIcon.name = resourceName;

        //親オブジェクトを親と繋げる
        popIcon.transform.SetParent(canvasRoot.transform, worldPositionStays: true);

        PopupDragHandler poph = popIcon.GetComponent<PopupDragHandler>();
        if (poph != null)
        {
            poph.popHandler = new PopDelegate(popDragDelegate);
        }

        //リソースマネージャーを使ってリソースを取得
        changePopIcon(viewIconNo);

        //描画を始める
        popIcon.SetActive(true);

        namePlate = SingletonBehaviour<FieldMapObjectCreator>.Instance.UseObject(FieldMapObjectType.PlayerText, _request.ResultObjects[1]);

        resourceName = SingletonBehaviour<FieldMapObjectCreator>.Instance.GetResourceName(FieldMapObjectType.PlayerText);

        namePlate.transform.name = resourceName;
        namePlate.name = resourceName;

        //親オブジェクトを親と繋げる
        namePlate.transform.SetParent(canvasRoot.transform, worldPositionStays: true);

        Text t = namePlate.GetComponent<Text>();
        if (t != null)
        {
            t.alignment = TextAnchor.MiddleRight;
            t.text = playerText;
            // Right alignment with a right-middle pivot makes the text end at the plate's position
            // and grow leftward.
            t.GetComponent<RectTransform>().pivot = new UnityEngine.Vector2(1f, 0.5f);
            namePlate.SetActive(true);
        }
    }

    /// <summary>
    /// Loads sprite icon_map_NN from the fieldmap_area bundle with the number zero-padded to at
    /// least two digits: 3 gives icon_map_03, 12 gives icon_map_12; if nothing loads, the icon
    /// keeps its current sprite.
    /// </summary>
    private void changePopIcon(int _viewIconNo)
    {
        GameObject o = popIcon;

        //リソース名
        string resourceName = "icon_map_" + string.Format("{0:D2}", _viewIconNo);

        //バンドの固定名
        string bundleName = "fieldmap_area";

        //画像差し込み開始
        UnityEngine.Object tmpObject = SingletonBehaviour<ResourceManager>.Instance.LoadAll(bundleName, resourceName, typeof(Sprite), FieldMap.ResourcesTagName);

        if (tmpObject != null)
        {
            Image img = o.transform.GetComponent<Image>();
            img.sprite = tmpObject as Sprite;
        }
    }

    protected void updateAppearance(float _deltaTime)
    {
        if (IsScaling() == true)
        {
            return;
        }

        stateFunc = this.updateWait;
    }
    /// <summary>
    /// The delete check comes before CanMove, so a pending delete starts even while movement is
    /// blocked. Example: with MoveWaitTime 2, the move starts on the first frame the total exceeds
    /// 2.
    /// </summary>
    protected void updateWait(float _deltaTime)
    {
        if (deleteRequest)
        {
            ScaleRequest(isAppearance: false, timeScale: -1.2f, Parent: null, appleyPosition: null);
            stateFunc = this.updateDelete;
            return;
        }
        if (!CanMove())
        {
            return;
        }

        nowWaitTime += _deltaTime;

        if (nowWaitTime > MoveWaitTime)
        {
            moveRequest();
            stateFunc = this.updateMove;
            nowWaitTime = 0.0f;
        }
    }

    protected void updateMove(float _deltaTime)
    {
        if (IsMoving() == true)
        {
            return;
        }

        stateFunc = this.updateWait;
    }

    /// <summary>
    /// Sets isDelete once the scale-out ends; the state is left in place, so it keeps setting it on
    /// later frames.
    /// </summary>
    protected void updateDelete(float _deltaTime)
    {
        if (IsScaling() == true)
        {
            return;
        }
        isDelete = true;
    }

    /// <summary>
    /// Polled each frame while the demo plays; the cursor key re-enabled here matches the Invalid
    /// call in MeetEvent.
    /// </summary>
    protected void updateDemoWait(float _deltaTime)
    {
        if (Demo.Demo.IsEndDemo() == false)
        {
            return;
        }

        Demo.Demo.OnClose();

        //カーソル表示非表示
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("EventObjectDemo");

        // With no callback the object just goes back to waiting.
        if (afterDemoFunc != null)
        {
            afterDemoFunc();
        }
        else
        {
            stateFunc = this.updateWait;
        }
    }

    /// <summary>
    /// A touch does nothing after a delete request or deletion; with DemoNo zero or less it only
    /// runs AfterDemoFunc, and a demo missing from the master table drops the touch.
    /// </summary>
    protected override void MeetEvent(TouchInfo _info)
    {
        if (deleteRequest)
        {//リクエストによって消滅するため演出を再生しない
            return;
        }

        if (this.isDelete)
        { //動作中に削除された場合は何もしない
            return;
        }

        if (demoNo <= 0)
        {
            if (afterDemoFunc != null)
            {
                afterDemoFunc();
            }
            return;
        }

        //デモ共通エンティティ
        DemoEntity demoEntity = SingletonBehaviour<Master>.Instance.FindEntity<DemoEntity>();

        if (demoEntity == null)
        {
            return;
        }

        DemoDetail demoDetail = demoEntity.Find(demoNo);

        if (demoDetail == null)
        {
            return;
        }

        // From here the demo scene is loaded and configured, and map touches stay off until
        // updateDemoWait sees the demo end.
        Tutorial.Instance.OnCloseDemo();

        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Demo");

        Demo.Demo.SetParam(demoDetail.DemoFileName, demoDetail.DemoKey, Demo.Demo.DEMO_KIND.DEMO_KIND_MAP);

        stateFunc = new StateFunction(this.updateDemoWait);

        //カーソル表示非表示
        SingletonBehaviour<MapTouchAgent>.Instance.Invalid("EventObjectDemo");
    }

    /// <summary>
    /// Does nothing until the name plate has loaded.
    /// </summary>
    protected void SetTextColor(Color _color)
    {
        if (namePlate == null)
        {
            return;
        }

        Text t = namePlate.GetComponent<Text>();

        t.color = _color;
    }

    /// <summary>
    /// Projects the root's world position to the screen with the 3D camera, then into UI-camera
    /// world space, with z flattened to 0.
    /// </summary>
    protected Vector3 calc2Dposition(Camera _camera, Camera _uiCamera)
    {
        Vector3 v = Vector3.zero;

        Vector3 vWorldPosition = rootObject.transform.position;
        Vector3 vScreenPos = _camera.WorldToScreenPoint(vWorldPosition);
        v = _uiCamera.ScreenToWorldPoint(vScreenPos);
        v.z = 0;

        return v;
    }

    private void updatePopIcon(Vector3 _screenPosition, float _deltaTime)
    {
        if (popIcon == null)
        {
            return;
        }

        if (LocationAgent.Instance == null)
        {
            return;
        }

        // IconOffset shifts the icon away from the projected point.
        popIcon.transform.position = (_screenPosition + IconOffset);

        bool _flg = touchEnable && localIconActive;

        if (popIcon.activeSelf != _flg)
        {
            popIcon.SetActive(_flg);
        }
    }

    private void updateNamePlate(Vector3 _screenPosition, float _deltaTime)
    {
        if (namePlate == null)
        {
            return;
        }

        //画像を置く位置
        namePlate.transform.position = (_screenPosition + new Vector3(10f, 130f, 0));

        // The name plate follows touchEnable alone, unlike the icon, which also needs
        // localIconActive.
        if (namePlate.activeSelf != touchEnable)
        {
            namePlate.SetActive(touchEnable);
        }
    }

    public override void Update(Camera _camera, Camera _uiCamera, float _deltaTime)
    {
        base.Update(_camera, _uiCamera, _deltaTime);

        if (stateFunc != null)
        {
            stateFunc(_deltaTime);
        }
    }

    public override void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
    {
        base.LateUpdate(_camera, _uiCamera, _deltaTime);

        // Without a pop icon neither the icon nor the name plate is positioned, and
        // externalTouchFlg is not cleared.
        if (popIcon == null)
        {
            return;
        }

        //ボタン位置
        Vector3 _screenPosition = calc2Dposition(_camera, _uiCamera);

        updatePopIcon(_screenPosition, _deltaTime);

        updateNamePlate(_screenPosition, _deltaTime);

        externalTouchFlg = false;
    }
}
