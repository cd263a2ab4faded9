/*
 * Runs one area of the field map. init builds three UI layers and a model root once; each Open
 * requests the area's map and touch mask, and when FieldMapObjectCreator calls back, LoadEnd
 * places locations, buildings, mobs, effect points, routes and the player, then shows the object.
 * A chain of one-shot presentations then runs as coroutines, each storing the next in forceEvent
 * for Update to start. Every frame, Update also refreshes buildings, BP, the menu slide, random
 * effects, tutorial fingers and one badge in rotation. Touch is paused and resumed by
 * MapTouchAgent Invalid/Valid calls paired by string key, and Close releases pooled objects and
 * clears the per-area lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップ(エリア).
/// </summary>
public class FieldMapArea : FieldMapBase
{
  /// <summary>
  /// Layer set recursively on the model root in init and on the loaded map and mask models in
  /// LoadedModel, so everything the model camera draws shares one layer.
  /// </summary>
  private const string MapLayerName = "MapModel";

  /// <summary>
  /// Fixed map point used as the scroll anchor. The player agent and the mini map receive it, the
  /// unlock presentation scrolls by TargetAt minus a location's position to bring that location
  /// here, and the tutorial finger image slides toward its screen projection.
  /// </summary>
  private static readonly Vector3 TargetAt = new Vector3(0, 0, -450);
  /// <summary>
  /// Handed to FieldMapEventObjectAgent after the event objects are created, and added to the
  /// tutorial finger's destination at tutorial step values 350 and 400.
  /// </summary>
  private static readonly Vector3 IconOffset = new Vector3(40, 150, 0);

  /// <summary>
  /// Created in init and cleared and set to null in final. It is passed to CampaignUtil by the PvP
  /// and episode shortcut badge refreshers on each of their turns in the rotation.
  /// </summary>
  Dictionary<CampaignType, List<CampaignDetail>> campaignCache;
  List<CampaignDetail> resultList;     // キャンペーン判定の作業用リスト

  /// <summary>
  /// mapRoot owns mapModelRoot, which holds the area map, the player, locations, buildings and
  /// mobs, so destroying mapRoot in final removes them together. mapModel and mapMask are borrowed
  /// from FieldMapObjectCreator on each Open and are returned by instance ID in Close.
  /// </summary>
  GameObject mapRoot;                  // モデルルートオブジェクト
  GameObject mapModelRoot;             // マップモデルルートオブジェクト
  GameObject mapModel;                 // マップモデル
  GameObject mapMask;                  // タッチ用マスク

  /// <summary>
  /// Three full-canvas layers under /MapCanvas, created in this order, so uGUI draws Under first
  /// and Over last. The touch mask goes into Middle, between the player, arrows and effects in
  /// Under and the event objects in Over.
  /// </summary>
  GameObject mapCanvasUnderRoot;      // フィールドマップCanvas（下）
  GameObject mapCanvasMiddleRoot;     // フィールドマップCanvas（中）
  GameObject mapCanvasOverRoot;       // フィールドマップCanvas（上）

  FieldMapScroller mapScroller;

  /// <summary>
  /// Filled by LoadEnd and createMobRecursively, and iterated by Update and LateUpdate. Both Close
  /// and final call Final on every entry before clearing, so no building is carried from one area
  /// to the next.
  /// </summary>
  List<UniqueBldg> uniqueBldgList;
  List<MobBldg> mobBldgList;
  /// <summary>
  /// Leaf transforms under the map's effect node; updateFieldEffect picks one of them at random.
  /// </summary>
  List<Transform> effectObjectlist;
  /// <summary>
  /// Seconds until the next random field effect. It starts at 0, so the first effect is entered on
  /// the first frame that has effect points.
  /// </summary>
  float effectEntryTime = 0;

  int areaNo;

  ForceEventRequest forceEvent;

  GameObject episodeSCButton;
  float episodeSCButtonFirstY;

  GameObject bannerSCButton;
  /// <summary>
  /// Requests the menu icons to slide out (true) or back (false). A write is accepted only while no
  /// slide is running: it sets isIconMoveFlg, and updateMenusButton clears that flag once addIconX
  /// reaches 120 or 0. Values written during a slide are dropped, not queued.
  /// </summary>
  public bool IsScrollFlg
  {
    get { return isScrollFlg; }
    set
    {
      if (!isIconMoveFlg)
      {
        isScrollFlg = value;
        isIconMoveFlg = true;
      }
    }
  }
  bool isScrollFlg = false;
  bool isIconMoveFlg = false;
  /// <summary>
  /// Current slide offset of the menu icons. updateMenusButton keeps it between 0 and 120.
  /// </summary>
  float addIconX = 0;

  GameObject moveButtonLeft;
  GameObject moveButtonRight;

  GameObject missionButtonBatch;
  GameObject missionButtonNew;

  GameObject presentbuttonBatch;
  GameObject sagawaButtonNew;
  // キャンペーン表示用
  GameObject pvpButtonCampaign;     // PvP
  GameObject sCButtonCampaign;      // SC

  GameObject sBannerNew;
  GameObject sBannerDate;

  GameObject pvpButton;

  /// <summary>
  /// エリア番号.
  /// </summary>
  public int AreaNo
  {
    set { areaNo = value; }
    get { return areaNo; }
  }

  /// <summary>
  /// Signature of the badge refreshers that updateButton cycles through.
  /// </summary>
  delegate void UpdateButton();

  /// <summary>
  /// buttonUpdateIndex selects which refresher runs on the current frame; see updateButton for the
  /// order.
  /// </summary>
  List<UpdateButton> buttonUpdateList;
  int buttonUpdateIndex;

  /// <summary>
  /// Name stored for the alert built in getUserCallBack on a failed user data request. It is empty
  /// until the first failure.
  /// </summary>
  string alertName = string.Empty;

  /// <summary>
  /// 初期化.
  /// </summary>
  protected override void init()
  {
    // Runs once per object. Lists and defaults are set up here, the shared singletons are wired to
    // this area's roots and cameras, and the object is left hidden until a load completes.
    base.init();

    campaignCache = new Dictionary<CampaignType, List<CampaignDetail>>();

    forceEvent = null;

    uniqueBldgList = new List<UniqueBldg>();
    mobBldgList = new List<MobBldg>();
    effectObjectlist = new List<Transform>();
    areaNo = 0;

    isScrollFlg = false;
    addIconX = 0;

    // Defaults for the map extent and the mini map rectangle. LoadEnd overwrites the extent from
    // AreaParameterDetail when the area has a row, but the mini map rectangle stays as set here.
    float defMin_X = -600;
    float defMax_X = 800;

    float defMin_Z = -500;
    float defMax_Z = 250;

    float miniMinX = -56;
    float miniMaxX = 42;
    float miniMinY = -4;
    float miniMaxY = 74;

    // The layers are built only when a root object named MapCanvas exists. Anchors from 0 to 1
    // with a zero sizeDelta make each layer stretch over the whole canvas at any resolution.
    GameObject canvas = GameObject.Find("/MapCanvas");
    if(canvas != null)
    {
      mapCanvasUnderRoot = new GameObject();
      mapCanvasUnderRoot.name = mapCanvasUnderRoot.transform.name = "mapCanvasUnderRoot";
      mapCanvasUnderRoot.transform.SetParent(canvas.transform, true);
      RectTransform tmpRectTransform = mapCanvasUnderRoot.AddComponent<RectTransform>();
      tmpRectTransform.anchorMin = Vector2.zero;
      tmpRectTransform.anchorMax = Vector2.one;
      tmpRectTransform.pivot = new Vector2(0.5f, 0.5f);
      tmpRectTransform.sizeDelta = Vector2.zero;

      mapCanvasMiddleRoot = new GameObject();
      mapCanvasMiddleRoot.name = mapCanvasMiddleRoot.transform.name = "mapCanvasMiddleRoot";
      mapCanvasMiddleRoot.transform.SetParent(canvas.transform, true);
      RectTransform tmpRectTransform2 = mapCanvasMiddleRoot.AddComponent<RectTransform>();
      tmpRectTransform2.anchorMin = Vector2.zero;
      tmpRectTransform2.anchorMax = Vector2.one;
      tmpRectTransform2.pivot = new Vector2(0.5f, 0.5f);
      tmpRectTransform2.sizeDelta = Vector2.zero;

      mapCanvasOverRoot = new GameObject();
      mapCanvasOverRoot.name = mapCanvasOverRoot.transform.name = "mapCanvasOverRoot";
      mapCanvasOverRoot.transform.SetParent(canvas.transform, true);
      RectTransform tmpRectTransform3 = mapCanvasOverRoot.AddComponent<RectTransform>();
      tmpRectTransform3.anchorMin = Vector2.zero;
      tmpRectTransform3.anchorMax = Vector2.one;
      tmpRectTransform3.pivot = new Vector2(0.5f, 0.5f);
      tmpRectTransform3.sizeDelta = Vector2.zero;
    }

    mapRoot = new GameObject();
    mapRoot.name = mapRoot.transform.name = "ModelRoot";

    PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.EarthPosition = Vector3.zero;
    PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.LookOffset = new Vector3(0.0f, 540.0f, -475.0f);

    Camera camera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.ModelCamera;

    mapModelRoot = new GameObject();
    mapModelRoot.name = mapModelRoot.transform.name = "Map";
    mapModelRoot.transform.parent = mapRoot.transform;
    // The layer is set while the root holds only mapModelRoot. Models attached later get the same
    // layer in LoadedModel.
    GameObjectExtensions.Extensions.SetLayerRecursively(mapRoot, MapLayerName);

    // The scroller lives on mapModelRoot. LoadEnd reads it back and sets its movement limits for
    // each area.
    mapScroller = mapModelRoot.AddComponent<FieldMapScroller>();

    // MapTouchAgent gets both cameras and the scroller so it can turn touches into map scrolls,
    // and it reports scroll state back through ScrollerDelegate, which drives the menu icon slide.
    PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.EarthPosition = Vector3.zero;
    PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.TargetCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.ModelCamera;
    PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.UiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
    PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.Scroller = mapScroller;
    PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.ScrollUpdateFunction = ScrollerDelegate;

    // The player agent builds its player under the model root with the scroller and TargetAt, and
    // puts its screen parts on the Under layer.
    PRIROVEL.Engine.SingletonBehaviour<FieldMapPlayerAgent>.Instance.Create(mapModelRoot, mapCanvasUnderRoot, mapScroller, Vector3.zero, TargetAt);

    MiniMap miniMap = PRIROVEL.Engine.SingletonBehaviour<MiniMap>.Instance;
    miniMap.MapObject = mapModelRoot;
    miniMap.TargetAt = TargetAt;
    miniMap.MiniXMin = miniMinX;
    miniMap.MiniXMax = miniMaxX;
    miniMap.MiniYMin = miniMinY;
    miniMap.MiniYMax = miniMaxY;
    miniMap.XMin = defMin_X;
    miniMap.XMax = defMax_X;
    miniMap.ZMin = defMin_Z;
    miniMap.ZMax = defMax_Z;

    PRIROVEL.Engine.SingletonBehaviour<FieldMapEffectAgent>.Instance.Create(mapModelRoot, mapCanvasUnderRoot);

    // Badge objects are found by child name under the named buttons, so these lookups depend on
    // the prefab's hierarchy names.
    missionButtonBatch = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "MissionButton"), "Batch");
    missionButtonNew = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "MissionButton"), "New");

    presentbuttonBatch = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "PresentButton"), "Batch");

    sagawaButtonNew = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "NewsButton"), "New");

    // キャンペーン表示用
    pvpButtonCampaign = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "BattleButton"), "Campaign");
    sCButtonCampaign = GameObjectExtensions.Extensions.FindChild(GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "EpisodeButton"), "Campaign");

    pvpButton = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "BattleButton");

    // The order here defines the rotation in updateButton. Because the index is advanced before
    // use, the first frame runs updatePresentButton, and updateSagawaButton first runs on the
    // fourth frame.
    buttonUpdateList = new List<UpdateButton>();
    buttonUpdateList.Add(updateSagawaButton);
    buttonUpdateList.Add(updatePresentButton);
    buttonUpdateList.Add(updatePvpButton);
    buttonUpdateList.Add(updateEpisodeScButton);

    buttonUpdateIndex = 0;

    // Stays hidden until LoadEnd finishes building the area. Unity does not call Update or
    // LateUpdate on an inactive object, so no per-frame code runs on empty state.
    this.gameObject.SetActive(false);
  }

  /// <summary>
  /// 終了処理.
  /// </summary>
  protected override void final()
  {
    // Teardown order: stop the named coroutines, reset the mission callback, drop the tutorial
    // arrow, finalize the per-area lists, destroy the model and canvas roots, run base cleanup,
    // and finally drop the campaign cache.
    StopCoroutine("createMobCoroutine");
    StopCoroutine("updateUnlock");

    buttonUpdateList.Clear();

    // MissionCache holds the callback statically. Replacing it with an empty lambda keeps the
    // cache from calling missionUpdateCallback on this object after it is torn down.
    MissionCache.CacheUpdateCallback = () => { };   // リセット

    tutorialTargt = null;
    PRIROVEL.Engine.SingletonBehaviour<ArrowAgent>.Instance.Delete();

    // リストクリア
    effectObjectlist.Clear();

    // Mob情報開放
    foreach (MobBldg mobBldg in mobBldgList)
    {
      mobBldg.Final();
    }
    mobBldgList.Clear();

    foreach (UniqueBldg uniqueBldg in uniqueBldgList)
    {
      uniqueBldg.Final();
    }
    uniqueBldgList.Clear();

    // モデルルート解放
    DestroyObject(mapRoot);

    // UIモデルルート解放
    DestroyObject(mapCanvasUnderRoot);
    DestroyObject(mapCanvasMiddleRoot);
    DestroyObject(mapCanvasOverRoot);

    base.final();

    campaignCache.Clear();
    campaignCache = null;
  }

  /// <summary>
  /// シーンリクエスト.
  /// </summary>
  public override void Open(FieldMapOverlayRequest _request)
  {
    // Resetting both flags keeps day-change and back-key handling off until updateSagawa, the last
    // presentation, turns them on again.
    base.Open(_request);

    checkStartDayCrossing = false;      // デイクロスのチェック
    checkBackKey = false;     // バックキーの制御用

    // Loading is asynchronous. LoadResource returns at once, and LoadEnd runs later from the
    // creator's callback.
    LoadResource(_request);
  }

  /// <summary>
  /// クローズリクエスト.
  /// </summary>
  public override void Close(FieldMapOverlayRequest _request)
  {
    StopCoroutine("createMobCoroutine");
    StopCoroutine("updateUnlock");

    SingletonBehaviour<AnimationCreater>.Instance.Cancel();

    SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
    SingletonBehaviour<Tutorial>.Instance.DeleteFingerImage();

    SingletonBehaviour<FieldMapEffectAgent>.Instance.EndAll();
    SingletonBehaviour<FieldMapEventObjectAgent>.Instance.Clear();

    // Hiding the object stops Update and LateUpdate before the lists they iterate are cleared
    // below.
    this.gameObject.SetActive(false);

    Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
    if (player != null)
    {
      player.RootObject.SetActive(false);
    }

    SingletonBehaviour<MapTouchAgent>.Instance.RemoveTouchObject();
    SingletonBehaviour<MapTouchAgent>.Instance.ClearStopList();
    SingletonBehaviour<FieldMapRouteManager>.Instance.ClearLinkInfo();
    SingletonBehaviour<LocationAgent>.Instance.Clear();

    // オブジェクト破棄
    FieldMapObjectType mapObjType = GetMapType(areaNo);
    // GetMapType must give the same type that LoadedModel used, so areaNo must still hold the
    // value from the last Open. The instance ID identifies which borrowed object goes back to the
    // pool.
    SingletonBehaviour<FieldMapObjectCreator>.Instance.UnUseObject(mapObjType, mapModel.GetInstanceID());
    SingletonBehaviour<FieldMapObjectCreator>.Instance.UnUseObject(FieldMapObjectType.TouchMask, mapMask.GetInstanceID());

    // リストクリア
    effectObjectlist.Clear();

    // Mob情報開放
    foreach (MobBldg mobBldg in mobBldgList)
    {
      mobBldg.Final();
    }
    mobBldgList.Clear();

    foreach (UniqueBldg uniqueBldg in uniqueBldgList)
    {
      uniqueBldg.Final();
    }
    uniqueBldgList.Clear();

    // Base close runs only after every per-area object has been released.
    base.Close(_request);
  }

  /// <summary>
  /// 称号名変更.
  /// </summary>
  public void ChangeTitleName()
  {
    // Called every frame by checkTitleName as well as from LoadEnd. When the area's TitleNo is 0
    // or less, it returns before touching the text, so the previous text stays. When the number is
    // set but has no master row, the text becomes empty.
    string tmpTitleName = string.Empty;
    AreaInfo tmpInfo = PlayerParameterCache.FindAreaInfo(areaNo);
    if (tmpInfo.TitleNo <= 0)
    {
      return;
    }

    TitleDetail tmpDetail = SingletonBehaviour<Master>.Instance.FindEntity<TitleEntity>().Find(tmpInfo.TitleNo);
    if (tmpDetail != null)
    {
      tmpTitleName = tmpDetail.Name;
    }

    if (mTitleTextObj != null)
    {
      mTitleTextObj.text = tmpTitleName;
    }
  }

  /// <summary>
  /// エリアに対応するマップのタイプを返す.
  /// </summary>
  private FieldMapObjectType GetMapType(int _areaNo)
  {
    // Areas 1 to 4 map to their own model types. Any other number, 0 included, falls back to
    // Map3D_2.
    FieldMapObjectType mapObjType = FieldMapObjectType.Map3D_2;

    switch (_areaNo)
    {
      case 1:
        mapObjType = FieldMapObjectType.Map3D_1;
        break;

      case 2:
        mapObjType = FieldMapObjectType.Map3D_2;
        break;

      case 3:
        mapObjType = FieldMapObjectType.Map3D_3;
        break;

      case 4:
        mapObjType = FieldMapObjectType.Map3D_4;
        break;

      default:
        break;
    }

    return mapObjType;
  }

  /// <summary>
  /// リソース読み込み.
  /// </summary>
  private void LoadResource(FieldMapOverlayRequest _request)
  {
    // areaNo is stored before the request because LoadedModel, Close and every later step derive
    // the model type and area data from it.
    areaNo = _request.areaNo;

    FieldMapObjectType mapObjType = GetMapType(areaNo);

    // The order of this list fixes the order of ResultObjects in LoadedModel: index 0 is the map
    // and index 1 is the touch mask.
    List<FieldMapObjectType> reqList = new List<FieldMapObjectType>();
    reqList.Add(mapObjType);
    reqList.Add(FieldMapObjectType.TouchMask);

    SingletonBehaviour<FieldMapObjectCreator>.Instance.Request(reqList, true, LoadedModel, _request);
  }

  /// <summary>
  /// リソース読み込み完了イベント.
  /// </summary>
  private void LoadedModel(FieldMapCreateRequest _parameter)
  {
    // Attaches the two pooled objects: the map under the model root at the local origin, and the
    // mask on the Middle canvas layer. Both get the map layer and the creator's resource name, and
    // the mask's handlers are wired before LoadEnd runs.
    FieldMapObjectType mapObjType = GetMapType(areaNo);

    GameObject parent = mapModelRoot;

    mapModel = SingletonBehaviour<FieldMapObjectCreator>.Instance.UseObject(mapObjType, _parameter.ResultObjects[0]);
    GameObjectExtensions.Extensions.SetLayerRecursively(mapModel, MapLayerName);
    mapModel.name = mapModel.transform.name = SingletonBehaviour<FieldMapObjectCreator>.Instance.GetResourceName(mapObjType);
    mapModel.transform.parent = parent.transform;
    mapModel.transform.localPosition = Vector3.zero;
    mapModel.SetActive(true);

    mapMask = SingletonBehaviour<FieldMapObjectCreator>.Instance.UseObject(FieldMapObjectType.TouchMask, _parameter.ResultObjects[1]);
    GameObjectExtensions.Extensions.SetLayerRecursively(mapMask, MapLayerName);
    string name = SingletonBehaviour<FieldMapObjectCreator>.Instance.GetResourceName(FieldMapObjectType.TouchMask);
    mapMask.name = mapMask.transform.name = name;
    // With worldPositionStays set to false, the mask keeps its prefab-local layout under the UI
    // layer instead of its previous world placement.
    mapMask.transform.SetParent(mapCanvasMiddleRoot.transform, false);   // タップ判定の都合で順番を変更した
    mapMask.transform.localPosition = Vector3.zero;
    mapMask.SetActive(true);

    // いろんな所にイベントハンドラコンポーネントが設定されていて面倒なので、
    // 一つずつチェックして最後まで走査
    foreach (Transform maskObject in mapMask.transform)
    {
      // Iterating a Transform visits only its direct children, so only handlers on the mask's
      // immediate children are hooked. Each handler found routes its touches into
      // MapTouchAgent.OnTouch.
      FieldMapDragHandler handler = maskObject.GetComponent<FieldMapDragHandler>();
      if (handler == null)
      {
        continue;
      }
      handler.touchHandler = SingletonBehaviour<MapTouchAgent>.Instance.OnTouch;
    }

    // The overlay request passed to LoadResource travels as the creator request's Data and is cast
    // back here.
    LoadEnd(_parameter.Data as FieldMapOverlayRequest);
  }

  /// <summary>
  /// 読み込み終了
  /// </summary>
  public void LoadEnd(FieldMapOverlayRequest _request)
  {
    // point情報を事前作成
    Transform check = GameObjectExtensions.Extensions.FindChildRecursively(mapModel, "point").transform;

    // Builds the whole area once the models are in place. Children of the map's point node must be
    // named with one leading character followed by a location number.
    LocationEntity locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
    LocationBldgEntity locationBldgEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationBldgEntity>();
    AreaEntity areaEntity = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>();
    GameObject miniMapObject = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "MiniMap");
    MiniMap miniMap = SingletonBehaviour<MiniMap>.Instance;

    float defMin_X = -600;
    float defMax_X = 800;

    float defMin_Z = -500;
    float defMax_Z = 250;

    int moveXMax = 410;
    int moveXMin = -600;
    int moveZMax = -200;
    int moveZMin = -600;
    // エリアのZ下限はDBから取れる
    AreaParameterEntity areaParameterEntity = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<AreaParameterEntity>();
    AreaParameterDetail parameterDetail = areaParameterEntity.Find(areaNo);
    // Without a parameter row, the hard-coded limits above stay in force. The Move limits bound
    // the scroller, and the Size limits give the map extent to the mini map.
    if (parameterDetail != null)
    {
      moveXMax = parameterDetail.MoveXMax;
      moveXMin = parameterDetail.MoveXMin;
      moveZMax = parameterDetail.MoveZMax;
      moveZMin = parameterDetail.MoveZMin;

      defMin_X = parameterDetail.SizeXMin;
      defMax_X = parameterDetail.SizeXMax;
      defMin_Z = parameterDetail.SizeZMin;
      defMax_Z = parameterDetail.SizeZMax;
    }

    mapScroller = mapModelRoot.GetComponent<FieldMapScroller>();
    mapScroller.Xmax = moveXMax;
    mapScroller.Xmin = moveXMin;
    mapScroller.Zmax = moveZMax;
    mapScroller.Zmin = moveZMin;

    miniMap.XMin = defMin_X;
    miniMap.XMax = defMax_X;
    miniMap.ZMin = defMin_Z;
    miniMap.ZMax = defMax_Z;

    ChangeTitleName();

    // Unique buildings and the arrow agent take the canvas root itself rather than one of the
    // three layers.
    GameObject canvas = GameObject.Find("/MapCanvas");

    SingletonBehaviour<ArrowAgent>.Instance.TargetCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
    SingletonBehaviour<ArrowAgent>.Instance.UiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
    SingletonBehaviour<ArrowAgent>.Instance.Create(canvas, mapCanvasUnderRoot);
    // Each child of point is a location marker: a name such as p12 becomes 12 after dropping its
    // first character. A name that int.Parse rejects throws here, and a number without a
    // LocationDetail is skipped together with its children. Grandchildren are building markers,
    // parsed the same way into UniqueBldg instances.
    foreach (Transform value in check)
    {
      string numStr = value.name;

      // 前の何かの文字は飛ばす
      numStr = numStr.Substring(1, numStr.Length - 1);

      int locationNo = int.Parse(numStr);

      {
        LocationDetail locationDetail = locationEntity.Find(locationNo);
        if (locationDetail == null)
        {
          continue;
        }

        Location addOne = new Location();
        addOne.Init("Location", mapModelRoot);
        addOne.Create(locationDetail, value.position);
        addOne.Camera3D = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.ModelCamera;
        addOne.UiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
        // Locations default to Lock and take the stored state only when this area's state list has
        // an entry for the number.
        addOne.UnlockState = LocationUnlockState.Lock;
        Dictionary<int, LocationUnlockState> unlockState = FieldMapLocationInfo.GetLocationStateList(areaNo);
        if (unlockState.ContainsKey(locationNo))
        {
          addOne.UnlockState = unlockState[locationNo];
        }
        PRIROVEL.Engine.SingletonBehaviour<LocationAgent>.Instance.Add(addOne);

        foreach (Transform no in value)
        {
          string numStr2 = no.name;

          // 前の何かの文字は飛ばす
          numStr2 = numStr2.Substring(1, numStr2.Length - 1);

          int locationBldgNo = int.Parse(numStr2);

          {
            LocationBldgDetail locationBldgDetail = locationBldgEntity.Find(locationBldgNo);
            if (locationBldgDetail == null)
            {
              continue;
            }

            UniqueBldg addUnique = new UniqueBldg();
            addUnique.Init("UniquBldg", mapModelRoot);
            addUnique.CanvasRoot = canvas;
            addUnique.Create(locationBldgDetail, no.position);

            uniqueBldgList.Add(addUnique);
          }
        }
      }
    }

    // NEW判定
    bool exsistNext = false;
    bool exsistNew = false;
    // Scans every other area from 1 to the record count. Next wins over New: the loop stops at the
    // first area containing a Next, and New shows only when no area had one. Example: if area 2
    // holds New and area 3 holds Next, the button shows Next.
    for (int i = 1; i <= areaEntity.GetRecodeCount(); i++)
    {
      if (i == areaNo)
      {
        continue;
      }

      Dictionary<int, LocationUnlockState> unlockState = FieldMapLocationInfo.GetLocationStateList(i);
      foreach (LocationUnlockState value in unlockState.Values)
      {
        if (value == LocationUnlockState.Next)
        {
          exsistNext = true;
        }
        else if (value == LocationUnlockState.New)
        {
          exsistNew = true;
        }
      }

      if (exsistNext)
      {
        break;
      }
    }

    GameObject changeButton = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "MapChangeButton");
    GameObject nextObject = GameObjectExtensions.Extensions.FindChild(changeButton, "Next");
    GameObject newObject = GameObjectExtensions.Extensions.FindChild(changeButton, "New");
    // Both badges are hidden first, so a later load does not keep a badge from the previous area.
    nextObject.SetActive(false);
    newObject.SetActive(false);
    if (exsistNext)
    {
      nextObject.SetActive(true);
    }
    else if (exsistNew)
    {
      newObject.SetActive(true);
    }

    // ルート情報作成
    SingletonBehaviour<FieldMapRouteManager>.Instance.Create(GameObjectExtensions.Extensions.FindChildRecursively(mapModel, "route"));

    // タッチ機能追加
    foreach (FieldMapTouchObject obj in uniqueBldgList)
    {
      SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(obj);
    }

    // プレイヤー情報取得
    List<LocationDetail> baseLocationList = locationEntity.FindCollection("areaNo == " + areaNo);
    // Start location: the requested one when it is positive, else the first location row for this
    // area, else 0. When LocationAgent finds no location, the player is shown without a move
    // request.
    int tmpLocationNo = 0;
    if (_request.locationNo > 0)
    {
      tmpLocationNo = _request.locationNo;
    }
    else if (baseLocationList.Count > 0)
    {
      tmpLocationNo = baseLocationList[0].LocationNo;
    }
    Location playerLocation = SingletonBehaviour<LocationAgent>.Instance.Get(tmpLocationNo);

    // プレイヤー有効化
    Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
    if (player != null)
    {
      if (playerLocation != null)
      {
        // プレイヤー座標設定
        player.MoveRequest(tmpLocationNo, playerLocation.RootObject.transform.localPosition, true, null, null);
      }

      player.RootObject.SetActive(true);
    }

    // スクロールサイズ確定
    Camera camera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.ModelCamera;
    // Projects four screen corners onto the ground plane. tmpT and tmpR are the top-left and
    // top-right corners, and tmpB and tmpL are the bottom-left and bottom-right. Under a tilted
    // camera, the top edge covers a wider strip of ground than the bottom edge.
    Vector3 tmpT = MapTouchAgent.ConvertEarthPosition(camera, Vector3.zero, new Vector3(0, Screen.height));

    Vector3 tmpB = MapTouchAgent.ConvertEarthPosition(camera, Vector3.zero, new Vector3(0, 0));

    Vector3 tmpR = MapTouchAgent.ConvertEarthPosition(camera, Vector3.zero, new Vector3(Screen.width, Screen.height));
    Vector3 tmpL = MapTouchAgent.ConvertEarthPosition(camera, Vector3.zero, new Vector3(Screen.width, 0));

    float ratio = 0.3f;
    // The width weights the top edge by 30% and the bottom edge by 70%: a top span of 800 and a
    // bottom span of 600 give 0.3*800 + 0.7*600 = 660. The height is the depth from the bottom
    // edge to the top edge.
    float cameraWidth = ratio * (tmpR.x - tmpT.x) + (1.0f - ratio) * (tmpL.x - tmpB.x);

    float cameraHeight = tmpT.z - tmpB.z;

    miniMap.CameraWidth = cameraWidth;
    miniMap.CameraHeight = cameraHeight;

    // エリア名描画
    AreaDetail areaDetail = areaEntity.Find(areaNo);
    GameObject mapNameObject = GameObjectExtensions.Extensions.FindChild(miniMapObject, "MapName");
    if (mapNameObject != null)
    {
      Text mapNameText = mapNameObject.GetComponent<Text>();
      mapNameText.text = areaDetail.Name;
    }

    //　強制演出
    forceEventRequest(ForceEvent.NewestQuest, _request);

    // The resting Y is captured only while it is still 0, that is on the first load, because
    // updateMenusButton may have raised the button by up to 450 before a later load runs.
    episodeSCButton = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "EpisodeButton");
    if (episodeSCButtonFirstY == 0)
    {
      episodeSCButtonFirstY = episodeSCButton.transform.localPosition.y;
    }

    moveButtonLeft = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "moveButtonLeft");
    moveButtonRight = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "moveButtonRight");

    bannerSCButton = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "BannerBaseImage");
    sBannerNew = GameObjectExtensions.Extensions.FindChildRecursively(bannerSCButton, "NewText");
    sBannerDate = GameObjectExtensions.Extensions.FindChildRecursively(bannerSCButton, "LimitText");
    // The banner texts are reset to full size because updateMenusButton shrinks them to zero while
    // the map scrolls.
    sBannerNew.transform.localScale = Vector3.one;
    sBannerDate.transform.localScale = Vector3.one;

    // BP表示用
    m_battlePointButton = GameObjectExtensions.Extensions.FindChildRecursively(moveButtonRight, "BattleButton");
    m_battlePointTimerImage = GameObjectExtensions.Extensions.FindChildRecursively(m_battlePointButton, "TimerImage");
    mIcon1ImageON = GameObjectExtensions.Extensions.FindChildRecursively(m_battlePointButton, "Icon1ImageON");
    mIcon2ImageON = GameObjectExtensions.Extensions.FindChildRecursively(m_battlePointButton, "Icon2ImageON");
    mIcon3ImageON = GameObjectExtensions.Extensions.FindChildRecursively(m_battlePointButton, "Icon3ImageON");

    mTitleTextObj = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "Title").GetComponent<Text>();

    m_timerImage = GameObjectExtensions.Extensions.FindChildRecursively(moveButtonRight, "TimerImage");
    m_battlePointTime = GameObjectExtensions.Extensions.FindChildRecursively(moveButtonRight, "PvPPointTimerText");

    // Saving the start location lets the next map open resume here; PlayerMoveEndFunc updates the
    // same key after each arrival.
    SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveChacheKey, tmpLocationNo);
    MissionCache.CacheUpdateCallback = missionUpdateCallback;   // コールバック登録
    // Called once directly so the mission badges are correct before any cache update arrives.
    missionUpdateCallback();

    // 初期化処理は終了したので表示
    this.gameObject.SetActive(true);

    // モブの作成
    createMobRecursively(GameObjectExtensions.Extensions.FindChildRecursively(mapModel, "mob").transform);

    // エフェクト
    GameObject eff = GameObjectExtensions.Extensions.FindChildRecursively(mapModel, "effect");
    // The effect node is optional; point, route and mob are used without a check.
    if (eff != null)
    {
      findEffectPointRecursively(eff.transform);
    }

    // イベントオブジェクト作成
    SingletonBehaviour<FieldMapEventObjectAgent>.Instance.Create(areaNo, mapModelRoot, mapCanvasOverRoot);
    SingletonBehaviour<FieldMapEventObjectAgent>.Instance.IconOffset = IconOffset;

    // LocationAgent's own Create runs only after every location has been added above.
    SingletonBehaviour<LocationAgent>.Instance.Create();

    // A Tips overlay left from the transition is finished, and the load indicator hidden, now that
    // the area is ready.
    GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
    if (tipsObject != null)
    {
      LoadIndicator.Instance.Hide();
      tipsObject.GetComponent<Tips>().Finish();
    }

    // When a crow wipe object exists, it is set to destroy itself, configured and opened, with its
    // sound played.
    GameObject crowObject = GameObject.Find("crowsForFieldMap");
    if (crowObject != null)
    {
      CrowsWipe _crows = crowObject.GetComponent<CrowsWipe>();
      if (_crows != null)
      {
        _crows.SetAutoDestroy(true);
        _crows.SetParameters();
        _crows.Open();
        SoundManager.Play("SE_SYA_OPEN");
      }
    }
  }

  /// <summary>
  /// 強制演出.
  /// </summary>
  private void forceEventRequest(ForceEvent _event, FieldMapOverlayRequest _request)
  {
    // Only stores the request. Another call before the next Update replaces an unstarted one, and
    // updateForceEvent consumes it.
    ForceEventRequest tmp = new ForceEventRequest();
    tmp.forceEvent = _event;
    tmp.overlayRequest = _request;
    forceEvent = tmp;
  }

  /// <summary>
  /// Target that the finger followed last frame. updateTutorial compares it by reference to rebuild
  /// the finger when the target changes.
  /// </summary>
  GameObject tutorialTargt;
  /// <summary>
  /// Progress of the finger image's slide, from 0 up to just past 0.95, where it restarts.
  /// </summary>
  float tutorialAnimeRate;

  /// <summary>
  /// チュートリアルの作成.
  /// </summary>
  private void createTutorial(GameObject _target)
  {
    // Resets the slide, then places the finger image and animation on the Under layer at the
    // target's UI-space position. The Equals(null) check catches a Unity object that has been
    // destroyed while the C# reference is still set.
    tutorialAnimeRate = 0;

    if (_target == null)
    {
      return;
    }

    if (_target.Equals(null))
    {
      return;
    }

    Camera mapCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
    Camera uiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;

    // Map camera to screen, then screen to UI camera world space, turns a map object's position
    // into canvas coordinates; z is flattened to 0.
    Vector3 from = mapCamera.WorldToScreenPoint(_target.transform.position);
    Vector3 fromWorld = uiCamera.ScreenToWorldPoint(from);
    fromWorld.z = 0;

    // エフェクト初期化
    SingletonBehaviour<Tutorial>.Instance.SetTapFingerImage(mapCanvasUnderRoot, fromWorld, FieldMap.ResourcesTagName, 0.0f, "UI");
    SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(mapCanvasUnderRoot, fromWorld, FieldMap.ResourcesTagName, 0.0f, 0, "UI");
  }

  /// <summary>
  /// ターゲットになるオブジェクト.
  /// </summary>
  private GameObject getTutorialTarget()
  {
    // Picks the finger's target by tutorial step, checked in the order SECOND_BATTLE,
    // CHARA_PRESENT, THIRD_BATTLE. At any other step, or when no candidate exists, it returns
    // null, and updateTutorial then stops positioning.
    GameObject target = null;

    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE))
    {
      // 今回のクエスト受付所をさがす
      UniqueBldg questBldg = null;
      for (int i = 0; i < uniqueBldgList.Count; i++)
      {
        UniqueBldg unique = uniqueBldgList[i];
        // The quest building is the unique building with location number 20014; the first match is
        // used.
        if (unique.LocationNo != 20014)
        {
          continue;
        }

        questBldg = unique;
        break;
      }

      if (questBldg == null)
      {
        return target;
      }

      target = questBldg.RootObject;
    }
    else if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.CHARA_PRESENT))
    {
      // プレゼントをさがす
      List<FieldMapEventObjectBase> tmpList = SingletonBehaviour<FieldMapEventObjectAgent>.Instance.FindEventObjectsForEventType(FieldMapEventObjectType.Item);
      if (tmpList.Count <= 0)
      {
        return target;
      }

      // When several Item event objects exist, the first one listed is used.
      target = tmpList[0].RootObject;
    }
    else if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
    {
      // 戦闘看板をさがす
      List<FieldMapEventObjectBase> tmpList = SingletonBehaviour<FieldMapEventObjectAgent>.Instance.FindEventObjectsForEventType(FieldMapEventObjectType.Battle);
      if (tmpList.Count <= 0)
      {
        return target;
      }

      target = tmpList[0].RootObject;
    }

    return target;
  }

  /// <summary>
  /// 戻るキー押下.
  /// </summary>
  private void OnTapBackKey()
  {
    GameObject next = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
    Title title = next.GetComponent<Title>();
    title.Option = Title.StartOption.None;
  }

  /// <summary>
  /// アクティブプレイヤーの移動リクエスト.
  /// </summary>
  public void ActivePlayerMoveRequest(int _locationNo, int _questNo, FieldMapCharaBase.MoveEndDelegate _arriveFunc)
  {
    // Moves the active player along the route to a location and runs an arrival action there.
    // Missing or locked locations are logged and ignored, and nothing happens without an active
    // player.
    Location location = SingletonBehaviour<LocationAgent>.Instance.Get(_locationNo);
    if (location == null)
    {
      DebugViewer.LogWarning("not found locatoinNo:" + _locationNo);
      return;
    }

    if (location.UnlockState == LocationUnlockState.Lock)
    {
      DebugViewer.LogWarning("Lock Location:" + _locationNo);
      return;
    }

    Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
    if (player == null)
    {
      return;
    }

    // The Hashtable carries the location, quest and arrival callback through the move queue;
    // openQuestWinddow and PlayerMoveEndFunc read it back by these keys.
    Hashtable param = new Hashtable();
    param["locationNo"] = _locationNo;
    param["questNo"] = _questNo;

    int lastLocationNo = player.GetLastLocationNo();
    // openQuestWinddow is the default arrival action; a caller-supplied delegate replaces it.
    FieldMapCharaBase.MoveEndDelegate func = openQuestWinddow;
    if (_arriveFunc != null)
    {
      func = _arriveFunc;
    }
    param["func"] = func;

    // 既に目的地にいるなら移動せずに到着処理
    if (lastLocationNo == _locationNo && func != null)
    {
      // When the player is already at the destination, the callback runs at once with the same
      // parameters and touch is not locked, so no Valid call is owed.
      FieldMapCharaBase.Request request = new FieldMapCharaBase.Request();
      request.Val = param;
      func(player, request);
      return;
    }

    List<FieldMapRouteManager.LinkInfo> routeList = new List<FieldMapRouteManager.LinkInfo>();
    // GetRoute fills routeList with successive links from the last location to the target. An
    // empty result means there is no path, and nothing moves.
    SingletonBehaviour<FieldMapRouteManager>.Instance.GetRoute(lastLocationNo, _locationNo, routeList);
    if (routeList.Count <= 0)
    {
      return;
    }

    // Each link is queued as a separate move, and only the last one carries PlayerMoveEndFunc and
    // the parameters. Example: with three links, moves to each link's location are queued, and the
    // end callback fires on reaching the third.
    for (int i = 0; i < routeList.Count; i++)
    {
      FieldMapRouteManager.LinkInfo link = routeList[i];
      FieldMapCharaBase.MoveEndDelegate endFunc = null;
      object endParam = null;

      // 最後の地点で到着処理
      if (i >= routeList.Count - 1)
      {
        endFunc = PlayerMoveEndFunc;
        endParam = param;
      }

      player.MoveRequest(link.LocationNo, link.position, false, endFunc, endParam);
    }

    // Location touches stay locked until PlayerMoveEndFunc releases the same key on arrival.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("Location");
  }

  /// <summary>
  /// アクティブプレイヤーが移動中か.
  /// </summary>
  public bool IsMovingActivePlayer()
  {
    // Reports false when the player agent singleton is not available.
    bool isMoving = false;
    if (SingletonBehaviour<FieldMapPlayerAgent>.Instance == null)
    {
      return isMoving;
    }

    isMoving = SingletonBehaviour<FieldMapPlayerAgent>.Instance.IsMovingActivePlayer();
    return isMoving;
  }

  /// <summary>
  /// アクティブプレイヤーの変更.
  /// </summary>
  public void ActivePlayerChange()
  {
    // The player agent swaps in another player on the same roots and scroller; the new one is
    // shown at once.
    SingletonBehaviour<FieldMapPlayerAgent>.Instance.Change(mapModelRoot, mapCanvasUnderRoot, mapScroller, TargetAt);
    Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
    player.RootObject.SetActive(true);
  }

  /// <summary>
  /// プレイヤー移動終了.
  /// </summary>
  private void PlayerMoveEndFunc(FieldMapCharaBase _charaBase, FieldMapCharaBase.Request _request)
  {
    // Parameters were stored as objects, so concatenating them with an empty string and parsing
    // turns the boxed value into an int. The Location touch lock is released before the callback
    // runs, so a callback that opens another screen starts with touch enabled.
    Hashtable param = _request.Val as Hashtable;
    FieldMapCharaBase.MoveEndDelegate func = param["func"] as FieldMapCharaBase.MoveEndDelegate;
    int locationNo = int.Parse(param["locationNo"] + string.Empty);

    SingletonBehaviour<MapTouchAgent>.Instance.Valid("Location");

    // A location of 0 or less is not saved, so the resume point keeps its last valid value.
    if (locationNo > 0)
    {
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveChacheKey, locationNo);
    }

    if (func != null)
    {
      func(_charaBase, _request);
    }

    func = null;
    param = null;
  }

  /// <summary>
  /// クエスト選択を開く.
  /// </summary>
  private void openQuestWinddow(FieldMapCharaBase _charaBase, FieldMapCharaBase.Request _request)
  {
    // The location's position is converted into UI space and given to EpisodeList as its first
    // position.
    Hashtable param = _request.Val as Hashtable;
    int locationNo = int.Parse(param["locationNo"] + string.Empty);
    int questNo = int.Parse(param["questNo"] + string.Empty);

    Location location = SingletonBehaviour<LocationAgent>.Instance.Get(locationNo);
    if (location != null)
    {
      Camera mapCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
      Camera uiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
      Vector3 pos = mapCamera.WorldToScreenPoint(location.RootObject.transform.position);
      pos = uiCamera.ScreenToWorldPoint(pos);
      EpisodeList.SetFirstPos(pos);
    }

    // ショートカットから開くか
    object saveData = SingletonBehaviour<LocalCache>.Instance.Get(EpisodeList.SaveChacheKey);
    // A cached value of 1 under EpisodeList's key means the list was opened from the shortcut. The
    // key is reset to 0 right after reading, so the flag applies only once.
    bool isShortCut = false;
    if (saveData != null)
    {
      int saveValue = int.Parse(saveData + string.Empty);
      if (saveValue == 1)
      {
        isShortCut = true;
      }
    }
    SingletonBehaviour<LocalCache>.Instance.Add(EpisodeList.SaveChacheKey, 0);

    // Three ways in: shortcut mode with the quest, direct quest selection when questNo is
    // positive, and otherwise the list for the location.
    SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("EpisodeList");
    if (isShortCut)
    {
      EpisodeList.StartShortCut(questNo);
    }
    else if (questNo > 0)
    {
      EpisodeList.StartQuestSelect(locationNo, questNo);
    }
    else
    {
      EpisodeList.SetLocationNo(locationNo);
    }
  }

  /// <summary>
  /// エフェクト位置を再帰的に探す.
  /// </summary>
  private void findEffectPointRecursively(Transform _transform)
  {
    // Collects leaves only. A node with children counts as a group and is searched deeper, so
    // effect points may be nested at any depth.
    int childCount = _transform.childCount;
    if (childCount <= 0)
    {
      effectObjectlist.Add(_transform);
    }
    else
    {
      foreach (Transform child in _transform)
      {
        findEffectPointRecursively(child);
      }
    }
  }

  /// <summary>
  /// モブを再帰的に作成.
  /// </summary>
  private void createMobRecursively(Transform _transform)
  {
    // Leaves are mob markers named with one leading character, a number and an optional suffix
    // after an underscore: m34_2 becomes 34_2, then 34. Groups recurse. A missing master row skips
    // only that leaf. The entity is looked up again on every recursive call.
    MobBldgEntity mobBldgEntity = SingletonBehaviour<Master>.Instance.FindEntity<MobBldgEntity>();

    int childCount = _transform.childCount;
    if (childCount <= 0)
    {
      string numStr = _transform.name;

      // 前の何かの文字は飛ばす
      numStr = numStr.Substring(1, numStr.Length - 1);
      numStr = numStr.Split('_')[0];

      int mobBldgNo = int.Parse(numStr);
      MobBldgDetail mobBldgDetail = mobBldgEntity.Find(mobBldgNo);
      if (mobBldgDetail == null)
      {
        return;
      }

      MobBldg addMob = new MobBldg();
      addMob.Init("MobBldg", mapModelRoot);
      addMob.Create(mobBldgDetail, _transform.position);
      mobBldgList.Add(addMob);
    }
    else
    {
      foreach (Transform child in _transform)
      {
        createMobRecursively(child);
      }
    }
  }

  /// <summary>
  /// 動的オブジェクト更新.
  /// </summary>
  private void Update()
  {
    // Only buildings visible to the map camera get Update. The UI refreshers follow, and then the
    // day-change and back-key checks, either of which may raise an alert.
    float deltaTime = Time.deltaTime;

    Camera camera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
    Camera uiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;

    foreach (UniqueBldg uniqueBldg in uniqueBldgList)
    {
      if (uniqueBldg.Visible(camera) == false)
      {
        continue;
      }

      uniqueBldg.Update(camera, uiCamera, deltaTime);
    }

    foreach (MobBldg obj in mobBldgList)
    {
      if (obj.Visible(camera) == false)
      {
        continue;
      }

      obj.Update(camera, uiCamera, deltaTime);
    }

    updateBattlePoint(deltaTime);
    checkTitleName(deltaTime);
    updateMenusButton(deltaTime);
    updateFieldEffect(deltaTime);
    updateTutorial(deltaTime);
    updateForceEvent(deltaTime);
    updateButton(deltaTime);

    updateDayCrossing(deltaTime);   // デイクロスのチェック
    updateBackKey(deltaTime);       // バックキーの検知
  }

  /// <summary>
  /// 動的オブジェクト更新.
  /// </summary>
  private void LateUpdate()
  {
    // Unlike Update, every unique building runs LateUpdate without the visibility check.
    float deltaTime = Time.deltaTime;

    Camera camera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
    Camera uiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;

    foreach (UniqueBldg uniqueBldg in uniqueBldgList)
    {
      uniqueBldg.LateUpdate(camera, uiCamera, deltaTime);
    }
  }

  /// <summary>
  /// 強制動作リクエスト.
  /// </summary>
  private class ForceEventRequest
  {
    /// <summary>
    /// Pairs the next presentation with the overlay request that opened the area; each step passes
    /// that request on unchanged.
    /// </summary>
    public ForceEvent forceEvent = ForceEvent.None;
    public FieldMapOverlayRequest overlayRequest = null;
  }

  /// <summary>
  /// 強制動作タイプ.
  /// </summary>
  private enum ForceEvent
  {
    /// <summary>
    /// Order of the chain: NewestQuest, UnlockLocation, ShrineBattle, DayCross, FamePoint,
    /// TitleName, Sagawa. Each coroutine requests the next one through forceEventRequest.
    /// </summary>
    None = 0,
    NewestQuest,    // 最新クエストクリア演出
    UnlockLocation, // 新しくアンロックされたロケーションへの演出
    ShrineBattle,   // ネットバトル解放シーンへの演出
    DayCross,       // デイクロスメッセージ
    FamePoint,      // 名声値メッセージ
    TitleName,      // 称号メッセージ
    Sagawa,         // 依頼

  }

  /// <summary>
  /// おすぐちメニューの書き換え.
  /// </summary>
  private void updateButton(float _deltaTime)
  {
    // Runs one refresher per frame. Example with four entries: the index goes 1, 2, 3, 0, 1, so
    // each badge refreshes every fourth frame. After final clears the list, this returns early, so
    // the modulo never divides by zero.
    if (buttonUpdateList.Count <= 0)
    {
      return;
    }

    buttonUpdateIndex = (buttonUpdateIndex + 1) % buttonUpdateList.Count;

    UpdateButton updateFunc = buttonUpdateList[buttonUpdateIndex];

    updateFunc();
  }

  private void updateSagawaButton()
  {
    // The news badge simply follows the cached flag.
    bool flg = PlayerParameterCache.IsExistNewNews;
    sagawaButtonNew.SetActive(flg);
  }

  private void updatePresentButton()
  {
    // The count passes through getBatchCount, so 12345 gifts show 9999. With no gifts, the badge
    // is hidden.
    int presentNum = PlayerParameterCache.GiftNum;
    if (presentNum > 0)
    {
      presentNum = getBatchCount(presentNum);
      GameObjectExtensions.Extensions.FindChild(presentbuttonBatch, "Cnt").GetComponent<Text>().text = presentNum + string.Empty;
      presentbuttonBatch.SetActive(true);
    }
    else
    {
      presentbuttonBatch.SetActive(false);
    }
  }

  private void updatePvpButton()
  {
    // PvPキャンペーン更新
    bool flg = CampaignUtil.IsRunning(CampaignType.PvpMedalUP, ref resultList, campaignCache);
    // The Campaign badge shows while a PvpMedalUP campaign is running.
    pvpButtonCampaign.SetActive(flg);

    // 対人解放
    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
    {
      // After the tutorial ends, the button's interactable state follows
      // QuestCache.IsOpenPvPQuestNo, with child Images gray when disabled and white when enabled.
      // Each branch acts only when the state differs, so colors are not rewritten on every turn.
      if (QuestCache.IsOpenPvPQuestNo() == false && pvpButton.GetComponent<Button>().interactable == true)
      {
        pvpButton.GetComponent<Button>().interactable = false;
        foreach (Transform child in pvpButton.transform)
        {
          Image image = child.gameObject.GetComponent<Image>();
          if (image != null)
          {
            image.color = Color.gray;
          }
        }
      }
      else if (QuestCache.IsOpenPvPQuestNo() == true && pvpButton.GetComponent<Button>().interactable == false)
      {
        pvpButton.GetComponent<Button>().interactable = true;
        foreach (Transform child in pvpButton.transform)
        {
          Image image = child.gameObject.GetComponent<Image>();
          if (image != null)
          {
            image.color = Color.white;
          }
        }
      }
    }

  }
  
  private void updateEpisodeScButton()
  {
    // SCキャンペーン更新
    List<CampaignDetail> tmpList = new List<CampaignDetail>();
    // Fills tmpList with the running quest campaigns. The badge shows when any of them belongs to
    // an episode whose EpisodeKind is 1.
    CampaignUtil.IsQuestCampaignRunning(ref tmpList, campaignCache);
    EpisodeEntity episodeEntity = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>();

    bool flg = false;
    for (int i = 0; i < tmpList.Count; i++)
    {
      CampaignDetail campaign = tmpList[i];
      EpisodeDetail episodeDetail = episodeEntity.Find(campaign.EpisodeNo);
      if (episodeDetail.EpisodeKind == 1)
      {
        // ショートカットのエピソード
        flg = true;
        break;
      }
    }
    sCButtonCampaign.SetActive(flg);
  }

  /// <summary>
  /// フィールドエフェクトの更新.
  /// </summary>
  private void updateFieldEffect(float _deltaTime)
  {
    if (effectObjectlist.Count <= 0)
    {
      return;
    }

    // Countdown. On reaching zero, the next delay is drawn from 1 to 10 seconds and one random
    // point gets an effect. The int overload of Random.Range excludes its upper bound, so the
    // index stays inside the list.
    effectEntryTime -= _deltaTime;
    if (effectEntryTime <= 0)
    {
      effectEntryTime = Random.Range(1.0f, 10.0f);

      int index = Random.Range(0, effectObjectlist.Count);
      Transform point = effectObjectlist[index];

      // 前の何かの文字と後ろの番号は飛ばす
      string effectName = point.name;
      // Point names are one leading character, a type name, then an underscore and a number:
      // xName_3 gives Name, which FieldMapObjectCreator maps to an object type. The split is at
      // the last underscore, so type names may contain underscores themselves.
      effectName = effectName.Substring(1, effectName.Length - 1);
      effectName = effectName.Substring(0, effectName.LastIndexOf("_"));

      FieldMapObjectType effectType = SingletonBehaviour<FieldMapObjectCreator>.Instance.GetFieldMapObjectType(effectName);
      SingletonBehaviour<FieldMapEffectAgent>.Instance.Entry(effectType, point.localPosition);
    }
  }

  /// <summary>
  /// おすぐちメニューのボタンのアイコンのスライドの更新処理.
  /// </summary>
  private void updateMenusButton(float _deltaTime)
  {
    // Animates the menu buttons each frame: the shortcut button's height, the side buttons'
    // horizontal slide, the Menu offset and the banner. It returns early until LoadEnd has found
    // both side button groups.
    if (moveButtonLeft == null)
    {
      return;
    }
    if (moveButtonRight == null)
    {
      return;
    }

    // Speed in units per second for the shortcut button's vertical move. At 2000, the 450-unit
    // rise takes about 0.225 seconds.
    float setAddIconX = 2000;

    // While the EpisodeShortCut scene exists, the shortcut button rises to its resting Y plus 450;
    // otherwise it returns to the resting Y. Both directions clamp at the target so the button
    // never overshoots.
    if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeShortCut"))
    {
      // 左側ボタンが出てるのでちょっと内側に入れる
      float moveY = episodeSCButtonFirstY + 450;
      Vector3 tmp = episodeSCButton.transform.localPosition;
      if (tmp.y < moveY)
      {
        tmp.y += setAddIconX * _deltaTime;
        if (tmp.y >= moveY)
        {
          tmp.y = moveY;
        }
      }
      episodeSCButton.transform.localPosition = tmp;
    }
    else
    {
      // 左側がないのでもとの位置へ
      float moveY = episodeSCButtonFirstY;
      Vector3 tmp = episodeSCButton.transform.localPosition;
      if (tmp.y > moveY)
      {
        tmp.y -= setAddIconX * _deltaTime;
        if (tmp.y <= moveY)
        {
          tmp.y = moveY;
        }
      }
      episodeSCButton.transform.localPosition = tmp;
    }

    // addIconX moves 1000 units per second toward 120 while scrolling and toward 0 otherwise. At
    // 60 frames per second each step is about 16.7, so a full slide takes about 0.12 seconds.
    // isIconMoveFlg clears at either limit, letting IsScrollFlg accept the next value.
    if (isScrollFlg)
    {
      if (addIconX < 120)
      {
        addIconX += _deltaTime * 1000;
        if (addIconX >= 120)
        {
          isIconMoveFlg = false;

          addIconX = 120;
        }
      }
      else
      {
        isIconMoveFlg = false;
      }
    }
    else
    {
      if (addIconX > 0)
      {
        addIconX -= _deltaTime * 1000;
        if (addIconX <= 0)
        {
          isIconMoveFlg = false;

          addIconX = 0;
        }
      }
      else
      {
        isIconMoveFlg = false;
      }
    }

    // Left buttons move left and right buttons move right by the same offset, the Menu by 1.5
    // times it and the banner left by 2.5 times it: at the full 120, that is 180 and -300.
    setIconX(moveButtonLeft, -(0 + addIconX));
    setIconX(moveButtonRight, 0 + addIconX);
    Menu.SetSlideX(addIconX * 1.5f);

    // The shortcut button's x follows the slide only while the EpisodeShortCut scene is absent;
    // otherwise it is held at -5.
    if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeShortCut"))
    {
      // 左側がないので有効にする
      setIconX(episodeSCButton, -5 + addIconX);
    }
    else
    {
      // 左側があるのでボタンを戻す
      setIconX(episodeSCButton, -5);
    }

    if (bannerSCButton != null)
    {
      setIconX(bannerSCButton, -(0 + 2.5f * addIconX));
      // The banner's texts are hidden by zero scale while scrolling and restored at full scale
      // otherwise.
      if (isScrollFlg)
      {
        sBannerNew.transform.localScale = Vector3.zero;
        sBannerDate.transform.localScale = Vector3.zero;
      }
      else
      {
        sBannerNew.transform.localScale = Vector3.one;
        sBannerDate.transform.localScale = Vector3.one;
      }
    }
  }
  /// <summary>
  /// Changes only the x of anchoredPosition; null objects are ignored.
  /// </summary>
  void setIconX(GameObject obj, float x)
  {
    if (obj == null)
    {
      return;
    }

    Vector2 pos = obj.GetComponent<RectTransform>().anchoredPosition;
    pos.x = x;
    obj.GetComponent<RectTransform>().anchoredPosition = pos;
  }

  /// <summary>
  /// 日付変更判定（強制リロード）.
  /// </summary>
  private bool isDayCrossing(System.DateTime _beforeTime, System.DateTime _afterTime)
  {
    // Always false until the tutorial reaches END. Otherwise it is true when _beforeTime is
    // earlier than midnight at the start of _afterTime's day: before at 23:50 and after at 00:10
    // the next day gives true, while two times on the same day give false.
    bool tmpRet = false;

    // チュートリアル時は日付変更チェックしない
    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false)
    {
      return tmpRet;
    }

    string timeStr = _afterTime.ToString("yyyy-MM-dd") + " 00:00:00";
    System.DateTime todayZeroTime = System.DateTime.ParseExact(timeStr, "yyyy-MM-dd HH:mm:ss", null);
    if (_beforeTime < todayZeroTime)
    {
      tmpRet = true;
    }

    return tmpRet;
  }

  /// <summary>
  /// checkStartDayCrossing gates updateDayCrossing and is cleared while a day-change reload is in
  /// flight; checkBackKey gates updateBackKey. updateSagawa sets both at the end of the
  /// presentation chain.
  /// </summary>
  bool checkStartDayCrossing = false;
  bool checkBackKey = false;
  /// <summary>
  /// 日付変更判定（強制リロード）.
  /// </summary>
  private void updateDayCrossing(float _deltaTime)
  {
    // Runs only when no EpisodeList or SetTeam scene is open, the tutorial has ended, the MOUI
    // scene exists with its Menu closed, no alert is showing and the map is not scrolling. A
    // missing MOUI scene also blocks the check.
    if (checkStartDayCrossing == false)
    {
      return;
    }

    // エピソードオープン中は無効
    GameObject objEpisode = SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList");
    if (objEpisode != null && !objEpisode.Equals(null))
    {
      return;
    }

    // チームセット画面表示中も動かさない
    GameObject setTeam = SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam");
    if (setTeam != null && !setTeam.Equals(null))
    {
      return;
    }

    // チュートリアル中は無効
    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false)
    {
      return;
    }

    // メニュー表示時は止める
    GameObject check = SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI");
    if (check == null || check.Equals(null))
    {
      return;
    }
    Menu menu = check.GetComponent<Menu>();
    if (menu != null && menu.IsOpen())
    {
      return;
    }

    // 通知出てるときは出さない
    if (CommonAlert.CheckEnable() == true)
    {
      return;
    }

    // マップがスクロール中はしない
    bool tmpIsStop = SingletonBehaviour<MapTouchAgent>.Instance.IsStop();
    if (tmpIsStop)
    {
      return;
    }

    // Compares the time user data was last fetched with server time. On a crossing, touch is
    // locked under DayCross and an alert is shown whose callback reloads user data; while that
    // alert is up, CommonAlert.CheckEnable keeps this method from showing it again.
    System.DateTime getUserTime = GetUserDataTime.Time;
    System.DateTime nowTime = ServerTime.GetDateTime;
    // 日付が変わっているか確認
    if (isDayCrossing(getUserTime, nowTime) == false)
    {
      return;
    }

    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("DayCross");
    string info = LocalizedString.Get("DayCross");
    CommonAlert.Show(info, CommonAlert.CA_YES, dayCrossCallBack);
  }

  /// <summary>
  /// バックキーの検知.
  /// </summary>
  private void updateBackKey(float _deltaTime)
  {
    // Offers a return to the title when the back key is pressed. It waits for the flag set at the
    // end of the presentation chain, and is blocked while an alert is up or the map scrolls.
    if (checkBackKey == false)
    {
      return;
    }

    // 通知出てるときは出さない
    if (CommonAlert.CheckEnable() == true)
    {
      return;
    }

    // マップがスクロール中はしない
    bool tmpIsStop = SingletonBehaviour<MapTouchAgent>.Instance.IsStop();
    if (tmpIsStop)
    {
      return;
    }

    bool isBackPressed = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject);
    if (isBackPressed == false)
    {
      return;
    }

    // The prompt is skipped while an object named Tips(Clone) exists. Confirming calls
    // OnTapBackKey, which loads the Title scene with no start option.
    GameObject tipsObject = GameObject.Find("Tips(Clone)");
    if (tipsObject == null)
    {
      string text = LocalizedString.Get("backTitle");
      string yesText = LocalizedString.Get("backTitleYes");
      string noText = LocalizedString.Get("backTitleNo");
      CommonAlert.Show(text, CommonAlert.CA_YESNO, OnTapBackKey, null, null, yesText, noText);
    }
  }

  /// <summary>
  /// BP表示の更新.
  /// </summary>
  private void updateBattlePoint(float _deltaTime)
  {
    // 現在BP
    int tmpBattlePnt = PlayerParameterCache.GetDisplayBattlePnt();

    // 最大保有BP
    int tmpBPMax = PlayerParameterCache.GetBattleMax();

    // At or above the maximum, both timer images are hidden. Below it, the remaining seconds are
    // shown as minutes and two-digit seconds.
    if (tmpBattlePnt >= tmpBPMax)
    {
      m_timerImage.SetActive(false);
    }
    else
    {
      // 残り時間（秒）の表示
      int tmpSecond = PlayerParameterCache.GetRemainSecBattleTime();
      // Example: 125 seconds gives 2 and 5, displayed as 2:05.
      int tmpMin = tmpSecond / 60;
      int tmpSec = tmpSecond % 60;

      m_timerImage.SetActive(true);
      string tmpPvPPointTimer = tmpMin + ":" + tmpSec.ToString("00");
      m_battlePointTime.GetComponent<Text>().text = tmpPvPPointTimer;
    }

    if (tmpBattlePnt >= tmpBPMax)
    {
      m_battlePointTimerImage.SetActive(false);
    }
    else
    {
      m_battlePointTimerImage.SetActive(true);
    }

    // The three icons fill in order by BP count: 0 shows none, 2 shows icons 1 and 2, and 3 or
    // more shows all three.
    if (tmpBattlePnt <= 0)
    {
      mIcon1ImageON.SetActive(false);
    }
    else
    {
      mIcon1ImageON.SetActive(true);
    }
    if (tmpBattlePnt <= 1)
    {
      mIcon2ImageON.SetActive(false);
    }
    else
    {
      mIcon2ImageON.SetActive(true);
    }
    if (tmpBattlePnt <= 2)
    {
      mIcon3ImageON.SetActive(false);
    }
    else
    {
      mIcon3ImageON.SetActive(true);
    }
  }

  /// <summary>
  /// 称号名チェック.
  /// </summary>
  private void checkTitleName(float _deltaTime)
  {
    // Refreshes the title text every frame, so a title gained elsewhere appears without reloading
    // the area.
    ChangeTitleName();
  }

  /// <summary>
  /// 日付変更メッセージの表示コールバック.
  /// </summary>
  private void dayCrossCallBack()
  {
    // Stops further day-change checks before requesting fresh user data; getUserCallBack turns the
    // check back on.
    checkStartDayCrossing = false;
    GameRequest.User.GetUserData(getUserCallBack);
  }

  /// <summary>
  /// データ取得リトライ.
  /// </summary>
  private void dayCrossRetry()
  {
    // Same request as dayCrossCallBack, but marked as a retry and without clearing the check flag
    // again.
    bool isRetry = true;
    GameRequest.User.GetUserData(getUserCallBack, null, 0, isRetry);
  }

  /// <summary>
  /// データ更新コールバック.
  /// </summary>
  private void getUserCallBack(RequestParameter _parameter)
  {
    // Releases the DayCross touch lock and resumes checking whatever the result. A forced move
    // ends handling at once. On success, startWipe runs under its own touch lock.
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("DayCross");
    checkStartDayCrossing = true;

    if (GameRequest.AppRequestHandling.IsForceMoving(_parameter))
    {
      return;
    }

    if (_parameter.IsFailed == true)
    {
      // 通知が出てるならそれを消してもう一度出す
      if (alertName.Length > 0)
      {
        GameObject check = GameObject.Find(alertName);
        DestroyObject(check);
      }

      // On the next failure, GameObject.Find looks up an object by this stored name and destroys
      // what it finds before a new alert is shown.
      alertName = "CallBackAlert" + Time.realtimeSinceStartup;

      // リトライすることができるならリトライさせる
      if (_parameter.EnableRetry == true)
      {
        // 通知が出てる間はエラーの通知が出るとわけがわからなくなっちゃうので更新処理を一時停止する
        checkStartDayCrossing = false;

        // Retryable errors offer retry or give up and pause checking while the alert is up. Other
        // errors offer only give up, which goes to Title.
        string text = LocalizedString.Get("errorMessageRetry");
        text = string.Format(text, _parameter.UserError);
        CommonAlert.Show(text, CommonAlert.CA_YESNO, dayCrossRetry, getUserFailed);
      }
      else
      {
        CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, getUserFailed);
      }

      return;
    }

    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("startWipe");
    StartCoroutine("startWipe");
  }

  /// <summary>
  /// データ取得失敗.
  /// </summary>
  private void getUserFailed()
  {
    // Reuses a loaded Title scene or loads one, then sets it to start with Authorize.
    GameObject titleGameobject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Title");
    if (titleGameobject == null)
    {
      titleGameobject = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
    }

    Title title = titleGameobject.GetComponent<Title>();
    title.Option = Title.StartOption.Authorize;
  }

  /// <summary>
  /// ワイプ開始.
  /// </summary>
  private IEnumerator startWipe()
  {
    // One frame passes before the Tips overlay is looked up or loaded, and another before its
    // component is read.
    yield return null;

    // Tips開始Or確認
    GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
    if (tipsObject == null)
    {
      tipsObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
    }

    yield return null;

    Tips tips = tipsObject.GetComponent<Tips>();

    // Nothing proceeds until the Tips overlay reports closed, so the reload never starts
    // underneath it.
    while (tips.IsClosed() == false)
    {
      yield return null;
    }

    LoadIndicator.Instance.Show(true);
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("startWipe");
    Menu.OnClose();
    // Stamping the fetch time with server time makes isDayCrossing read false afterwards, so the
    // reload is not triggered again.
    GetUserDataTime.Time = ServerTime.GetDateTime;
    
    SingletonBehaviour<PFSceneManager>.Instance.LoadScene("DayCrossBlank");
  }

  /// <summary>
  /// チュートリアルの更新.
  /// </summary>
  private void updateTutorial(float _deltaTime)
  {
    // Skipped while EpisodeList or SetTeam is open, or while MOUI is missing or its Menu is open.
    // Otherwise it finds the target, rebuilds the finger when the target object differs from last
    // frame, and returns without positioning when there is no target.
    GameObject objEpisode = SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList");
    if (objEpisode != null && !objEpisode.Equals(null))
    {
      return;
    }

    // チームセット画面表示中も動かさない
    GameObject setTeam = SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam");
    if (setTeam != null && !setTeam.Equals(null))
    {
      return;
    }

    // メニュー表示時は止める
    GameObject check = SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI");
    if (check == null || check.Equals(null))
    {
      return;
    }
    Menu menu = check.GetComponent<Menu>();
    if (menu != null && menu.IsOpen())
    {
      return;
    }

    GameObject target = getTutorialTarget();

    if (tutorialTargt != target)
    {
      createTutorial(target);
    }

    tutorialTargt = target;

    if (tutorialTargt == null)
    {
      return;
    }

    Camera mapCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
    Camera uiCamera = PRIROVEL.Engine.SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;

    Vector3 from = mapCamera.WorldToScreenPoint(tutorialTargt.transform.position);
    Vector3 fromWorld = uiCamera.ScreenToWorldPoint(from);
    fromWorld.z = -10;

    // The finger image's destination is TargetAt projected into UI space; both ends use z -10.
    Vector3 at = mapCamera.WorldToScreenPoint(TargetAt);
    Vector3 atWorld = uiCamera.ScreenToWorldPoint(at);
    atWorld.z = -10;

    // Eases toward the destination by closing 7% of the remaining gap per frame: 0, 0.07, 0.135,
    // 0.196 and so on. It passes 0.95 after about 42 frames and restarts from 0, so the finger
    // image repeatedly slides from the target toward TargetAt.
    if (tutorialAnimeRate >= 0.95f)
    {
      tutorialAnimeRate = 0;
    }
    else
    {
      // 徐々に目的地に
      tutorialAnimeRate = tutorialAnimeRate + 0.07f * (1.0f - tutorialAnimeRate);
    }

    // Step-specific handling uses the raw step values 200, 350 and 400, and requires
    // IsTutorialStep to agree with the cached step.
    int currentTutorialStep = PlayerParameterCache.GetStep();
    bool isTutorialFlg = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep((TutorialStep)currentTutorialStep);
    if (isTutorialFlg && currentTutorialStep == 200)
    {
      // 画面外に行くと指アニメのみ表示
      Vector3 po = mapCamera.WorldToViewportPoint(target.transform.position);
      // At step 200, the target counts as on screen when its viewport position lies inside 10%
      // margins on every side. On screen, only the finger animation shows; off screen, only the
      // finger image. flag1 and flag3 hold the previous active states, and if either changes, the
      // slide restarts from 0.
      bool isMapTouchArea = false;
      if (po.x < 0.1f || po.x > 0.9f || po.y < 0.1f || po.y > 0.9f)
      {
        isMapTouchArea = false;
      }
      else
      {
        isMapTouchArea = true;
      }

      // 何かのマーキングするためにactivaな状態の取得
      bool flag1 = false;
      bool flag3 = false;
      if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
      {
        flag1 = SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.activeSelf;
      }
      if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
      {
        flag3 = SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.activeSelf;
      }
      // タップ対象がマップタップエリア内にいるか判定
      if(isMapTouchArea == true)
      {
        // 中にいる
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(true);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(false);
        }
      }
      else
      {
        // 外にいる
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(false);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(true);
        }
      }
      // 何かのマーキング用に状態取得
      bool flag2 = false;
      if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null && flag1 != SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.activeSelf)
      {
        flag2 = true;
      }
      if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null && flag3 != SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.activeSelf)
      {
        flag2 = true;
      }

      if (flag2 == true)
      {
        tutorialAnimeRate = 0;
      }
    }
    else if (isTutorialFlg && currentTutorialStep == 350)
    {
      // At steps 350 and 400, touch is locked and both fingers are hidden until the tutorial demo
      // ends. After that, the demo-end flag keeps this branch released, the animation is shown,
      // and the destination is shifted by IconOffset.
      if (SingletonBehaviour<Tutorial>.Instance.IsEndDemo() == false && tutorialPresentDemoEnd == false)
      {
        SingletonBehaviour<MapTouchAgent>.Instance.Invalid("FieldMapAreaTutorialPresent");
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(false);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(false);
        }
      }
      else
      {
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("FieldMapAreaTutorialPresent");
        tutorialPresentDemoEnd = true;
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(true);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(false);
        }
      }
      atWorld += IconOffset;
    }
    else if (isTutorialFlg && currentTutorialStep == 400)
    {
      if (SingletonBehaviour<Tutorial>.Instance.IsEndDemo() == false && tutorialBattleDemoEnd == false)
      {
        SingletonBehaviour<MapTouchAgent>.Instance.Invalid("FieldMapAreaTutorialthirdbattle");
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(false);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(false);
        }
      }
      else
      {
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("FieldMapAreaTutorialthirdbattle");
        tutorialBattleDemoEnd = true;
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerAnime().gameObject.SetActive(true);
        }
        if (SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage() != null)
        {
          SingletonBehaviour<Tutorial>.Instance.GetTapFingerImage().gameObject.SetActive(false);
        }
      }
      atWorld += IconOffset;
    }

    // The image moves along the line from the target to the destination by tutorialAnimeRate,
    // while the animation stays on the target.
    Vector3 pos = tutorialAnimeRate * (atWorld - fromWorld) + fromWorld;

    SingletonBehaviour<Tutorial>.Instance.SetPositionFingerImage(pos);

    SingletonBehaviour<Tutorial>.Instance.SetPositionFingerAnime(fromWorld);
  }

  /// <summary>
  /// 強制演出の更新.
  /// </summary>
  private void updateForceEvent(float _deltaTime)
  {
    // Maps the pending event to its coroutine by name, starts it with the stored request and
    // clears the field. The running coroutine queues the next event, so steps never overlap. None
    // leaves the name empty, and nothing starts.
    if (forceEvent == null)
    {
      return;
    }

    string nextUpdateName = string.Empty;
    switch (forceEvent.forceEvent)
    {
      case ForceEvent.NewestQuest:
        nextUpdateName = "updateNewestQuest";
        break;

      case ForceEvent.UnlockLocation:
        nextUpdateName = "updateUnlockLoction";
        break;

      case ForceEvent.ShrineBattle:
        nextUpdateName = "updateShrineBattle";
        break;

      case ForceEvent.DayCross:
        nextUpdateName = "updateDayCross";
        break;

      case ForceEvent.FamePoint:
        nextUpdateName = "updateFamePoint";
        break;

      case ForceEvent.TitleName:
        nextUpdateName = "updateTitleName";
        break;

      case ForceEvent.Sagawa:
        nextUpdateName = "updateSagawa";
        break;
    }

    if (nextUpdateName.Length > 0)
    {
      // 次の強制演出へ
      StartCoroutine(nextUpdateName, forceEvent.overlayRequest);
    }

    forceEvent = null;
  }

  /// <summary>
  /// おぐすちメニューのアップデート.
  /// </summary>
  private IEnumerator updateSagawa(FieldMapOverlayRequest _request)
  {
    //アップデートの際一つでもアサーションが起こるとボタンが押せなくなるため処理を分散
    yield return null;

    // 依頼
    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    // Last step, with no further event requested. When there is new news after the tutorial, it
    // opens NewsFrame, or closes an already open one; otherwise it moves the player to the
    // requested location with an arrival callback.
    bool isExistNewNews = PlayerParameterCache.IsExistNewNews;

    // チュートリアル中は演出を出さない
    if (isExistNewNews && isTutorial == false)
    {
      GameObject NewsFrame = SingletonBehaviour<PFSceneManager>.Instance.GetScene("NewsFrame");
      if (NewsFrame == null)
      {
        SoundManager.Play("SE_079");
        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("NewsFrame");
        News.CurrentMode = News.Mode.News;

        // 戦闘から戻ってきた時にtipsとcrowsが両方出ているので、
        // tipsを片付けてcrowsが上がりきったら両方削除する
        GameObject tipsObject = GameObject.Find("TipsFromPvpResult");
        GameObject crowsObject = GameObject.Find("crows");
        // Both objects must exist. Tips finishes now, and WaitTipsCrowsOpen destroys both once the
        // crow wipe reaches step 3.
        if (tipsObject != null && crowsObject != null)
        {
          var tips = tipsObject.GetComponent<Tips>();
          var crows = crowsObject.GetComponent<CrowsWipe>();
          tips.Finish();
          LoadIndicator.Instance.Hide();
          StartCoroutine(WaitTipsCrowsOpen(tips, crows));
        }
      }
      else
      {
        News.OnClose();
      }
    }
    else
    {
      // クエスト選択を呼び出し
      Hashtable param = new Hashtable();
      param["locationNo"] = _request.locationNo;
      param["questNo"] = _request.questNo;
      param["func"] = null;

      Location location = SingletonBehaviour<LocationAgent>.Instance.Get(_request.locationNo);
      if (location != null)
      {
        FieldMapCharaBase.MoveEndDelegate tmpFunc = null;

        // クエストを演出する対象か
        if (_request.questNo != 0 && location.UnlockState != LocationUnlockState.Lock)
        {
          // The quest window opens on arrival only for a nonzero quest at an unlocked location; a
          // request's own arriveFunc takes precedence in either case.
          tmpFunc = openQuestWinddow;
        }

        if (_request.arriveFunc != null)
        {
          tmpFunc = _request.arriveFunc;
        }

        param["func"] = tmpFunc;

        Player player = SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer();
        // PlayerMoveEndFunc releases the Location lock taken just below when the player arrives.
        player.MoveRequest(_request.locationNo, location.RootObject.transform.localPosition, true, PlayerMoveEndFunc, param);

        SingletonBehaviour<MapTouchAgent>.Instance.Invalid("Location");
      }
    }

    // タイマー起動
    checkStartDayCrossing = true;       // デイクロスのチェック
    // From here on, the day-change and back-key checks run each frame.
    checkBackKey = true;        // バックキー許可

    yield return null;
  }

  /// <summary>
  /// Polls at the end of each frame until the crow wipe's step reaches 3, then destroys both
  /// objects.
  /// </summary>
  private IEnumerator WaitTipsCrowsOpen(Tips tips, CrowsWipe crows)
  {
    while (crows.GetStep() < 3)
    {
      yield return new WaitForEndOfFrame();
    }

    if (crows.GetStep() >= 3)
    {
      Destroy(crows.gameObject);
      Destroy(tips.gameObject);
    }
  }

  /// <summary>
  /// おすぐちメニュー書き換え.
  /// </summary>
  private IEnumerator updateNewestQuest(FieldMapOverlayRequest _request)
  {
    // Shows a next-episode alert when the main quests report clear and the newest quest differs
    // from the one saved at the last alert, outside the tutorial. During inheritance the alert is
    // skipped, but the quest number is still saved and the flag cleared, so the alert does not
    // appear later.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("updateNewestQuest");

    yield return null;

    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    int newestQuestNo = 0;
    bool isClear = QuestCache.IsMainAllClear(ref newestQuestNo);

    int saveQuestNo = 0;
    object saveQuestData = SingletonBehaviour<LocalCache>.Instance.Get(FieldMap.SaveClearQuestKey);
    if (saveQuestData != null)
    {
      saveQuestNo = int.Parse(saveQuestData + string.Empty);
    }

    // チュートリアル中は演出を出さない
    if (isClear == true && newestQuestNo != saveQuestNo && isTutorial == false)
    {
      bool isInheritance = IsInheritance(FieldMap.SaveinheritanceClearQuest);
      if (!isInheritance)
      {
        bool onTapYes = false;
        // The alert's callback sets a captured flag that the loop below polls once per frame, so
        // the coroutine waits for the tap.
        CommonAlert.Show(string.Empty, CommonAlert.CA_YES, () => { onTapYes = true; });

        // 通知にて次のエピソードに誘導
        CommonAlert.SetNextEpisode();

        while (onTapYes == false)
        {
          yield return null;
        }
      }

      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveClearQuestKey, newestQuestNo);
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveinheritanceClearQuest, false);
    }

    // 次の強制演出へ
    forceEventRequest(ForceEvent.UnlockLocation, _request);
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("updateNewestQuest");
  }

  /// <summary>
  /// アンロックされたロケーションを順番に演出し次のキャラを探しに行く処理を作る
  /// </summary>
  private IEnumerator updateUnlockLoction(FieldMapOverlayRequest _request)
  {
    // Presents newly unlocked areas and locations in this area, then either continues the chain or
    // hands off to an overlay move. Touch stays locked under unlockArea throughout.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("unlockArea");

    yield return null;

    FieldMapUnlockCache.UnlockAreaInfo unlockAreaInfo = SingletonBehaviour<FieldMapUnlockCache>.Instance.GetUnlockAreaInfo();
    FieldMapUnlockCache.UnlockLocationInfo unlockLocationInfo = SingletonBehaviour<FieldMapUnlockCache>.Instance.GetUnlockLocationInfo(areaNo);

    bool isInheritance = IsInheritance(FieldMap.SaveinheritanceUnlockLocation);
    // Inheritance marks every unlocked area, and every unlocked location in each area numbered
    // above 0, as already presented, yielding one frame per area, then moves on without showing
    // anything.
    if (isInheritance)
    {
      if (unlockAreaInfo != null && unlockAreaInfo.areaNoDic != null && unlockAreaInfo.areaNoDic.Count > 0)
      {
        foreach (int tmpAreaNo in unlockAreaInfo.areaNoDic.Keys)
        {
          // 引継ぎで値だけ入れておけば演出判定時に演出しないと判断する
          SingletonBehaviour<FieldMapUnlockCache>.Instance.SetArea(tmpAreaNo);
        }
      }

      List<AreaDetail> areaDetailList = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().FindCollection("areaNo > 0");
      for (int i = 0; i < areaDetailList.Count; i++)
      {
        yield return null;

        AreaDetail areaDetail = areaDetailList[i];
        FieldMapUnlockCache.UnlockLocationInfo locationInfo = SingletonBehaviour<FieldMapUnlockCache>.Instance.GetUnlockLocationInfo(areaDetail.AreaNo);
        if (locationInfo != null && locationInfo.UnlockDic != null && locationInfo.UnlockDic.Count > 0)
        {
          foreach (int locationNo in locationInfo.UnlockDic.Keys)
          {
            FieldMapUnlockCache.UnlockDetail unlockDetail = locationInfo.UnlockDic[locationNo];

            // 引継ぎで値だけ入れておけば演出判定時に演出しないと判断する
            SingletonBehaviour<FieldMapUnlockCache>.Instance.SetLocation(unlockDetail.locationNo);
          }
        }
      }

      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveinheritanceUnlockLocation, false);
      forceEventRequest(ForceEvent.ShrineBattle, _request);
      SingletonBehaviour<MapTouchAgent>.Instance.Valid("unlockArea");
    }
    else if (unlockAreaInfo != null || unlockLocationInfo != null)
    {
      // beforeEffectInfo keeps the position from before the presentation unless it already holds
      // one; it is the return point when no follow-up move exists.
      FieldMapUnlockCache.EffectInfo beforeEffectInfo = SingletonBehaviour<FieldMapUnlockCache>.Instance.BeforeEffectInfo;
      if (beforeEffectInfo.Valid() == false)
      {
        beforeEffectInfo.Set(_request.areaNo, _request.locationNo, _request.questNo);
      }

      // ちょっと待つ
      float startWait = 0.5f;
      // A half-second pause before the first alert.
      yield return new WaitForSeconds(startWait);

      // エリア演出
      if (unlockAreaInfo != null && unlockAreaInfo.areaNoDic != null && unlockAreaInfo.areaNoDic.Count > 0)
      {
        bool clickOk = false;
        string title = LocalizedString.Get("UnlockAreaTitle");
        string body = string.Empty;

        // cnt counts every key, including skipped ones, so a newline follows each name except
        // after the last key: areas A and B give <A>, a newline, then <B>.
        int cnt = 0;
        foreach (int tmpAreaNo in unlockAreaInfo.areaNoDic.Keys)
        {
          cnt++;
          AreaDetail area = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().Find(tmpAreaNo);
          if (area == null)
          {
            continue;
          }

          body = body + "<" + area.Name + ">";

          // 余白を調整
          if (cnt < unlockAreaInfo.areaNoDic.Count)
          {
            body += "\n";
          }
        }

        // Title and names share one alert; SetMoveArea then switches that alert to offer an area
        // move.
        CommonAlert.Show(title + "\n" + body, CommonAlert.CA_YES, () => { clickOk = true; });

        // 通知でエリアが解放されていてエリア移動の通知ができる状態にしておく
        CommonAlert.SetMoveArea();

        // Waits for the tap before recording the areas as presented.
        while (clickOk == false)
        {
          yield return null;
        }

        // Each area is recorded only after the alert is confirmed.
        foreach (int tmpAreaNo in unlockAreaInfo.areaNoDic.Keys)
        {
          // コールバック内でキャッシュのデータを取るとそのままの値を参照してしまう
          // ので値をセットしておく
          SingletonBehaviour<FieldMapUnlockCache>.Instance.SetArea(tmpAreaNo);
        }
      }

      // ロケーション演出
      if (unlockLocationInfo != null && unlockLocationInfo.UnlockDic != null && unlockLocationInfo.UnlockDic.Count > 0)
      {
        // For each unlocked location in this area: scroll so the location lands on TargetAt, wait
        // a frame so the scroll has started before IsEnd is polled, then show the area and
        // location names and record the location once confirmed.
        foreach (int locationNo in unlockLocationInfo.UnlockDic.Keys)
        {
          FieldMapUnlockCache.UnlockDetail unlockDetail = unlockLocationInfo.UnlockDic[locationNo];
          Location location = SingletonBehaviour<LocationAgent>.Instance.Get(unlockDetail.locationNo);
          if (location == null)
          {
            continue;
          }

          // 演出ロケーションにスクロール
          mapScroller.Request(TargetAt - location.RootObject.transform.localPosition, 0.1f);

          // 1frame待ってからスクロール終了待ち
          yield return null;

          // Polled once per frame until the scroller reports that it has finished.
          while (!mapScroller.IsEnd())
          {
            yield return null;
          }

          // エリア情報取得
          LocationDetail locationDetail = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(unlockDetail.locationNo);
          if (locationDetail == null)
          {
            continue;
          }
          AreaDetail areaDetail = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().Find(locationDetail.AreaNo);
          if (areaDetail == null)
          {
            continue;
          }

          bool clickOk = false;
          string title = LocalizedString.Get("UnlockLocationTitle");
          string body = string.Empty;
          body = body + "<" + areaDetail.Name + ">：<" + locationDetail.Name + ">";

          // One alert per location, each waited on before the next scroll begins.
          CommonAlert.Show(title + "\n" + body, CommonAlert.CA_YES, () => { clickOk = true; });

          while (clickOk == false)
          {
            yield return null;
          }

          // コールバック内でキャッシュのデータを取るとそのままの値を参照してしまう
          // ので値をセットしておく
          SingletonBehaviour<FieldMapUnlockCache>.Instance.SetLocation(unlockDetail.locationNo);
        }
      }

      // ネットバトル解放の際に使われるエリアと対になるキャラの情報取得、無い時はnull
      FieldMapUnlockCache.EffectInfo effectInfo = SingletonBehaviour<FieldMapUnlockCache>.Instance.GetMoveEffectInfo(areaNo);
      // With no follow-up effect, the overlay moves back to the saved area and location with an
      // empty arrival callback, the saved info is cleared and the chain continues. With one, the
      // overlay moves to its area, location and quest, and this coroutine ends without requesting
      // the next event or releasing unlockArea.
      if (effectInfo == null)
      {
        // 演出で受け取った情報で動かずにマップオーバレイ上でのマップ・エリア・キャラ移動をする
        FieldMapOverlayRequest mapRequest = new FieldMapOverlayRequest();
        mapRequest.sceneName = MapOverlayController.OverlayName;
        mapRequest.areaNo = beforeEffectInfo.areaNo;
        mapRequest.locationNo = beforeEffectInfo.locationNo;
        mapRequest.arriveFunc = (_charaBase, _req) => { };//nullを入れると"Clover"に戻ってしまうので、空打ちで処理
        SingletonBehaviour<MapOverlayController>.Instance.Move(mapRequest);

        // 演出前の値をクリアしておく
        beforeEffectInfo.Clear();

        forceEventRequest(ForceEvent.ShrineBattle, _request);
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("unlockArea");
      }
      else
      {
        FieldMapOverlayRequest mapRequest = new FieldMapOverlayRequest();
        mapRequest.sceneName = MapOverlayController.OverlayName;
        mapRequest.areaNo = effectInfo.areaNo;
        mapRequest.locationNo = effectInfo.locationNo;
        mapRequest.questNo = effectInfo.questNo;
        SingletonBehaviour<MapOverlayController>.Instance.Move(mapRequest);
      }
    }
    else
    {
      forceEventRequest(ForceEvent.ShrineBattle, _request);
      SingletonBehaviour<MapTouchAgent>.Instance.Valid("unlockArea");
    }
  }

  /// <summary>
  /// おすぐちメニュー書き換え.
  /// </summary>
  private IEnumerator updateShrineBattle(FieldMapOverlayRequest _request)
  {
    // saw comes from LocalCache as a bool; inheritance forces it true and clears the inheritance
    // flag. The PvP unlock alert shows once, after the tutorial, when PvP is open and has not been
    // seen; saw is saved in every case.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("updateShrineBattle");

    yield return null;

    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    bool saw = false;
    object obj = SingletonBehaviour<LocalCache>.Instance.Get(FieldMap.SaveShrineBattleKey);
    if (obj != null)
    {
      saw = (bool)obj;
    }

    bool isInheritance = IsInheritance(FieldMap.SaveinheritanceShrineBattle);
    if (isInheritance)
    {
      saw = true;
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveinheritanceShrineBattle, false);
    }

    // チュートリアル中は演出を出さない
    if (isTutorial == false && QuestCache.IsOpenPvPQuestNo() == true && saw == false)
    {
      bool isClose = false;
      string info = LocalizedString.Get("UnlockShrineBattle");
      // The captured isClose flag is set by the alert's callback and polled below.
      CommonAlert.Show(info, CommonAlert.CA_YES, () => { isClose = true; });

      while (isClose == false)
      {
        yield return null;
      }

      saw = true;
    }

    SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveShrineBattleKey, saw);

    // 次の強制演出へ
    forceEventRequest(ForceEvent.DayCross, _request);
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("updateShrineBattle");
  }

  /// <summary>
  /// おすぐちメニュー書き換え.
  /// </summary>
  private IEnumerator updateDayCross(FieldMapOverlayRequest _request)
  {
    // When the day has changed after the tutorial, the alert's callback starts the reload through
    // dayCrossCallBack and the chain stops here; otherwise FamePoint follows. The touch lock is
    // released in both cases.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("updateDayCross");

    yield return null;

    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    System.DateTime getUserTime = GetUserDataTime.Time;
    System.DateTime nowTime = ServerTime.GetDateTime;
    if (isDayCrossing(getUserTime, nowTime) && isTutorial == false)
    {
      bool isClose = false;
      string info = LocalizedString.Get("DayCross");

      // The callback both ends the wait and starts the user data reload.
      CommonAlert.Show(info, CommonAlert.CA_YES, () => { isClose = true; dayCrossCallBack(); });

      while (isClose == false)
      {
        yield return null;
      }
    }
    else
    {
      // 次の強制演出へ
      forceEventRequest(ForceEvent.FamePoint, _request);
    }
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("updateDayCross");
  }

  /// <summary>
  /// おすぐちメニュー書き換え.
  /// </summary>
  private IEnumerator updateFamePoint(FieldMapOverlayRequest _request)
  {
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("updateFamePoint");

    yield return null;

    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    bool display = false;
    // The message is due when the last helper reward time is later than the time saved at the last
    // display, or when none is saved, and never during the tutorial. The saved text is written and
    // parsed in the same format.
    System.DateTime addTime = PlayerParameterCache.LastHelperRewardDataReceiveDate;
    string saveTime = SingletonBehaviour<LocalCache>.Instance.Get(FieldMap.SaveTitlePointKey) + string.Empty;
    if (saveTime.Length > 0)
    {
      System.DateTime time = System.DateTime.ParseExact(saveTime, "yyyy/MM/dd HH:mm:ss", null);

      // ここでチュートリアル中のサーバー時間を進める仕組みがない
      if (addTime > time)
      {
        display = true;
      }
    }
    else
    {
      display = true;
    }

    // チュートリアル中はアラートでないのだが、加算時点で
    // 手紙が追加されているので表示はしない
    if (isTutorial)
    {
      display = false;
    }

    if (display)
    {
      bool isInheritance = IsInheritance(FieldMap.SaveinheritanceFamePoint);
      // 名声値
      string homeHelperCnt = LocalizedString.Get("homeHelperCnt");
      string homeTitlePointGain = LocalizedString.Get("homeTitlePointGain");

      int cnt = 0;
      string areaPointStrig = string.Empty;

      AreaEntity areaEntity = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>();
      List<AreaDetail> areaDetaillist = areaEntity.FindCollection("areaNo > 0");

      // 表示しない部分を排除
      {
        // Areas without a fame gain are removed first, walking backwards so RemoveAt does not
        // shift unvisited entries. This lets the next loop put a newline after every line except
        // the last.
        for (int index = areaDetaillist.Count - 1; index >= 0; index--)
        {
          AreaDetail areaDetail = areaDetaillist[index];
          HelperRewardInfo rewardInfo = PlayerParameterCache.FindHelperRewardInfo(areaDetail.AreaNo);
          int famePoint = rewardInfo.AddFamePnt;
          if (famePoint <= 0)
          {
            areaDetaillist.RemoveAt(index);
          }
        }
      }

      // 名声値
      for (int index = 0; index < areaDetaillist.Count; index++)
      {
        AreaDetail areaDetail = areaDetaillist[index];
        HelperRewardInfo rewardInfo = PlayerParameterCache.FindHelperRewardInfo(areaDetail.AreaNo);
        int famePoint = rewardInfo.AddFamePnt;
        if (famePoint <= 0)
        {
          continue;
        }

        // cnt sums the rented leader counts of areas with a gain: areas with 3 and 2 give 5 in the
        // header.
        cnt += rewardInfo.RentedLeaderCnt;
        areaPointStrig += string.Format(homeTitlePointGain, areaDetail.Name, famePoint);

        if (index < areaDetaillist.Count - 1)
        {
          areaPointStrig += "\n";
        }
      }

      // During inheritance no alert shows, but the time is still saved below, so the same gain is
      // not shown later.
      if (isInheritance == false && areaPointStrig.Length > 0)
      {
        string message = string.Empty;
        message += string.Format(homeHelperCnt, cnt);
        message += "\n\n";
        message += areaPointStrig;

        bool isClose = false;
        SoundManager.Play("SE_089");
        CommonAlert.Show(message, CommonAlert.CA_YES, () => { isClose = true; });

        while (isClose == false)
        {
          yield return null;
        }
      }

      // 演出の日付を保存
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveTitlePointKey, addTime.ToString("yyyy/MM/dd HH:mm:ss"));
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveinheritanceFamePoint, false);
    }

    // 次の強制演出へ
    forceEventRequest(ForceEvent.TitleName, _request);

    SingletonBehaviour<MapTouchAgent>.Instance.Valid("updateFamePoint");
  }

  /// <summary>
  /// おすぐちメニュー書き換え.
  /// </summary>
  private IEnumerator updateTitleName(FieldMapOverlayRequest _request)
  {
    // Presents each title earned since the last presentation, area by area, and records the fame
    // points presented per area in LocalCache. During the tutorial nothing is presented, and the
    // inheritance flag is left as is.
    SingletonBehaviour<MapTouchAgent>.Instance.Invalid("updateTitleName");

    yield return null;

    bool isTutorial = SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false;
    // alreadyEffect is a list of Hashtables holding areaNo and famePt, one per area, with the fame
    // points of the last title presented there.
    System.Collections.IList alreadyEffect = SingletonBehaviour<LocalCache>.Instance.Get(FieldMap.UnlockTitleNameKey) as System.Collections.IList;
    if (alreadyEffect == null)
    {
      alreadyEffect = new List<Hashtable>();
    }

    AreaEntity areaEntity = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>();
    List<AreaDetail> areaDetailList = areaEntity.FindCollection("areaNo > 0");
    TitleEntity titleEntity = SingletonBehaviour<Master>.Instance.FindEntity<TitleEntity>();

    bool isInheritance = IsInheritance(FieldMap.SaveinheritanceTitleName);

    // チュートリアル中は演出を出さない
    if (isTutorial)
    {
      // Emptying the list skips every area, so the tutorial shows no title alerts.
      areaDetailList.Clear();
    }

    for (int index = 0; index < areaDetailList.Count; index++)
    {
      AreaDetail areaDetail = areaDetailList[index];
      AreaInfo areaInfo = PlayerParameterCache.FindAreaInfo(areaDetail.AreaNo);
      int titleNo = areaInfo.TitleNo;
      if (titleNo <= 0)
      {
        continue;
      }

      TitleDetail receiveDetail = titleEntity.Find(titleNo);
      if (receiveDetail == null)
      {
        continue;
      }

      // Finds this area's stored entry; an area with no entry counts as 0 fame points already
      // presented.
      int alreadyViewFamePt = 0;
      System.Collections.Hashtable removeTitleName = null;
      for (int tmpIndex = 0; tmpIndex < alreadyEffect.Count; tmpIndex++)
      {
        Hashtable tmp = new Hashtable(alreadyEffect[tmpIndex] as System.Collections.IDictionary);
        int areaNo = int.Parse(tmp["areaNo"] + string.Empty);
        if (areaNo != areaDetail.AreaNo)
        {
          continue;
        }

        if (tmp.ContainsKey("famePt"))
        {
          alreadyViewFamePt = int.Parse(tmp["famePt"] + string.Empty);
        }
        else
        {
          alreadyViewFamePt = 0;
        }

        removeTitleName = tmp;
        break;
      }

      // Nothing to show when the current title's fame points are not above those already
      // presented.
      if (receiveDetail.FamePt <= alreadyViewFamePt)
      {
        continue;
      }

      // The old entry is found again by comparing values, because each pass compared copies; it is
      // removed, and the new entry with the current fame points is added.
      if (removeTitleName != null)
      {
        for (int tmpIndex = 0; tmpIndex < alreadyEffect.Count; tmpIndex++)
        {
          Hashtable tmp = new Hashtable(alreadyEffect[tmpIndex] as System.Collections.IDictionary);
          int tmpAreaNo = int.Parse(tmp["areaNo"] + string.Empty);
          int tmpFamePt = 0;
          if (tmp.ContainsKey("famePt"))
          {
            tmpFamePt = int.Parse(tmp["famePt"] + string.Empty);
          }
          else
          {
            tmpFamePt = 0;
          }

          int removeAreaNo = int.Parse(removeTitleName["areaNo"] + string.Empty);
          int removeFamePt = 0;
          if (removeTitleName.ContainsKey("famePt"))
          {
            removeFamePt = int.Parse(removeTitleName["famePt"] + string.Empty);
          }
          else
          {
            removeFamePt = 0;
          }

          if (tmpAreaNo != removeAreaNo || tmpFamePt != removeFamePt)
          {
            continue;
          }

          alreadyEffect.RemoveAt(tmpIndex);
          break;
        }
      }

      Hashtable add = new Hashtable();
      add["areaNo"] = areaDetail.AreaNo;
      add["famePt"] = receiveDetail.FamePt;
      alreadyEffect.Add(add);

      // The list is saved before any alert shows, so an interruption does not present the same
      // titles again.
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.UnlockTitleNameKey, alreadyEffect);

      // 枯渇されているかどうかわからないので複数取ってくる
      int famePt = receiveDetail.FamePt;
      // Every title of this area with fame points above the stored value and up to the current one
      // is presented in TitleNo order: stored 100 and current 300 show titles with 100 < famePt <=
      // 300, so none is skipped when several were earned at once.
      List<TitleDetail> titleDetailList = titleEntity.FindCollection("areaNo == " + areaDetail.AreaNo + ", famePt > " + alreadyViewFamePt + ", famePt <=" + famePt);

      // ソート
      titleDetailList.Sort((TitleDetail a, TitleDetail b) => { return a.TitleNo - b.TitleNo; });

      for (int lIndex = 0; lIndex < titleDetailList.Count; lIndex++)
      {
        TitleDetail titleDetail = titleDetailList[lIndex];

        if (titleDetail == null)
        {
          continue;
        }

        // During inheritance the titles are recorded above but no alert shows.
        if (isInheritance == false)
        {
          bool isClose = false;

          SoundManager.Play("SE_089");
          CommonAlert.Show(string.Empty, CommonAlert.CA_YES, () => { isClose = true; });

          // 通知にて称号変更
          CommonAlert.SetTitleName(titleDetail.TitleNo);

          while (isClose == false)
          {
            yield return null;
          }
        }

      }
    }

    // The inheritance flag is cleared only after the tutorial, so inheritance still applies once
    // the tutorial ends.
    if (isTutorial == false)
    {
      SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveinheritanceTitleName, false);
    }

    // 次の強制演出へ
    forceEventRequest(ForceEvent.Sagawa, _request);
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("updateTitleName");
  }

  private GameObject mIcon1ImageON;
  private GameObject mIcon2ImageON;
  private GameObject mIcon3ImageON;

  #region 条件なし

  /// <summary>
  /// Set once the tutorial demo has ended at step 350 or 400, so later frames keep touch released
  /// without checking the demo again.
  /// </summary>
  private bool tutorialPresentDemoEnd = false;
  private bool tutorialBattleDemoEnd = false;


  private Text mTitleTextObj;


  #endregion

  #region ミッションデータ
  private static MissionCache.UpdateCacheDelegate adw;

  /// <summary>
  /// The achieved count is shown on the badge through getBatchCount and the badge is hidden at 0;
  /// the New badge follows HasNewMission. LoadEnd registers this method as MissionCache's update
  /// callback.
  /// </summary>
  void missionUpdateCallback()
  {
    int missonNum = MissionCache.GetAchieveCount();
    bool missionNewFlag = MissionCache.HasNewMission();

    if (missonNum > 0)
    {
      missionButtonBatch.SetActive(true);
      GameObjectExtensions.Extensions.FindChild(missionButtonBatch, "Cnt").GetComponent<Text>().text = getBatchCount(missonNum) + string.Empty;
    }
    else
    {
      missionButtonBatch.SetActive(false);
    }

    missionButtonNew.SetActive(missionNewFlag);
  }
  #endregion

  #region ボタンイベント(均一処理)
  /// <summary>
  /// 戻るボタン（おすぐちメニュー）
  /// </summary>
  public void OnClickBackButton(string _buttonName)
  {
    // ロック中
    if (isLockButton() == true)
    {
      return;
    }

    // Each menu button opens its scene additively when it is absent and otherwise calls the
    // scene's static OnClose, so a second tap closes it. isLockButton blocks taps while the map
    // scrolls after the tutorial.
    if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea"))
    {
      SoundManager.Play(MapOverlayController.SoundCursor);
      SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("MoveArea");
      MoveArea.SetArea(areaNo);
    }
    else
    {
      // 閉じるのが速い時用
      MoveArea.OnClose();
    }
  }

  /// <summary>
  /// 対戦ボタン押下時の処理（おすぐちメニュー）
  /// </summary>
  public void OnClickPvPButton(string _buttonName)
  {
    // ロック中
    if (isLockButton() == true)
    {
      return;
    }

    // Same open-or-close toggle, for the PvpTop scene.
    GameObject objPvPTop = SingletonBehaviour<PFSceneManager>.Instance.GetScene("PvpTop");
    if (!objPvPTop)
    {
      SoundManager.Play(MapOverlayController.SoundCursor);
      SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("PvpTop");
    }
    else
    {
      // 閉じるのが速い時用
      PvpTop.OnClose();
    }
   }

  /// <summary>
  /// 雑賀商店ボタン押下時の処理（おすぐちメニュー）
  /// 依頼画面を開く
  /// </summary>
  public void OnClickNewsButton(string _buttonName)
  {
    // ロック中
    if (isLockButton() == true)
    {
      return;
    }

    GameObject objNews = SingletonBehaviour<PFSceneManager>.Instance.GetScene("NewsFrame");
    if (!objNews)
    {
      // NewsFrame locks touch under its own key, and OnCloseNews releases it through the listener
      // added here.
      SingletonBehaviour<MapTouchAgent>.Instance.Invalid("NewsFrame");
      
      SoundManager.Play(MapOverlayController.SoundCursor);
      objNews = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("NewsFrame");
      News.CurrentMode = News.Mode.News;
      News.OnCloseEvent.AddListener(OnCloseNews);
    }
    else
    {
      // 閉じるのが速い時用
      News.OnClose();
    }
    
  }

  void OnCloseNews()
  {
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("NewsFrame");
  }

  /// <summary>
  /// 贈り物ボタン押下時の処理（おすぐちメニュー）
  /// </summary>
  public void OnClickGiftsButton(string _buttonName)
  {
    // ロック中
    if (isLockButton() == true)
    {
      return;
    }

    GameObject objGifts = SingletonBehaviour<PFSceneManager>.Instance.GetScene("GiftsFrame");
    if (!objGifts)
    {
      // Same lock pattern as NewsFrame, released by OnCloseGifts under the GiftsFrame key.
      SingletonBehaviour<MapTouchAgent>.Instance.Invalid("GiftsFrame");

      SoundManager.Play(MapOverlayController.SoundCursor);
      SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("GiftsFrame");
      Gifts.CurrentMode = Gifts.Mode.Gifts;
      Gifts.OnCloseEvent.AddListener(OnCloseGifts);
    }
    else
    {
      // 閉じるのが速い時用
      Gifts.OnClose();
    }
    
  }

  void OnCloseGifts()
  {
    SingletonBehaviour<MapTouchAgent>.Instance.Valid("GiftsFrame");
  }

  /// <summary>
  /// SC開くする.
  /// </summary>
  public void OnClickEpisodeShortCut()
  {
    // ロック中
    if (isLockButton() == true)
    {
      return;
    }

    // Unlike the other buttons, a tap while EpisodeList is open does nothing. The button's world
    // position becomes the list's first position.
    if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"))
    {
      SoundManager.Play(MapOverlayController.SoundCursor);
      SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("EpisodeList");
      EpisodeList.StartShortCut();
      Vector3 pos = episodeSCButton.transform.position;
      EpisodeList.SetFirstPos(pos);
    }
  }

  /// <summary>
  /// ボタンのロック判定.
  /// </summary>
  public bool isLockButton()
  {
    // チュートリアル中のみ
    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) == false)
    {
      // Before the tutorial ends, buttons are never locked. After it, they lock while
      // MapTouchAgent reports IsStop, which the day-change and back-key checks also treat as
      // scrolling.
      return false;
    }

    // スクロール時中なのでボタン押してもしょうがない
    if (PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance.IsStop())
    {
      return true;
    }

    return false;
  }

    /// <summary>
    /// ガチャへ移動する
    /// </summary>
    public void OnClickGacha()
    {
      // ロック中
      if (isLockButton() == true)
      {
        return;
      }

      // The cursor sound plays even when the scene is already open.
      SoundManager.Play(MapOverlayController.SoundCursor);

      if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("Gacha"))
      {
        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Gacha");
      }
    }

    /// <summary>
    /// ミッションシーンを開く.
    /// </summary>
    public void OnClickMission()
    {
      // ロック中
      if (isLockButton() == true)
      {
        return;
      }

      SoundManager.Play(MapOverlayController.SoundCursor);

      if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("Mission"))
      {
        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Mission");
      }
    }
  
  /// <summary>
  /// Clamps a badge count to 0 through 9999: 12345 becomes 9999 and -3 becomes 0.
  /// </summary>
  private int getBatchCount(int _cnt)
  {
    int ret = _cnt;
    if (ret > 9999)
    {
      ret = 9999;
    }
    else if (ret < 0)
    {
      ret = 0;
    }

    return ret;
  }

  #endregion

  /// <summary>
  /// Goes through the IsScrollFlg setter, so scroll changes that arrive during an icon slide are
  /// dropped.
  /// </summary>
  public void ScrollerDelegate(bool _isScroll, TouchInfo _touchInfo)
  {
    IsScrollFlg = _isScroll;
  }


  #region イベント後の書き戻し部分

  /// <summary>
  /// 引継ぎ中フラグの状態を返す
  /// </summary>
  private bool IsInheritance(string _key)
  {
    // A missing key means false. A stored value is turned into text and parsed as a bool, so it
    // must read True or False.
    bool isInheritance = false;
    object obj = SingletonBehaviour<LocalCache>.Instance.Get(_key);
    if (obj == null)
    {
      isInheritance = false;
    }
    else
    {
      isInheritance = bool.Parse(obj + string.Empty);
    }

    return isInheritance;
  }
  #endregion

  #region 差し込み部分

  /// <summary>
  /// BP display parts, looked up under moveButtonRight in LoadEnd and updated every frame by
  /// updateBattlePoint.
  /// </summary>
  private GameObject m_battlePointButton;
  private GameObject m_battlePointTimerImage;
  private GameObject m_battlePointTime;
  private GameObject m_timerImage;

  #endregion
}
