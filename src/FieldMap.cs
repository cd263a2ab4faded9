/*
 * Runs the field map scene. On start it plays background music and loads four sprite atlases under
 * one resource tag. Once all four have finished, it asks FieldMapObjectCreator for map, plate and
 * shadow objects and marks loading done. Move requests are kept as a single pending request, which
 * Update forwards to MapOverlayController only after loading ends, so a later request made before
 * then replaces an earlier one. Start-area requests take the location from the saved cache key or,
 * if nothing is saved, from FieldMapLocationInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class FieldMap : PFScene
{
    public class MoveRequestInfo
    {
        public string SceneName;
        public int    AreaNo;
        public int    LocationNo;
        public int    QuestNo;
        public FieldMapCharaBase.MoveEndDelegate ArriveFunc;
    }
    
    // リソースディレクトリ
    public static string ResourcesTagName = "FieldMap";

    // セーブ用キー
    public static string SaveChacheKey = "FieldMapSaveKey";          // 最後に移動した拠点No
    public static string UnlockTitleNameKey = "FieldMapUnlockTitleNameKey"; // 解放演出を行った冒険者称号の名前
    public static string SaveTitlePointKey = "FieldMapSaveTitlePointKey";
    public static string SaveClearQuestKey = "FieldMapSaveClearQuestKey";
    public static string SaveShrineBattleKey = "FieldMapSaveShrineBattleKey";
    
    public static string SaveinheritanceClearQuest = "FieldSaveinheritanceClearQuest";
    public static string SaveinheritanceUnlockLocation = "FieldMapSaveinheritanceUnlockLocation";   // 冒険していない拠点のLocationNo
    public static string SaveinheritanceShrineBattle = "FieldMapSaveinheritanceShrineBattle";    // 攻略していない神殿のLocationNo
    public static string SaveinheritanceFamePoint = "FieldMapSaveinheritanceFamePoint";// 現在周回数に対応する知名度
    public static string SaveinheritanceTitleName = "FieldMapSaveinheritanceTitleName";// 現在周回数を達成した時の冒険者称号 

    private MoveRequestInfo request = null;

    private bool  loadEnd  = false;
    private GameObject episodeSCButton;
    private float episodeSCButtonFirstY;
    private int   bgmHandle;
    /// <summary>
    /// Counts outstanding atlas loads; LoadEndDelegate continues only when it reaches zero.
    /// </summary>
    private int   loadCount = 0;

    /// シーン起動時呼び出し
    private void Start()
    {
        // しばらくロード待ちをする。
        loadEnd   = false;
        loadCount = 0;
        bgmHandle = SoundManager.Play("BGM_03", -1, 100, false, false);
        // One increment precedes each of the four LoadAllAsync calls, and each successful callback
        // subtracts one, so the fourth brings it to zero.
        loadCount++;

        // 建物情報
        string resourcesAreaName = "map_bldg_unique_atlas";
        ResourceManager.Instance.LoadAllAsync(resourcesAreaName, typeof(Sprite), ResourcesTagName, LoadEndDelegate, null);
        loadCount++;

        // 建物情報
        string resourcesAreaName2 = "map_bldg_mob_atlas";
        ResourceManager.Instance.LoadAllAsync(resourcesAreaName2, typeof(Sprite), ResourcesTagName, LoadEndDelegate, null);
        loadCount++;

        // 属性情報
        string resourcesAttributeName = "fieldmap_attribute";
        ResourceManager.Instance.LoadAllAsync(resourcesAttributeName, typeof(Sprite), ResourcesTagName, LoadEndDelegate, null);
        loadCount++;

        // エリア情報
        string resourcesAreaName3 = "fieldmap_area";
        ResourceManager.Instance.LoadAllAsync(resourcesAreaName3, typeof(Sprite), ResourcesTagName, LoadEndDelegate, null);

        // The location cache is built right away, without waiting for the loads; OnDestroy deletes
        // it.
        FieldMapLocationInfo.CreateCache();
    }

    /// ロード終了時呼び出し
    private void LoadEndDelegate(LoadParameter _param)
    {
        if (_param.IsFailed)
        {
            // A failed load sends the game to the Title scene without decrementing loadCount, so
            // loadEnd stays false and pending moves are never forwarded.
            DebugViewer.LogWarning("Load Failed:" + _param.FileName + ":" + _param.ErrorMessage);
            PFSceneManager.Instance.LoadScene("Title");
            return;
        }

        loadCount--;
        if (loadCount > 0)
        {
            return;
        }
        // シェーダ
        List<FieldMapObjectType> orderList = new List<FieldMapObjectType>();
        orderList.Add(FieldMapObjectType.Map3D_2);
        List<FieldMapObjectType> orderList2 = new List<FieldMapObjectType>();
        orderList2.Add(FieldMapObjectType.Map3D_3);
        FieldMapObjectCreator.Instance.Request(orderList, true, null, null);
        FieldMapObjectCreator.Instance.Request(orderList2, true, null, null);
        // プレート
        List<FieldMapObjectType> orderList3 = new List<FieldMapObjectType>();
        // 500 iterations add 1,000 objects, alternating plate and shadow, requested with false as
        // the second argument, unlike the two requests above.
        for ( int i = 0; i < 500; i++)
        {
            orderList3.Add(FieldMapObjectType.BldgPlate);
            orderList3.Add(FieldMapObjectType.BldgShadow);
        }
        FieldMapObjectCreator.Instance.Request(orderList3, false, null, null);

        // loadEnd is set as soon as the requests are issued; none of them has a completion
        // callback to wait on.
        loadEnd = true;
    }

    /// スタート地点に移動要求発行
    public void MoveRequestStartArea()
    {
        int areaNo = 0;
        int locationNo = 0;

        LocationEntity locationEntity  = Master.Instance.FindEntity<LocationEntity>();
        if (locationEntity == null)
        {
            return;
        }

        object currentLocationNo = LocalCache.Instance.Get(SaveChacheKey);

        if (currentLocationNo != null)
        {
            // The cached value is turned into text and then parsed, so a stored int and a numeric
            // string both work, while a non-numeric value makes int.Parse throw.
            locationNo = int.Parse("" + currentLocationNo);
        }
        else
        {
            locationNo = FieldMapLocationInfo.GetNextLocationNo(false);
        }

        // The area comes from the location's master record; an unknown location number ends the
        // call without a move.
        LocationDetail locationDetail = locationEntity.Find(locationNo);
        if (locationDetail == null)
        {
            return;
        }

        areaNo = locationDetail.AreaNo;
        MoveRequest(areaNo, locationNo, 0);
    }

    /// スタート地点に移動要求発行
    public void MoveRequestStartArea(FieldMapCharaBase.MoveEndDelegate _arriveFunc)
    {
        int areaNo = 0;
        int locationNo = 0;

        LocationEntity locationEntity = Master.Instance.FindEntity<LocationEntity>();
        if (locationEntity == null)
        {
            return;
        }

        object currentLocationNo = LocalCache.Instance.Get(SaveChacheKey);

        if (currentLocationNo != null)
        {
            locationNo = int.Parse("" + currentLocationNo);
        }
        else
        {
            locationNo = FieldMapLocationInfo.GetNextLocationNo(false);
        }

        LocationDetail locationDetail = locationEntity.Find(locationNo);
        if (locationDetail == null)
        {
            return;
        }

        areaNo = locationDetail.AreaNo;
        MoveRequest(areaNo, locationNo, 0, _arriveFunc);
    }

    /// 移動要求発行
    public void MoveRequest(int _areaNo, int _locationNo, int _questNo)
    {
        // Passes a null callback, so the stored ArriveFunc is null.
        MoveRequest(_areaNo, _locationNo, _questNo, (FieldMapCharaBase.MoveEndDelegate)null);
    }

    /// 移動要求発行
    public void MoveRequest(int _areaNo, int _locationNo, int _questNo, bool _enableArriveFunc)
    {
        // A no-op callback is passed, so the stored ArriveFunc is non-null.
        MoveRequest(_areaNo, _locationNo, _questNo, (charaBase, request) =>
            {
            });
    }

    /// 移動要求発行
    public void MoveRequest(int _areaNo, int _locationNo, int _questNo, FieldMapCharaBase.MoveEndDelegate _arriveFunc)
    {
        // チュートリアル中の場合、拠点固定
        if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE))
        {
            // While the tutorial is at SECOND_BATTLE the location is forced to a fixed number,
            // while the area and quest passed in are kept.
            _locationNo = 20007;
        }

        request = new MoveRequestInfo();
        request.SceneName  = MapOverlayController.OverlayName;
        request.AreaNo     = _areaNo;
        request.LocationNo = _locationNo;
        request.QuestNo    = _questNo;
        request.ArriveFunc = _arriveFunc;
    }

    /// プレイヤ変更要求
    public void ChangePlayerRequet()
    {
        // If the FieldMapArea scene isn't loaded, nothing happens; IsMovingPlayer reports false in
        // that case.
        GameObject obj = PFSceneManager.Instance.GetScene("FieldMapArea");
        if (obj != null)
        {
            FieldMapArea fieldMapArea = obj.GetComponent<FieldMapArea>();
            fieldMapArea.ActivePlayerChange();
        }
    }

    /// プレイヤの移動中判定
    public bool IsMovingPlayer()
    {
        bool isMoving = false;

        GameObject obj = PFSceneManager.Instance.GetScene("FieldMapArea");
        if (obj != null)
        {
            FieldMapArea fieldMapArea = obj.GetComponent<FieldMapArea>();
            isMoving = fieldMapArea.IsMovingActivePlayer();
        }

        return isMoving;
    }

    /// シーン破棄時呼び出し
    public void OnDestroy()
    {
        // Music, the location cache and the texture cache are released unconditionally, while
        // tagged resources are unloaded only if ResourceManager still exists.
        SoundManager.Stop(bgmHandle, -1);

        FieldMapLocationInfo.DeleteCache();

        if (ResourceManager.Instance != null)
        {
            ResourceManager.Instance.Unload(ResourcesTagName);
        }
        TextureCache.UnloadAll();
    }

    /// 毎フレーム呼び出し
    private void Update()
    {
        // ロード中は処理しない
        if (loadEnd == false)
        {
            return;
        }

        // 移動要求発行
        if (request != null)
        {
            // The pending request is copied and cleared before Move is called, so it is sent at
            // most once; if no MapOverlayController exists, it is dropped.
            FieldMapOverlayRequest rn = new FieldMapOverlayRequest();
            rn.assignData = null;
            rn.sceneName  = request.SceneName;
            rn.areaNo     = request.AreaNo;
            rn.locationNo = request.LocationNo;
            rn.questNo    = request.QuestNo;
            rn.arriveFunc = request.ArriveFunc;
            request = null;

            if (MapOverlayController.Instance != null)
            {
                MapOverlayController.Instance.Move(rn);
            }
        }
    }
}
