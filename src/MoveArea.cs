/*
 * Runs the area-selection screen over the field map. Start lists every city that has at least one
 * non-locked location, builds a page indicator, and fills one or two cityObject panels. Each panel
 * loads its map sprite asynchronously and places an areaObject icon for each of its areas. Update
 * first grows the map from scale 0 to 1, then watches for a tapped area, which requests a map move
 * through MapOverlayController and closes the scene. With two or more cities the panels swap roles
 * as the user drags sideways, and updateScroll refills the hidden panel with the neighbouring
 * city.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class MoveArea : PFScene
{
  //-----------------------------------------------------------------
  //==============================================================================
  // ENUM
  //==============================================================================
  private enum MOVEAREA_STEP {
    //! 初期化
    INIT = 0,

    //! 拡縮
    SCALE,

    //! 通常
    UPDATE,
  }

  //ボタンを押したとき用のフラグ：1フレーム立たせるだけ用
  private static bool m_CloseFlg = false;
  /// <summary>
  /// Area the player is currently in, static so SetArea can fill it before Start runs; Start closes
  /// the screen when it is 0, and this area gets its own window sprites and cannot be picked.
  /// </summary>
  private static int m_nowArea = 0;
  public static void SetArea(int area) { m_nowArea = area; }
  /// <summary>
  /// Only raises the flag; the close itself happens in Update once the step has reached UPDATE, and
  /// onClose clears the flag again.
  /// </summary>
  public static void OnClose(){ m_CloseFlg = true; }

  private MOVEAREA_STEP m_step;

  //戻る予約用
  private bool m_IsBack;

  //TOUCHIMAGE
  private GameObject m_moveAreaImage;

  /// <summary>
  /// Holds one panel when only one city is open, otherwise two panels that alternate between being
  /// the shown one and the off-screen neighbour.
  /// </summary>
  private List<cityObject> m_ctyObjectList;

  /// <summary>
  /// Numbers of the open cities in master order, built by setOpenCityNum; the page indicator icons
  /// use the same indices.
  /// </summary>
  private List<int> m_cityNoList;
  /// <summary>
  /// m_selectCityNoIndex points into m_cityNoList at the shown city, and m_selectCityObjectIndex
  /// points into m_ctyObjectList at the panel showing it; updateScroll changes both when a slide
  /// completes.
  /// </summary>
  private int m_selectCityNoIndex;
  private int m_selectCityObjectIndex;

  /// <summary>
  /// One city page: a CityImage prefab holding the map sprite, the city name and one icon per area,
  /// plus counters for the sprite loads it started and the callbacks it received.
  /// </summary>
  public class cityObject{

    //街
    private GameObject m_ctyImage;

    //表示用街インデックス
    public int CityNoIndex{
      get { return m_cityNoIndex; }
      set { m_cityNoIndex = value; }
    }
    private int m_cityNoIndex;
    
    //街
    public int CityNo{
      get { return m_cityNo; }
      set { m_cityNo = value; }
    }
    private int m_cityNo;
    
    private List<areaObject> m_areaObjectList;

    //読み込み数
    public int LoadCntMax{
      get { return m_loadCntMax; }
      set { m_loadCntMax = value; }
    }
    /// <summary>
    /// m_loadCntMax counts loads started by SetParam and m_loadCnt counts callbacks, failed ones
    /// included; Update sums both over all panels and keeps the close button disabled while any
    /// load is pending.
    /// </summary>
    private int m_loadCntMax;
    
    //読み込み数
    public int LoadCnt{
      get { return m_loadCnt; }
      set { m_loadCnt = value; }
    }
    private int m_loadCnt;

    /// <summary>
    /// 作成.
    /// </summary>
    /// <param name="parent">親.</param>
    public void Create(GameObject parent)
    {
      // The panel is placed under the given parent, 50 units below its anchor, and shows nothing
      // useful until SetParam is called.
      GameObject ctyImage = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CityImage", typeof(GameObject), "MoveArea") as GameObject) as GameObject;
      ctyImage.transform.SetParent(parent.transform);
      ctyImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50f);
      m_ctyImage = ctyImage;
      m_areaObjectList = new List<areaObject>();
    }

    /// <summary>
    /// 街の設定.
    /// </summary>
    /// <param name="cityNoIndex">表示用街インデックス.</param>
    /// <param name="cityNo">街.</param>
    public void SetParam(int cityNoIndex, int cityNo){
      CityNoIndex = cityNoIndex;
      CityNo = cityNo;

      // Hidden until LoadEndDelegateSprite assigns the new map, so the old map is not shown under
      // the new name; the area icons are children and are hidden with it. If the load fails, the
      // panel stays hidden.
      m_ctyImage.SetActive(false);

      CityDetail cty = SingletonBehaviour<Master>.Instance.FindEntity<CityEntity>().Find(cityNo);

      // Counted before the load starts, so Update treats it as pending from this frame; every
      // SetParam call adds one more, so both counters grow for the panel's whole lifetime.
      m_loadCntMax++;
      SingletonBehaviour<ResourceManager>.Instance.LoadAsync(cty.MapDssName, typeof(Sprite), "MoveArea", LoadEndDelegateSprite, m_ctyImage);

      //TEXT
      GameObject textImage = m_ctyImage.transform.FindChild("Name").gameObject;
      textImage.GetComponent<Text>().text = cty.Name;

      // Rebuilds the area icons for the city number just set.
      resetArea();
    }

    /// <summary>
    /// 座標設定.
    /// </summary>
    public void SetPosX(float x){
      Vector2 anchoredPos = m_ctyImage.GetComponent<RectTransform>().anchoredPosition;
      anchoredPos.x = x;
      m_ctyImage.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// 座標取得.
    /// </summary>
    public float GetPosX(){
      return m_ctyImage.GetComponent<RectTransform>().anchoredPosition.x;
    }

    /// <summary>
    /// 読み込み完了1.
    /// </summary>
    private void LoadEndDelegateSprite(LoadParameter p)
    {
      // Counted before any early return, so a failed or empty load still settles the pending count
      // and lets the close button come back.
      m_loadCnt++;

      if (!p.IsFailed)
      {
        Sprite sprite = p.ResultObject as Sprite;
        if (sprite == null)
        {
          return;
        }

        // p.Data is the city image passed to LoadAsync in SetParam.
        GameObject img = p.Data as GameObject;
        if( img == null ){
          return;
        }

        img.GetComponent<Image>().sprite = sprite;
        img.SetActive(true);
      }
    }

    /// <summary>
    /// エリアを配置.
    /// </summary>
    private void resetArea(){
      int cityNo = CityNo;
      // On the first call the list is empty and nothing is destroyed.
      if (m_areaObjectList.Count > 0)
      {
        //消す
        if( m_ctyImage != null ){
          // Destroy takes effect at the end of the frame, so looping over the transform while
          // destroying works; SetActive(false) hides the icons at once. The Name text is kept
          // because SetParam has just written it.
          foreach (Transform child in m_ctyImage.transform)
          {
            if( child.name == "Name" ){
              continue;
            }
            child.gameObject.SetActive( false );
            GameObject.Destroy(child.gameObject);
          }
        }
        m_areaObjectList.Clear();
      }

      //このcityに所属しているエリアを表示
      List<AreaDetail> areaList = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().FindCollection("cityNo == "+cityNo);
      // One icon for each master area whose cityNo matches; a city with no areas gets an empty
      // map.
      foreach (AreaDetail area in areaList)
      {
        areaObject newArea = new areaObject();
        newArea.Create(m_ctyImage, area.AreaNo);
        m_areaObjectList.Add(newArea);
      }
    }

    /// <summary>
    /// Returns the first area whose button was pressed and clears that one flag. It returns -1 when
    /// nothing was pressed or when the pressed area is the current one, so tapping where the player
    /// already is does nothing.
    /// </summary>
    public int GetTouchArea(){
      foreach (areaObject ao in m_areaObjectList)
      {
        if( ao.IsTouch){
          ao.IsTouch = false;
          if (ao.AreaNo == m_nowArea)
          {
            return -1;
          }
          return ao.AreaNo;
        }
      }
      return -1;
    }

    /// <summary>
    /// Clears every flag, so extra taps or taps made during a drag are not acted on in a later
    /// frame.
    /// </summary>
    public void ResetTouchArea(){
      foreach (areaObject ao in m_areaObjectList)
      {
        ao.IsTouch = false;
      }
    }
  }

  /// <summary>
  /// One area icon on a city map. A locked area shows a plate at its lock coordinates; an unlocked
  /// area shows a clickable window with its name, best-clear title, and next and event badges.
  /// </summary>
  public class areaObject
  {

    //エリア
    public int AreaNo
    {
      get { return m_areaNo; }
      set { m_areaNo = value; }
    }
    private int m_areaNo;

    //エリアアイコン
    private GameObject m_areaIcon;

    //エリア選択
    public bool IsTouch
    {
      get { return m_isTouch; }
      set { m_isTouch = value; }
    }
    private bool m_isTouch;

    /// <summary>
    /// エリアの作成.
    /// </summary>
    /// <param name="parent">親.</param>
    public void Create(GameObject parent, int areaNo)
    {
      AreaNo = areaNo;

      //エリアを配置
      m_areaIcon = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("AreaImageIcon", typeof(GameObject), "MoveArea") as GameObject) as GameObject;
      m_areaIcon.transform.SetParent(parent.transform);
      // Reset to zero before the master coordinates are applied further down.
      m_areaIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
      m_areaIcon.transform.localScale = Vector3.one;

      AreaDetail area = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().Find(areaNo);

      Vector2 anchoredPos = m_areaIcon.GetComponent<RectTransform>().anchoredPosition;
      Vector2 sizeDelta = parent.GetComponent<RectTransform>().sizeDelta;

      //==============================================================================
      //ロック時の処理
      //==============================================================================

      GameObject lockImage = m_areaIcon.transform.FindChild("LockImage").gameObject;
      GameObject lockTextImage = lockImage.transform.FindChild("Text").gameObject;
      lockTextImage.GetComponent<Text>().text = area.Name;


      //==============================================================================
      //アンロック時の処理
      //==============================================================================

      //背景
      GameObject areaViewImage = m_areaIcon.transform.FindChild("AreaViewImage").gameObject;

      //エリア名
      GameObject areaNameText  = areaViewImage.transform.FindChild("Name").gameObject;
      areaNameText.GetComponent<Text>().text = area.Name;

      //情報(最速クリアの称号名前)
      GameObject areaInfoText  = areaViewImage.transform.FindChild("Info").gameObject;
      string areaInfo = string.Empty;
      AreaInfo info = PlayerParameterCache.FindAreaInfo(areaNo);
      // A TitleNo of 0 or less, or a title missing from the master, leaves the info text empty.
      if (info.TitleNo > 0 )
      {
        TitleDetail titleDetail = SingletonBehaviour<Master>.Instance.FindEntity<TitleEntity>().Find(info.TitleNo);
        if (titleDetail != null)
        {
          areaInfo = titleDetail.Name;
        }
      }
      areaInfoText.GetComponent<Text>().text = areaInfo;
      
      //ロケーションチェック
      Dictionary<int, LocationUnlockState> locationStateList = FieldMapLocationInfo.GetLocationStateList(areaNo);
      
      bool isUnlock = false;
      bool isNext = false;
      
      // The area counts as unlocked if any location is not Lock, and as next if any location is
      // Next; an area with no locations stays locked.
      foreach (LocationUnlockState lockState in locationStateList.Values)
      {
        if (lockState == LocationUnlockState.Lock)
        {
          continue;
        }
        
        isUnlock = true;
        
        if (lockState == LocationUnlockState.Next)
        {
          isNext = true;
        }
      }

      // Master coordinates are converted so that (0,0) maps to (-w/2, h/2) and y grows downward.
      // For example, on a 1000 by 600 city image, XCoord 200 and YCoord 100 give (-300, 200).
      float newW = sizeDelta.x / 2;
      float newH = sizeDelta.y / 2;
      
      if (isUnlock)
      {
        //地図表示
        anchoredPos.x = area.XCoord - newW;
        anchoredPos.y = newH - area.YCoord;
        m_areaIcon.GetComponent<RectTransform>().anchoredPosition = anchoredPos;

        lockImage.SetActive(false);
        areaViewImage.SetActive(true);
        
        //現在地
        if (m_nowArea == areaNo)
        {
          // The current area uses the _03 window sprites; the window and its tail stay hidden
          // until LoadSprite applies the sprite and reactivates them.
          GameObject tailImage = areaViewImage.transform.FindChild("TailImage").gameObject;
          areaViewImage.SetActive(false);
          SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_03", typeof(Sprite), "MoveArea", LoadSprite, areaViewImage);
          tailImage.SetActive(false);
          SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_bottom_03", typeof(Sprite), "MoveArea", LoadSprite, tailImage);
          
          if (isNext)
          {
            GameObject nextImage = areaViewImage.transform.FindChild("NextImage").gameObject;
            nextImage.SetActive(true);
          }
        }
        else
        {
          // Other areas always use the _01 sprites; being next only adds the Next badge.
          if (isNext)
          {
            GameObject tailImage = areaViewImage.transform.FindChild("TailImage").gameObject;
            areaViewImage.SetActive(false);
            SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_01", typeof(Sprite), "MoveArea", LoadSprite, areaViewImage);
            tailImage.SetActive(false);
            SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_bottom_01", typeof(Sprite), "MoveArea", LoadSprite, tailImage);
            
            GameObject nextImage = areaViewImage.transform.FindChild("NextImage").gameObject;
            nextImage.SetActive(true);
          }
          else
          {
            GameObject tailImage = areaViewImage.transform.FindChild("TailImage").gameObject;
            areaViewImage.SetActive(false);
            SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_01", typeof(Sprite), "MoveArea", LoadSprite, areaViewImage);
            tailImage.SetActive(false);
            SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("MoveArea", "ui_map_window_bottom_01", typeof(Sprite), "MoveArea", LoadSprite, tailImage);
          }
        }
        //イベント
        if (IsEvent(areaNo)){
          // Shown while any special tied to this area is running, as decided by IsEvent.
          GameObject eventImage = areaViewImage.transform.FindChild("EventImage").gameObject;
          eventImage.SetActive(true);
        }

        //タッチ判定
        areaViewImage.GetComponent<Button>().onClick.AddListener(() =>
                                                                 {
                                                                   // Only unlocked areas get this listener, so locked
                                                                   // ones can never be picked; cityObject.GetTouchArea
                                                                   // reads and clears the flag.
                                                                   IsTouch = true;
        });
      }
      else
      {
        //地図表示
        anchoredPos.x = area.XLockCoord - newW;
        // Locked areas use their separate lock coordinates and show only the lock plate.
        anchoredPos.y = newH - area.YLockCoord;
        m_areaIcon.GetComponent<RectTransform>().anchoredPosition = anchoredPos;

        lockImage.SetActive(true);
        areaViewImage.SetActive(false);
      }
    }

    /// <summary>
    /// Callback for the window sprites: p.Data is the object to fill. On failure, a non-sprite
    /// result or missing data, that object stays hidden.
    /// </summary>
    public void LoadSprite(LoadParameter p){
      if (!p.IsFailed)
      {
        Sprite sprite = p.ResultObject as Sprite;
        if( sprite == null ){
          return;
        }

        GameObject img = p.Data as GameObject;
        if( img == null ){
          return;
        }

        img.GetComponent<Image>().sprite = sprite;
        img.SetActive(true);
      }
    }

    /// <summary>
    /// True when the server time lies between a special's StartDate and EndDate, both ends
    /// included, for any special whose appearAreaNo is this area.
    /// </summary>
    private bool IsEvent(int _areaNo){
      List<SpecialDetail> specialList = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection("appearAreaNo == "+_areaNo);
      DateTime nowTime = ServerTime.GetDateTime;
      foreach (SpecialDetail special in specialList)
      {
        TimeSpan start = special.StartDate - nowTime;
        TimeSpan end = special.EndDate - nowTime;
        if( end.TotalSeconds >= 0 && start.TotalSeconds <= 0 ){
          return true;
        }
      }
      return false;
    }
  }

  //タッチ
  private TouchHandler m_touch;
  /// <summary>
  /// m_isTouch is true while a drag that began on the map is held; m_isMove turns true once the
  /// finger has moved more than 10 units and makes Update ignore area taps.
  /// </summary>
  private bool m_isTouch;
  private bool m_isMove;

  /// <summary>
  /// Panel x and finger x at the start of a drag; while the finger is held, the panel follows the
  /// finger's offset from these values.
  /// </summary>
  private float m_oldPosX;
  private float m_oldTouchPosX;

  //============================================
  //画像UI

  //右スクロール許可画像
  private GameObject m_allowRightImage;
  //左スクロール許可画像
  private GameObject m_allowLeftImage;

  //閉じるボタン
  private GameObject m_buttonClose;

  //表示画像一覧
  private List<GameObject> m_iconCityList;

  void Start () {
    m_step = MOVEAREA_STEP.INIT;

    //戻る予約用
    m_IsBack = false;

    // Fixed child paths: the map image and its two scroll arrows.
    m_moveAreaImage = gameObject.transform.FindChild("MoveAreaImage").gameObject;
    m_allowRightImage = m_moveAreaImage.transform.FindChild("AllowRightImage").gameObject;
    m_allowLeftImage = m_moveAreaImage.transform.FindChild("AllowLeftImage").gameObject;

    m_iconCityList = new List<GameObject>();
    
    // 0 means no area was set, so the screen closes at once.
    int areaNo = m_nowArea;
    if( areaNo == 0 ){
      //エリアが無いなら閉じる
      this.onClose();
      return;
    }
    // If the area or its city is missing from the master, Start stops here and no panels are
    // built.
    AreaDetail area = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().Find(areaNo);
    if( area == null ){
      return;
    }

    int cityNo = area.CityNo;

    CityDetail city = SingletonBehaviour<Master>.Instance.FindEntity<CityEntity>().Find(cityNo);
    if( city == null ){
      return;
    }
    
    //全表示
    setOpenCityNum();
    
    //選択都市
    int index = 0;
    // Finds the current city in the open list; if it is not there, the index keeps its default of
    // 0.
    foreach (int cno in m_cityNoList)
    {
      if (cno == cityNo)
      {
        m_selectCityNoIndex = index;
      }
      index++;
    }
    // The first panel created below is the one shown.
    m_selectCityObjectIndex = 0;

    //現在のアイコン表示
    setIconCity();

    m_ctyObjectList = new List<cityObject>();

    // A second panel is needed only when there is a neighbouring city to slide in; with a single
    // city both arrows are hidden.
    int cntMax = 1;
    if( m_cityNoList.Count > 1 ){
      cntMax = 2;
    }
    else
    {
      m_allowRightImage.SetActive(false);
      m_allowLeftImage.SetActive(false);
    }
    GameObject mask = m_moveAreaImage.transform.FindChild("Mask").gameObject;

    for (int i = 0; i < cntMax; i++)
    {
      cityObject newCity = new cityObject();
      newCity.Create(mask);

      // Panel 0 shows the current city and panel 1 the next one, wrapping past the last. For
      // example, with 3 cities and index 2 selected, panel 1 shows index 0.
      int setCityNoIndex = m_selectCityNoIndex;
      if( i > 0 ){
        setCityNoIndex++;
        if( setCityNoIndex > m_cityNoList.Count-1 ){
          setCityNoIndex = 0;
        }
      }

      //設定
      int setCityNo = m_cityNoList[setCityNoIndex];
      newCity.SetParam(setCityNoIndex, setCityNo);

      //横の時は場所をずらす
      if( i > 0 ){
        // Panel 1 starts one full map width to the right, off screen.
        newCity.SetPosX(m_moveAreaImage.GetComponent<RectTransform>().sizeDelta.x);
      }

      m_ctyObjectList.Add(newCity);
    }

    //============================================
    //ボタン

    //×
    GameObject closeButton = gameObject.transform.FindChild("ButtonClose").gameObject;
    m_buttonClose = closeButton;
    // The button only reserves the close in m_IsBack, and Update carries it out; the sound plays
    // only on the first press.
    closeButton.GetComponent<Button>().onClick.AddListener(() =>
                                                           {
                                                             if (!m_IsBack)
                                                             {
                                                               //アタック音
                                                               SoundManager.Play(278, -1, 100, false, false);
                                                             }
                                                             m_IsBack = true;
    });

    MapTouchAgent mta = SingletonBehaviour<MapTouchAgent>.Instance;
    // Disables map touches under this screen; onClose enables them again under the same name.
    if (mta) { mta.Invalid("MoveArea"); }

    //===============================================================
    // タッチ情報
    //===============================================================
    m_touch = new TouchHandler();
    m_touch.Init();

    //画面はみ出し対応済
    Rect rc = new Rect(0, 0, Screen.width, Screen.height);
    // The whole screen feeds TouchFunc, which itself checks whether a drag begins on the map
    // image.
    m_touch.AddRect(ref rc, TouchFunc);
    
    Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
    // Stays disabled until Update sees every map sprite loaded.
    m_buttonClose.GetComponent<Button>().interactable = false;

    //黒幕を常に表示
    Menu.SetInvalidTouchBlack(true);

    //拡縮用
    m_moveAreaImage.transform.localScale = new Vector3(0f, 0f, 1f );

    // While Tutorial.Instance reports a first explanation, Update does not enable the close
    // button.
    Tutorial tuto = SingletonBehaviour<Tutorial>.Instance;
    tuto.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.MOVE_AREA, Tutorial.FIRST_EXPLAIN.MOVE_AREA);
  }
  
  /// <summary>
  /// フィルタリング.
  /// </summary>
  private void setOpenCityNum(){
    // A city is open when any location in any of its areas is not Lock, and the checks stop at the
    // first such location. Cities keep the order returned by the master query.
    m_cityNoList = new List<int>();

    List<CityDetail> cityList = SingletonBehaviour<Master>.Instance.FindEntity<CityEntity>().FindCollection("cityNo > 0");
    //解放済みだけ
    foreach (CityDetail city in cityList)
    {
      int cityNo = city.CityNo;
      bool isOpen = false;
      List<AreaDetail> areaList = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().FindCollection("cityNo == "+cityNo);
      foreach (AreaDetail area in areaList)
      {
        int areaNo = area.AreaNo;

        //ロケーションチェック
        Dictionary<int, LocationUnlockState> locationStateList = FieldMapLocationInfo.GetLocationStateList(areaNo);
        foreach (LocationUnlockState lockState in locationStateList.Values)
        {
          if (lockState == LocationUnlockState.Lock)
          {
            continue;
          }

          //開放済み
          isOpen = true;
          break;
        }

        //街に何かエリアが一つでも開放されていたら開放
        if(isOpen){
          break;
        }
      }
      //追加
      if (isOpen)
      {
        m_cityNoList.Add(cityNo);
      }
    }

    GameObject cityNumBase = m_moveAreaImage.transform.FindChild("CityNumBase").gameObject;
    //UIのインデックス
    int cityNum = m_cityNoList.Count;
    // Indicator icons are created only for two or more cities. They are centred and spaced 20
    // units apart: 3 cities give x = -20, 0, 20, and 4 cities give -30, -10, 10, 30.
    for (int i = 1; i <= cityNum; i++)
    {
      if (cityNum > 1)
      {
        //UIを作る
        int space = 20;
        //作成
        GameObject cityUi = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CityNumImage", typeof(GameObject), "MoveArea") as GameObject) as GameObject;
        cityUi.transform.SetParent(cityNumBase.transform);
        cityUi.transform.localScale = Vector3.one;
        cityUi.name = "CityNumImage" + i;

        //表示調整
        Vector3 localPos = cityUi.transform.localPosition;
        localPos.y = 0f;
        if (cityNum % 2 > 0)
        {
          //奇数
          int wd = ((cityNum - 1) / 2) * space;
          localPos.x = -wd + (i - 1) * space;
        }
        else
        {
          //偶数
          int wd = ((space * (cityNum - 1)) / 2);
          localPos.x = -wd + (i - 1) * space;
        }
        cityUi.transform.localPosition = localPos;
        //追加
        m_iconCityList.Add(cityUi);
      }
    }

    // With one city the indicator is hidden. Otherwise it is lit here with index 0, and Start
    // lights it again after finding the current city.
    if (m_cityNoList.Count <= 1)
    {
      //一つ以下なら二つの画像は削除
      cityNumBase.SetActive(false);
    }
    else
    {
      //現在のアイコン表示
      setIconCity();
    }
  }

  /// <summary>
  /// 街のアイコン表示.
  /// </summary>
  private void setIconCity(){
    // Lights the icon at m_selectCityNoIndex. It shows the right arrow unless that is the last
    // city and the left arrow unless it is the first, matching the drag limits in TouchFunc. With
    // no icons, as for a single city, the arrows are left unchanged.
    if( m_cityNoList.Count > 0 ){
      int cityNoIndex = m_selectCityNoIndex;

      int index = 0;
      foreach (GameObject icon in m_iconCityList)
      {
        GameObject onImage = icon.transform.FindChild("OnImage").gameObject;
        if( cityNoIndex == index ){
          if( cityNoIndex >= m_cityNoList.Count-1 ){
            m_allowRightImage.SetActive(false);
          }
          else
          {
            m_allowRightImage.SetActive(true);
          }
          if( cityNoIndex <= 0 ){
            m_allowLeftImage.SetActive(false);
          }
          else
          {
            m_allowLeftImage.SetActive(true);
          }
          onImage.SetActive(true);
        }
        else
        {
          onImage.SetActive(false);
        }
        index++;
      }
    }
  }
  
  void Update () {
    // Touch input and scrolling run every frame, regardless of the step.
    m_touch.Update();

    //スクロール処理
    updateScroll();

    switch (m_step) {

    //初期化
    case MOVEAREA_STEP.INIT:
      m_step = MOVEAREA_STEP.SCALE;
      break;

    //拡縮
    case MOVEAREA_STEP.SCALE:
      // Grows 8 per second, so full size is reached in about an eighth of a second; y copies x so
      // the map scales evenly.
      float addScale = 8f;

      Vector3 scale = m_moveAreaImage.transform.localScale;
      if( scale.x < 1f ){
        scale.x += Time.deltaTime*addScale;
        if( scale.x >= 1f ){
          scale.x = 1f;
          m_step = MOVEAREA_STEP.UPDATE;
        }
        scale.y = scale.x;
        m_moveAreaImage.transform.localScale = scale;
      }
      break;

    //通常
    case MOVEAREA_STEP.UPDATE:
      //戻るボタンの挙動
      if ( m_IsBack || m_CloseFlg )
      {
        // Closes reserved by the button, the back key or the static OnClose all take effect here,
        // only after the opening animation.
        this.onClose();
        return;
      }

      //対象のリストを取得
      int trAreaNo = m_ctyObjectList[m_selectCityObjectIndex].GetTouchArea();
      if(trAreaNo > 0){

        //リセットする
        m_ctyObjectList[m_selectCityObjectIndex].ResetTouchArea();

        //移動中は無視する
        if( m_isMove){
          // A tap that ends a drag is dropped, and the flags cleared just above keep it from
          // firing later.
          return;
        }

        //アタック音
        SoundManager.Play(275, -1, 100, false, false);

        // Opens the chosen area with location and quest 0, then closes this screen.
        MoveAreaEvent(trAreaNo, 0, 0);
        onClose();              //閉じる
        return;
      }
      break;
    }

    //  ロード全体の状態による反応を制御
    int nMaxNext = 0;
    // Started and finished sprite loads are summed over both panels; while any load is pending,
    // the close button is disabled and the touch blocker is shown.
    int nLoadedNext = 0;
    foreach( cityObject city in m_ctyObjectList )
    {
      nMaxNext += city.LoadCntMax;
      nLoadedNext += city.LoadCnt;
    }

    //次の街読み込み処理中は、戻ることもできずFBI画像を出す
    if( nLoadedNext < nMaxNext ){
      m_buttonClose.GetComponent<Button>().interactable = false;
      Menu.SetInvalidTouchBlack(true);
    }
    //通常状態ならば戻ることができるように
    else if ( nMaxNext > 0 && !Tutorial.Instance.IsFirstExplain() ) {
      // Reached only after at least one load was started and the tutorial's first explanation has
      // ended.
      m_buttonClose.GetComponent<Button>().interactable = true;
      Menu.SetInvalidTouchBlack(false);
    }

    // The device back key acts like the close button, but only while that button is usable and no
    // tips, indicator, popup, demo, character detail or alert screen is open.
    if(!m_IsBack){
      if( m_buttonClose.activeSelf == true && m_buttonClose.GetComponent<Button>().interactable == true ){
        if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips") ) return;
        if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator") ) return;
        if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup") ) return;
        if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup") ) return;
        if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") ) return;//デモシーンがある場合はバックキー無効
        // キャラ詳細画面があれば、バックキー無効
        if( PRIROVEL.CharaDetail.CharaDetail.CheckEnable() ) return;
        //CommonAlert がある場合は、バックキー無効
        if( CommonAlert.CheckEnable() ) return;

        bool backPressed = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject);
        if(backPressed)
        {
          SoundManager.Play(278, -1, 100, false, false);
          m_IsBack = true;
        }
      }
    }
  }

  /// <summary>
  /// クエスト表示.
  /// </summary>
  private void MoveAreaEvent(int _areaNo, int _locationNo, int _questNo)
  {
    // Builds a default overlay request for the given area, location and quest, with no data
    // attached, and hands it to MapOverlayController.Move.
    FieldMapOverlayRequest request = new FieldMapOverlayRequest();
    request.loadType = FieldMapLoadType.Default;
    request.sceneName = MapOverlayController.OverlayName;
    request.assignData = null;
    request.areaNo = _areaNo;
    request.locationNo = _locationNo;
    request.questNo = _questNo;

    MapOverlayController.Instance.Move(request);
  }

  /// <summary>
  /// 都市を設定.
  /// </summary>
  private void setCity(int cityObjIndex, int cityDataIndex){
    // Refills a panel with another city, which starts a new sprite load that Update counts as
    // pending and rebuilds the area icons.
    int _cityNo = m_cityNoList[cityDataIndex];

    cityObject city = m_ctyObjectList[cityObjIndex];
    city.SetParam(cityDataIndex, _cityNo);
  }

  /// <summary>
  /// スクロール処理.
  /// </summary>
  private void updateScroll(){
    // Keeps the hidden panel next to the shown one during a drag. After release, it either snaps
    // the shown panel back or finishes the slide to the neighbour.
    float nowWidth = m_moveAreaImage.GetComponent<RectTransform>().sizeDelta.x;
      
    if( m_cityNoList.Count > 1 ){
      //現在の都市を表示しておきたい
      cityObject nowCity = m_ctyObjectList[m_selectCityObjectIndex];
      
      //制御していない方
      int nextCityIndex = 1;
      if( m_selectCityObjectIndex == 0 ){
        nextCityIndex = 1;
      }
      else{
        nextCityIndex = 0;
      }

      //もし、移動していれば
      //左右移動
      if( nowCity.GetPosX() > 0 ){
        //IDはループしてる
        int cityNoIndex = m_selectCityNoIndex;
        //右側なのでインデックスを少なく
        cityNoIndex--;
        // Dragging right reveals the previous city, wrapping from index 0 to the last. The hidden
        // panel is refilled only when it holds a different index, so a load is not restarted every
        // frame.
        if( cityNoIndex < 0 ){
          cityNoIndex = m_cityNoList.Count-1;
        }
        //変わってないかチェック
        cityObject nextCity = m_ctyObjectList[nextCityIndex];
        if( nextCity.CityNoIndex != cityNoIndex ){
          setCity(nextCityIndex, cityNoIndex);
        }
      }
      else if( nowCity.GetPosX() < 0){
        //IDはループしてる
        int cityNoIndex = m_selectCityNoIndex;
        // Dragging left reveals the next city, wrapping from the last index to 0.
        cityNoIndex++;
        if( cityNoIndex > m_cityNoList.Count-1 ){
          cityNoIndex = 0;
        }

        //変わってないかチェック
        cityObject nextCity = m_ctyObjectList[nextCityIndex];
        if( nextCity.CityNoIndex != cityNoIndex ){
          setCity(nextCityIndex, cityNoIndex);
        }
      }

      //座標を戻す
      cityObject nextCity2 = m_ctyObjectList[nextCityIndex];
      // After release, a panel within a quarter of the width snaps back to 0 at 2000 units per
      // second; beyond that it keeps sliding away at the same speed. With an 800-wide map, a
      // release at 150 snaps back and a release at 250 slides on.
      if( !m_isTouch ){
        //ほぼ一定以下に行くと自動で移動
        float targetW = nowWidth/4;
        float posX = nowCity.GetPosX();
        //戻る
        if( posX != 0 ){
          //右
          if( posX > 0 &&
              posX <= targetW ){
            //戻す
            posX -= Time.deltaTime*2000f;
            if( posX < 0 ){
              posX = 0;
            }
            nowCity.SetPosX(posX);
          }
          else
            if( posX < 0 &&
                posX >= -targetW ){
            //戻す
            posX += Time.deltaTime*2000f;
            if( posX > 0 ){
              posX = 0;
            }
            nowCity.SetPosX(posX);
          }
          else
            //少し荒いのでそのまま流す
            if( posX > targetW  ){
            //右にずらす
            posX += Time.deltaTime*2000f;
            // At a full width the panels swap roles, and the other panel's city index becomes the
            // selected one. nextCity2 still refers to that panel, so the code below places it at
            // 800 - 800 = 0 on an 800-wide map.
            if( posX >= nowWidth ){
              posX = nowWidth;

              //逆にして終わり
              if( m_selectCityObjectIndex == 0 ){
                m_selectCityObjectIndex = 1;
                nextCityIndex = 0;
              }
              else{
                m_selectCityObjectIndex = 0;
                nextCityIndex = 1;
              }
              m_selectCityNoIndex = m_ctyObjectList[m_selectCityObjectIndex].CityNoIndex;
              nowCity.SetPosX(posX);
              
              //アイコン変更
              setIconCity();
              
            }
            else{
              nowCity.SetPosX(posX);
            }
          }
          else if( posX < -targetW ){
            //左にずらす
            posX -= Time.deltaTime*2000f;
            // A slide to the left swaps the panels in the same way once it reaches minus the full
            // width.
            if( posX <= -nowWidth ){
              posX = nowWidth;
              
              //逆にして終わり
              if( m_selectCityObjectIndex == 0 ){
                m_selectCityObjectIndex = 1;
                nextCityIndex = 0;
              }
              else{
                m_selectCityObjectIndex = 0;
                nextCityIndex = 1;
              }
              m_selectCityNoIndex = m_ctyObjectList[m_selectCityObjectIndex].CityNoIndex;
              
              //アイコン変更
              setIconCity();
              
            }
            else{
              nowCity.SetPosX(posX);
            }
          }
        }
      }
      
      //現在の
      if(nowCity.GetPosX() > 0){
        // The other panel sits one full width beside the shown one: on the left when the shown
        // panel is right of centre, otherwise on the right. With width 800 and the shown panel at
        // 300, it goes to -500.
        nextCity2.SetPosX(nowCity.GetPosX()-nowWidth);
      }
      else{
        nextCity2.SetPosX(nowCity.GetPosX()+nowWidth);
      }
    }
  }

  /// <summary>
  /// タッチ情報取得
  /// </summary>
  private void TouchFunc( TouchInfo _info ) {
    // A new touch clears the drag state left by the previous one.
    if ( _info.TouchType == TouchEventType.Began ) {
      m_isTouch = false;
      m_isMove = false;
    }

    // Dragging needs the second panel, so with one city touches are ignored here.
    if (m_ctyObjectList.Count > 1) {

      cityObject nowCity = m_ctyObjectList[m_selectCityObjectIndex];

      //一定距離移動したらスクロールに入る
      //その間はタッチ不可
      //画面に入るか確認
      if (!m_isTouch) {

        // A drag starts only on a Began event inside the map image, and the start positions are
        // recorded for the offsets below.
        if (m_moveAreaImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
        {
          m_oldPosX = nowCity.GetPosX();
          m_oldTouchPosX = _info.DevicePos.x;
          m_isTouch = true;
        }
      }
      else{

        // While held, the panel follows the finger's offset from the start: a finger moved from
        // 500 to 380 gives -120, which marks a move and puts a panel that started at 0 at -120.
        // Any other event, such as release, leaves the panel to updateScroll.
        if (_info.TouchType == TouchEventType.Moved ||
            _info.TouchType == TouchEventType.Stationary)
        {

          //移動した距離はタッチを無効化
          float posX = _info.DevicePos.x - m_oldTouchPosX;

          //移動チェック
          if (posX > 10 ||
              posX < -10)
          {
            m_isMove = true;
          }
          else
          {
            m_isMove = false;
          }
          
          // At the last city a leftward drag, and at the first city a rightward drag, is
          // cancelled, so dragging cannot pass either end of the list.
          if( m_selectCityNoIndex >= m_cityNoList.Count-1 ){
            if( posX < 0 ){
              posX = 0f;
            }
          }
          else if( m_selectCityNoIndex <= 0 ){
            if( posX > 0 ){
              posX = 0f;
            }
          }

          nowCity.SetPosX(m_oldPosX + posX);
        }
        else
        {
          //指を離したら自動移動に任せる
          m_isTouch = false;
        }
      }
    }
  }

  /// <summary>
  /// 閉じる処理.
  /// </summary>
  private void onClose()
  {
    // Both requests are cleared first because m_CloseFlg is static and would otherwise close the
    // screen again the next time it opens.
    m_IsBack = false; //予約を戻しとく
    m_CloseFlg = false;

    //絞込みが開いてたら閉じる
    if (CommonSort.CheckEnable()){
      CommonSort.OnClose();
    }
    
    MapTouchAgent mta = SingletonBehaviour<MapTouchAgent>.Instance;
    // Restores the map touches disabled in Start.
    if (mta) { mta.Valid("MoveArea"); }

    //デモのバックキー対応
    if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") ){
      Demo.Demo.OnClose();
    }

    //ロード解除して、シーン解除
    SingletonBehaviour<ResourceManager>.Instance.Unload("MoveArea");
    // The preceding Unload releases what this screen loaded under the MoveArea name, and then the
    // scene itself is removed.
    SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("MoveArea");
  }
}
