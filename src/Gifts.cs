/*
 * Runs a gift-box screen with three tabs: pending gifts, a history of received gifts, and a Room
 * scene loaded on top. Tab buttons call ChangeMode, which sets the shared static CurrentMode and
 * raises NeedUpdate. On the next Update the matching Init method runs; it shows the covers through
 * StartUpdate and sends a server request. The request's delegate then rebuilds the scroll list and
 * calls EndUpdate. IsUpdateNow blocks mode changes while a request is outstanding. Receiving one
 * gift, all gifts or only item gifts goes through SetGiftCmd and setGiftCmdDelegate, whose
 * confirmation alert reloads the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using PRIROVEL.Engine;

public class Gifts : MonoBehaviour
{
    /// <summary>
    /// Tag passed to every resource load in this class and to the CharaFrame and ItemFrame setup.
    /// It is also the scene name that OnClose unloads in every mode.
    /// </summary>
    private const string resourceTag = "GiftsFrame";
    /// <summary>
    /// Awake reassigns this field, the scroll views, the plates, the cover image, the header text
    /// and the tab buttons from fixed child paths, so values set for them in the inspector are
    /// replaced.
    /// </summary>
    public PrirovelButton RoomButton;
    public Transform ModeChangePlate;
    /// <summary>
    /// Components of the rows built in the gifts scroll view. InitGiftList clears it and AddGift
    /// fills it. ReceiveAllGift, ReceiveGiftExceptMember and chkGiftListNum read it.
    /// </summary>
    public List<GiftBase> GiftList;
    public Transform GiftsScrollView;
    public Transform GiftPlate;
    public PrirovelButton GiftsButton;
    /// <summary>
    /// Components of the history rows; InitReceiveLogList clears it and AddReceiveLog fills it.
    /// </summary>
    public List<ReceiveLogBase> ReceiveLogList;
    public Transform ReceiveLogsScrollView;
    public PrirovelButton ReceiveLogsButton;
    public Text HeaderText;
    public Image ScrollViewCoverImage;
    /// <summary>
    /// chkGiftListNum is the only code here that toggles these two buttons, and it skips whichever
    /// one is unassigned.
    /// </summary>
    public Button ReceiveGiftAkkBtn;
    public Button ReceiveGiftExceptMemberBtn;
    /// <summary>
    /// After each list is rebuilt, its scroll is reset with the new row count.
    /// </summary>
    public ComScroll GiftsScroll;
    public ComScroll RecieveLogScroll;

    /// <summary>
    /// Room means the Room scene is loaded additively over this screen; in that mode OnClose
    /// unloads it as well.
    /// </summary>
    public enum Mode
    {
        Gifts,
        ReceiveLogs,
        Room
    }

    public enum NewsCategoryToSpriteIndex
    {
        Event,
        Campaign,
        Gacha,
        Important,
        Other
    }

    /// <summary>
    /// Static so that the static OnClose can read it. Nothing in this class resets it, so a new
    /// screen starts in the mode that was last set.
    /// </summary>
    public static Mode CurrentMode;
    /// <summary>
    /// Starts true so that the first Update builds the view for CurrentMode.
    /// </summary>
    public bool NeedUpdate = true;
    /// <summary>
    /// StartUpdate and a row's receive button set this flag, and EndUpdate clears it. While it is
    /// true, ChangeMode and the room button do nothing.
    /// </summary>
    public bool IsUpdateNow;
    private GameObject ButtonBack;

    /// <summary>
    /// Static, and replaced by a fresh event in every Awake. OnClose fires it once, then clears and
    /// nulls it, so its listeners run at most once per screen.
    /// </summary>
    public static UnityEngine.Events.UnityEvent OnCloseEvent = null;

    public void Awake()
    {
        // UI Settings.
        HeaderText = transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>();
        GiftsScrollView = transform.FindChild("ImageBgMask/BgBase2/BgBase1/GiftsScrollView");
        ReceiveLogsScrollView = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ReceiveLogsScrollView");
        GiftPlate = transform.FindChild("ImageBgMask/BgBase2/BgBase1/GiftPlate");
        ModeChangePlate = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ModeChangePlate");
        ScrollViewCoverImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/Cover").GetComponent<Image>();
        RoomButton = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonRoom").GetComponent<PrirovelButton>();
        GiftsButton = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonGifts").GetComponent<PrirovelButton>();
        ReceiveLogsButton = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonReceiveLogs").GetComponent<PrirovelButton>();

        // Listeners already on the tab buttons are dropped, so each click runs only the handler
        // added below.
        RoomButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        GiftsButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        ReceiveLogsButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();

        // The gifts tab starts out non-interactable. After that, the Init methods drive tab state
        // through PrirovelButton.SetEnable.
        GiftsButton.gameObject.GetComponent<Button>().interactable = false;

        RoomButton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The flag is checked here as well as in ChangeMode, because ChangeMode returning
            // alone would not stop the scene load below.
            if (IsUpdateNow) return;
            ChangeMode(Mode.Room);

            SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Room");
        });

        GiftsButton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            // 今の画面が「ルーム」の場合
            if (CurrentMode == Mode.Room)
            {
                // Room.OnClose runs while CurrentMode still reads Room, before ChangeMode switches
                // the tab.
                Room.OnClose();
            }

            ChangeMode(Mode.Gifts);
        });

        ReceiveLogsButton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            // 今の画面が「ルーム」の場合
            if (CurrentMode == Mode.Room)
            {
                Room.OnClose();
            }

            ChangeMode(Mode.ReceiveLogs);
        });

        // A new event per screen instance; OnClose fires it and then discards it.
        OnCloseEvent = new UnityEngine.Events.UnityEvent();
    }

    //******************************
    // Use this for initialization
    //******************************
    public void Start()
    {
        // Creates the back button and shows the menu's back tab; OnClose hides that tab again.
        setBackButton();
        Menu.SetBackVisilbe(true);
    }

    public void StartUpdate()
    {
        // Shows both the full-screen cover and the scroll-view cover, and marks an update in
        // progress. Once a reply has been handled, EndUpdate undoes all three.
        OverallCover.Instance.Show();
        ScrollViewCoverImage.enabled = true;
        IsUpdateNow = true;
    }

    public void EndUpdate()
    {
        OverallCover.Instance.Hide();
        ScrollViewCoverImage.enabled = false;
        IsUpdateNow = false;
    }

    //******************************
    // Update is called once per frame
    //******************************
    public void Update()
    {
        // The build is deferred: ChangeMode and RequestUpdate only raise this flag. At most one
        // Init runs per frame, however many requests arrive.
        if (NeedUpdate)
        {
            switch (CurrentMode)
            {
                case Mode.Gifts:
                    InitGiftList();
                    break;
                case Mode.ReceiveLogs:
                    InitReceiveLogList();
                    break;
                case Mode.Room:
                    InitRoomList();
                    break;
            }
            NeedUpdate = false;
        }

        // メニューに戻る時の処理.
        if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject))
        {
            // A pending update is ended first, so both covers are hidden before the static OnClose
            // unloads the scene.
            if (IsUpdateNow)
            {
                EndUpdate();
            }

            OnClose();
        }
    }

    public void ChangeMode(Mode mode)
    {
        // 更新中の場合、モードを変更できない
        if (IsUpdateNow)
        {
            return;
        }

        CurrentMode = mode;
        SoundManager.Play("SE_SYS_TOUCH_C");
        RequestUpdate();
    }

    public void RequestUpdate()
    {
        NeedUpdate = true;
    }

    public static void OnClose()
    {
        // Static, so it works only on static state: the cover prefab, OnCloseEvent, and
        // CurrentMode, which picks the scenes to unload.
        OverallCover.DestroyPrefab();

        // OnClose nulls the event after firing it, so a second call skips this block.
        if (OnCloseEvent != null)
        {
            OnCloseEvent.Invoke();
            OnCloseEvent.RemoveAllListeners();
            OnCloseEvent = null;
        }

        switch (CurrentMode)
        {
            case Mode.Gifts:
                SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
                break;
            case Mode.ReceiveLogs:
                SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
                break;
            // Room mode also unloads the additively loaded Room scene and closes the room.
            case Mode.Room:
                SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
                SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("Room");
                Room.OnClose();
                break;
        }
        // tab非表示
        Menu.SetBackVisilbe(false);
    }

    /// <summary>
    /// プレゼント一覧の初期化.
    /// </summary>
    /// <param name="isRetry">リトライかどうか.</param>
    public void InitGiftList(bool isRetry=false)
    {
        // コールド表示開始.
        StartUpdate();

        // Only the component list is cleared here. The old row objects stay under Content until
        // getGiftListCmdDelegate destroys them.
        GiftList.Clear();
        RoomButton.SetEnable(true);
        GiftsButton.SetEnable(false);
        ReceiveLogsButton.SetEnable(true);

        HeaderText.text = "プレゼント";

        // The reply is handled by getGiftListCmdDelegate, and isRetry is passed on to the request.
        // The retry alert calls this method with true; the receive confirmation calls it with the
        // default to reload the list.
        GameRequest.Gift.GetGiftListCmd(getGiftListCmdDelegate, null, isRetry);

        if (GiftsScrollView != null)
        {
            GiftsScrollView.gameObject.SetActive(true);
        }

        if (ReceiveLogsScrollView != null)
        {
            ReceiveLogsScrollView.gameObject.SetActive(false);
        }

        if (GiftPlate != null)
        {
            GiftPlate.gameObject.SetActive(true);
        }

        if (ModeChangePlate != null)
        {
            ModeChangePlate.gameObject.SetActive(true);
        }
        // The marquee texts are taken for the gift-list page.
        transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.PresentBox_PresentList));
    }

    /// <summary>
    /// 受取履歴一覧の初期化.
    /// </summary>
    public void InitReceiveLogList()
    {
        // コールド表示開始.
        StartUpdate();

        ReceiveLogList.Clear();
        RoomButton.SetEnable(true);
        GiftsButton.SetEnable(true);
        ReceiveLogsButton.SetEnable(false);
        HeaderText.text = "受取履歴";

        // The history retry in getLostListCmdDelegate resends this request directly, without
        // running this method again.
        GameRequest.Gift.GetLostListCmd(getLostListCmdDelegate);

        if (GiftsScrollView != null)
        {
            GiftsScrollView.gameObject.SetActive(false);
        }

        if (ReceiveLogsScrollView != null)
        {
            ReceiveLogsScrollView.gameObject.SetActive(true);
        }

        if (GiftPlate != null)
        {
            GiftPlate.gameObject.SetActive(false);
        }

        if (ModeChangePlate != null)
        {
            ModeChangePlate.gameObject.SetActive(true);
        }
        // The marquee texts are taken for the history page.
        transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.PresentBox_History));
    }

    /// <summary>
    /// ルームへ移行の時の初期化.
    /// </summary>
    public void InitRoomList()
    {
        // Only tab states and visibility change here. No request is made, so StartUpdate is not
        // called; the room button handler loads the Room scene itself.
        RoomButton.SetEnable(false);
        GiftsButton.SetEnable(true);
        ReceiveLogsButton.SetEnable(true);

        if (GiftsScrollView != null)
        {
            GiftsScrollView.gameObject.SetActive(false);
        }

        if (ReceiveLogsScrollView != null)
        {
            ReceiveLogsScrollView.gameObject.SetActive(false);
        }
        if (GiftPlate != null)
        {
            GiftPlate.gameObject.SetActive(false);
        }
        if (ModeChangePlate != null)
        {
            ModeChangePlate.gameObject.SetActive(true);
        }
    }

    public GiftBase AddGift()
    {
        // Instantiates a row and parents it under Content without keeping its world position, so
        // the scroll layout places it. Its component is recorded in GiftList, and the caller fills
        // in the texts and numbers.
        GameObject gameObject = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GiftBase", typeof(GameObject), resourceTag)) as GameObject;

        // ScrollViewで表示するための指定
        gameObject.transform.SetParent(GiftsScrollView.FindChild("Content"), false);
        GiftList.Add(
            gameObject.GetComponent<GiftBase>()
        );

        return gameObject.GetComponent<GiftBase>();
    }

    public ReceiveLogBase AddReceiveLog()
    {
        // Same as AddGift, but it builds a history row under the history Content and records it in
        // ReceiveLogList.
        GameObject gameObject = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ReceiveLogBase", typeof(GameObject), resourceTag)) as GameObject;

        // ScrollViewで表示するための指定
        gameObject.transform.SetParent(ReceiveLogsScrollView.FindChild("Content"), false);
        ReceiveLogList.Add(
            gameObject.GetComponent<ReceiveLogBase>()
        );

        return gameObject.GetComponent<ReceiveLogBase>();
    }

    private void forceMovingDelegate()
    {
        // Each reply handler passes this callback to IsForceMoving. It lifts the covers and closes
        // the whole screen.
        DebugViewer.LogWarning("!!! News 強制遷移発生 !!!");
        EndUpdate();
        OnClose();
    }

    /// <summary>
    /// プレゼント一覧取得
    /// </summary>
    /// <param name="_parameter"></param>
    private void getGiftListCmdDelegate(RequestParameter _parameter)
    {
        // This check runs first on every reply. When it reports a forced move, the handler stops
        // here.
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, forceMovingDelegate))
        {
            return;
        }
        if (_parameter != null)
        {
            Debug.Log(_parameter.ResponseText);
            // On failure the covers stay up. A retryable error offers to rerun InitGiftList with
            // isRetry true, which refetches the list; otherwise the only choice closes the screen.
            if (_parameter.IsFailed)
            {
                if (_parameter.EnableRetry)
                {
                    CommonAlert.Show(string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError)
                        , CommonAlert.CA_YESNO
                        , () => {
                            InitGiftList(true);
                        }
                        , () => {
                            OnClose();
                        }
                    );
                }
                else
                {
                    CommonAlert.Show(_parameter.UserError
                        , CommonAlert.CA_OK
                        , () => {
                            OnClose();
                        }
                    );
                }
                return;
            }
        }

        Master master = SingletonBehaviour<Master>.Instance;

        // 一覧を削除する
        foreach (Transform t in GiftsScrollView.FindChild("Content"))
        {
            UnityEngine.Object.Destroy(t.gameObject);
        }
        GiftsScrollView.FindChild("Content").DetachChildren();

        // The reply must hold a "result" dictionary with a "gift" list. If "result" is missing or
        // is not a dictionary, the empty message is shown.
        Hashtable response = _parameter.Response;
        if (response.Contains("result") && response["result"] is IDictionary)
        {
            Hashtable result = new Hashtable((IDictionary)response["result"]);

            IList gifts = result["gift"] as IList;
            if (gifts != null)
            {
                // Each entry is cast to Dictionary<string, object>; an entry of any other type
                // throws InvalidCastException from the foreach.
                foreach (Dictionary<string, object> gift in gifts)
                {
                    GiftBase giftbase = AddGift();
                    giftbase.TitleText.text = JsonUtil.getStringValue(gift, "title");
                    giftbase.InfoText.text = PRIROVEL.Utility.Text.ReplaceBreak(JsonUtil.getStringValue(gift, "body"));
                    int itemcnt = JsonUtil.getIntValue(gift, "itemCnt");
                    giftbase.ItemCnt = itemcnt;
                    // For example, itemCnt 3 is shown as "×3".
                    giftbase.ItemCntText.text = "×" + itemcnt;
                    int itemNo = JsonUtil.getIntValue(gift, "itemNo");
                    giftbase.ItemNo = itemNo;
                    // Numbers below 2000000 are looked up as cards and drawn with CharaFrame from
                    // the card's thumbnail name, which is ImageBaseName plus "_th". Other numbers
                    // are looked up as items and drawn with ItemFrame. For example, 1500 goes to
                    // CardEntity, while 2000000 and 2000005 go to ItemEntity. An unknown number
                    // leaves the Item slot empty, but the row is still added.
                    if (itemNo < 2000000)
                    {
                        if (master.FindEntity<CardEntity>().Find(itemNo) != null)
                        {
                            GameObject characterFrameObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), resourceTag)) as GameObject;
                            characterFrameObj.transform.SetParent(giftbase.gameObject.transform.FindChild("Item"), false);
                            CardDetail card = master.FindEntity<CardEntity>().Find(itemNo);
                            characterFrameObj.GetComponent<CharaFrame>().SetParam(0
                                , card.ImageBaseName + "_th"
                                , card.ForceNo
                                , card.RareNo
                                , "DropChara."
                                , 0
                                , resourceTag
                                , 0);
                            characterFrameObj.GetComponent<CharaFrame>().callEventFirstPress = false;
                        }
                    }
                    else
                    {
                       if (master.FindEntity<ItemEntity>().Find(itemNo) != null)
                       {
                            GameObject itemFrameObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ItemFrame", typeof(GameObject), resourceTag)) as GameObject;
                            itemFrameObj.transform.SetParent(giftbase.gameObject.transform.FindChild("Item"), false);
                            itemFrameObj.GetComponent<ItemFrame>().SetItemFrame(itemNo, resourceTag);
                       }
                    }
                    giftbase.ItemNoText.text = "ItemNo:" + itemNo;
                    string sDate = JsonUtil.getStringValue(gift, "periodEnd");
                    // periodEnd is parsed with the current culture and written with InvariantInfo.
                    // Characters in the pattern that are not format specifiers are copied
                    // literally, so the label appears before the date and time.
                    DateTime dDate = DateTime.Parse(sDate);
                    giftbase.LimitText.text = dDate.ToString("受取期限 yyyy/MM/dd HH:mm", DateTimeFormatInfo.InvariantInfo);
                    int giftNo = JsonUtil.getIntValue(gift, "giftNo");
                    giftbase.GiftNo = giftNo;

                    // The per-row receive handler captures this row. It raises only the scroll
                    // cover and IsUpdateNow, not the overall cover. It then sends a one-gift
                    // request whose UserData list lets setGiftCmdDelegate name the item received.
                    giftbase.ReceiveButton.onClick.AddListener(
                        () =>
                        {
                            // コールド表示開始.
                            ScrollViewCoverImage.enabled = true;
                            IsUpdateNow = true;

                            List<int> giftList = new List<int>();
                            giftList.Add(giftbase.GiftNo);
                            Debug.Log("Receive Request GiftNo:" + giftbase.GiftNo);

                            List<GiftBase> giftBaseList = new List<GiftBase>(); ;
                            giftBaseList.Add(giftbase);
                            SoundManager.Play("SE_SYS_TOUCH");
                            GameRequest.Gift.SetGiftCmd(giftList, setGiftCmdDelegate, giftBaseList);
                        }
                    );
                }

                // A present gift array, even an empty one, hides the empty notice and shows the
                // scrollbar.
                GiftsScrollView.FindChild("Message").gameObject.SetActive(false);
                GiftsScrollView.FindChild("Scrollbar").gameObject.SetActive(true);
            }
            else
            {
                GiftsScrollView.FindChild("Message").gameObject.SetActive(true);
                GiftsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
            }
            if (gifts != null && GiftsScroll)
            {
                // Reset with the number of entries in the reply.
                GiftsScroll.ResetScroll(gifts.Count);
            }
        }
        else
        {
            GiftsScrollView.FindChild("Message").gameObject.SetActive(true);
            GiftsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
            if (GiftsScroll)
            {
                GiftsScroll.ResetScroll(0);
            }
        }
        // Covers come down before chkGiftListNum refreshes the bulk buttons from the rebuilt
        // GiftList.
        EndUpdate();

        chkGiftListNum();
    }
    /// <summary>
    /// Handles the reply to every receive request, whether it came from one row or a bulk action.
    /// UserData carries the GiftBase list sent with the request.
    /// </summary>
    private void setGiftCmdDelegate(RequestParameter _parameter)
    {
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, forceMovingDelegate))
        {
            return;
        }
        if (_parameter != null)
        {
            Debug.Log(_parameter.ResponseText);
            if (_parameter.IsFailed)
            {
                if (_parameter.EnableRetry)
                {
                    CommonAlert.Show(string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError)
                        , CommonAlert.CA_YESNO
                        , () => {
                            // The retry rebuilds the number list from the same GiftBase objects in
                            // UserData. It then resends with the retry flag, so the same gifts are
                            // requested again.
                            IList<GiftBase> setGiftList = _parameter.UserData as IList<GiftBase>;
                            List<int> giftList = new List<int>();
                            foreach (GiftBase giftbases in setGiftList)
                            {
                                giftList.Add(giftbases.GiftNo);
                            }
                            GameRequest.Gift.SetGiftCmd(giftList, setGiftCmdDelegate, setGiftList, true);
                        }
                        , () => {
                            OnClose();
                        }
                    );
                }
                else
                {
                    CommonAlert.Show(_parameter.UserError
                        , CommonAlert.CA_OK
                        , () => {
                            OnClose();
                        }
                    );
                }
                return;
            }
        }

        Master master = SingletonBehaviour<Master>.Instance;

        Hashtable response = _parameter.Response;
        // A missing or non-dictionary result skips the alert and the sound, and goes straight to
        // EndUpdate.
        if (response.Contains("result") && response["result"] is IDictionary)
        {
            Hashtable result = new Hashtable((IDictionary)response["result"]);

            IList gifts = result["gift"] as IList;
            Debug.Log(gifts);
            if (gifts != null)
            {
                foreach (System.Object os in gifts)
                {
                    Debug.Log("Receive Success  giftNo:" + os);
                }
            }
            // The reply's gift list picks the message. More than one entry shows a count; exactly
            // one names the item. None, or a missing list, shows no alert, so InitGiftList does
            // not run and the rows stay as they were.
            if (gifts != null && gifts.Count > 1)
            {
                // For example, a reply with three entries reports 3 gifts received.
                CommonAlert.Show(string.Format("プレゼントを" + gifts.Count + "件受け取りました。")
                    , CommonAlert.CA_YES
                    , () => {
                        InitGiftList();
                    }
                );
            }
            else if(gifts != null && gifts.Count == 1)
            {
                // With one gift, the name comes from the first GiftBase in UserData rather than
                // from the reply.
                IList<GiftBase> setGiftList = _parameter.UserData as IList<GiftBase>;
                GiftBase giftbase = setGiftList[0];
                RareEntity rareEntity = master.FindEntity<RareEntity>();
                string itemName = string.Empty;
                // Same 2000000 split as the list. A card name joins NickName and Name, and an item
                // name uses Name. A RareNo above 0 appends the rarity name; for example, RareNo 0
                // adds nothing. An unknown number leaves the name empty.
                if (giftbase.ItemNo < 2000000)
                {
                    CardDetail card = master.FindEntity<CardEntity>().Find(giftbase.ItemNo);
                    if (card != null) itemName = card.NickName + " " + card.Name;
                    if(card != null && card.RareNo > 0)
                    {
                        itemName += " " + rareEntity.Find(card.RareNo).Name;
                    }
                    CommonAlert.Show("" + itemName + " ×" + giftbase.ItemCnt + " を受け取りました。"
                    , CommonAlert.CA_YES
                    , () => {
                        InitGiftList();
                    }
                    );
                }
                else
                {
                    ItemDetail item = master.FindEntity<ItemEntity>().Find(giftbase.ItemNo);
                    if (item != null) itemName = item.Name;
                    if(item != null && item.RareNo > 0)
                    {
                        itemName += " " + rareEntity.Find(item.RareNo).Name;
                    }
                    CommonAlert.Show("" + itemName + " ×" + giftbase.ItemCnt + " を受け取りました。"
                    , CommonAlert.CA_YES
                    , () => {
                        InitGiftList();
                    }
                    );
                }
            }

            // Plays whenever the result is present, including when no alert was shown.
            playSe();
        }
        EndUpdate();

        // GiftList still holds the rows here; it is only rebuilt when the alert's InitGiftList
        // runs.
        chkGiftListNum();
    }

    /// <summary>
    /// 受取履歴取得
    /// </summary>
    /// <param name="_parameter"></param>
    private void getLostListCmdDelegate(RequestParameter _parameter)
    {
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, forceMovingDelegate))
        {
            return;
        }
        if (_parameter != null)
        {
            Debug.Log(_parameter.ResponseText);
            // History failures always offer retry, which resends only the history request.
            // Choosing no only lifts the covers, so the tabs can be used again.
            if (_parameter.IsFailed)
            {
                //エラーの場合

                CommonAlert.Show(string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError)
                    , CommonAlert.CA_YESNO
                    , () => {
                        GameRequest.Gift.GetLostListCmd(getLostListCmdDelegate);
                    }
                    , () => {
                        EndUpdate();
                    }
                );
                return;
            }
        }

        // The master tables are read below to draw card and item frames.
        Master master = SingletonBehaviour<Master>.Instance;

        // 一覧を削除する
        foreach (Transform t in ReceiveLogsScrollView.FindChild("Content"))
        {
            UnityEngine.Object.Destroy(t.gameObject);
        }
        ReceiveLogsScrollView.FindChild("Content").DetachChildren();

        Hashtable response = _parameter.Response;
        if (response.Contains("result") && response["result"] is IDictionary)
        {
            Hashtable result = new Hashtable((IDictionary)response["result"]);

            IList gifts = result["gift"] as IList;

            if (gifts != null)
            {
                foreach (Dictionary<string, object> gift in gifts)
                {
                    ReceiveLogBase receivelogbase = AddReceiveLog();
                    receivelogbase.TitleText.text = JsonUtil.getStringValue(gift, "title");
                    receivelogbase.InfoText.text = PRIROVEL.Utility.Text.ReplaceBreak(JsonUtil.getStringValue(gift, "body"));
                    // The count is only displayed here; unlike gift rows, it is not stored on the
                    // row.
                    receivelogbase.ItemCntText.text = "×" + JsonUtil.getIntValue(gift, "itemCnt");
                    int itemNo = JsonUtil.getIntValue(gift, "itemNo");
                    receivelogbase.ItemNoText.text = "ItemNo:" + itemNo;
                    // Same 2000000 split between card and item lookups as in the gift list.
                    if (itemNo < 2000000)
                    {
                        if (master.FindEntity<CardEntity>().Find(itemNo) != null)
                        {
                            GameObject charaFrameObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), resourceTag)) as GameObject;
                            charaFrameObj.transform.SetParent(receivelogbase.gameObject.transform.FindChild("Item"), false);
                            CardDetail card = master.FindEntity<CardEntity>().Find(itemNo);
                            charaFrameObj.GetComponent<CharaFrame>().SetParam(0
                                , card.ImageBaseName + "_th"
                                , card.ForceNo
                                , card.RareNo
                                , "DropChara."
                                , 0
                                , resourceTag
                                , 0);
                            charaFrameObj.GetComponent<CharaFrame>().callEventFirstPress = false;
                        }
                    }
                    else
                    {
                        if (master.FindEntity<ItemEntity>().Find(itemNo) != null)
                        {
                            GameObject itemFrame = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ItemFrame", typeof(GameObject), resourceTag)) as GameObject;
                            itemFrame.transform.SetParent(receivelogbase.gameObject.transform.FindChild("Item"), false);
                            itemFrame.GetComponent<ItemFrame>().SetItemFrame(itemNo, resourceTag);
                        }
                    }
                    // createDate takes the place of periodEnd here, and is formatted the same way.
                    string sDate = JsonUtil.getStringValue(gift, "createDate");
                    DateTime dDate = DateTime.Parse(sDate);
                    receivelogbase.LimitText.text = dDate.ToString("受取日時 yyyy/MM/dd HH:mm", DateTimeFormatInfo.InvariantInfo);
                    int giftNo = JsonUtil.getIntValue(gift, "giftNo");
                    // GiftNo is stored on the row, but history rows get no receive handler.
                    receivelogbase.GiftNo = giftNo;
                }

                ReceiveLogsScrollView.FindChild("Message").gameObject.SetActive(false);
                ReceiveLogsScrollView.FindChild("Scrollbar").gameObject.SetActive(true);
            }
            else
            {
                ReceiveLogsScrollView.FindChild("Message").gameObject.SetActive(true);
                ReceiveLogsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
            }
            // Unlike in the gift list, the reset always runs, with 0 when the array is missing.
            RecieveLogScroll.ResetScroll(gifts != null ? gifts.Count : 0);
        }
        else
        {
            ReceiveLogsScrollView.FindChild("Message").gameObject.SetActive(true);
            ReceiveLogsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
            RecieveLogScroll.ResetScroll(0);
        }
        EndUpdate();
    }

    /// <summary>
    /// Sends every gift number in GiftList as one request and passes GiftList itself as UserData.
    /// With an empty list it returns before any cover or sound.
    /// </summary>
    public void ReceiveAllGift()
    {
        // アイテムがない場合
        if (GiftList.Count == 0)
        {
            return;
        }

        List<int> giftList = new List<int>();
        foreach (GiftBase gift in GiftList)
        {
            Debug.Log("Receive Request GiftNo:" + gift.GiftNo);
            giftList.Add(gift.GiftNo);
        }
        SoundManager.Play("SE_SYS_TOUCH");
        this.StartUpdate();
        GameRequest.Gift.SetGiftCmd(giftList, setGiftCmdDelegate, GiftList);
    }

    public void ReceiveGiftExceptMember()
    {
        // Collects only gifts numbered 2000000 or above, skipping the card range, into a fresh
        // list that becomes UserData. If none qualify, it returns without a request. For example,
        // gifts numbered 1200 and 2000010 send only 2000010.
        List<int> giftList = new List<int>();
        List<GiftBase> GiftBaseList = new List<GiftBase>();
        foreach (GiftBase gift in GiftList)
        {
            if (gift.ItemNo < 2000000)
            {
                continue;
            }
            Debug.Log("Receive Request GiftNo:" + gift.GiftNo);
            giftList.Add(gift.GiftNo);
            GiftBaseList.Add(gift);
        }
        // アイテムがない場合
        if (GiftBaseList.Count == 0)
        {
            return;
        }

        SoundManager.Play("SE_SYS_TOUCH");
        this.StartUpdate();
        GameRequest.Gift.SetGiftCmd(giftList, setGiftCmdDelegate, GiftBaseList);
    }

    //******************************
    // Set active Back to Menu Button .
    //******************************
    private void setBackButton()
    {
        GameObject canvasObj = GameObject.Find("Canvas");
        // Parents the button to the Canvas first, so its anchored position resolves there. It then
        // subtracts that anchoredPosition and adds a 40, 40 offset. Finally it reparents the
        // button under this screen, keeping world position, so the button stays in place and is
        // destroyed with the screen.
        ButtonBack = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), resourceTag)) as GameObject;
        ButtonBack.transform.SetParent(canvasObj.transform, false);
        Vector3 vec = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
        ButtonBack.transform.localPosition -= vec;
        ButtonBack.transform.localPosition += new Vector3(40, 40, 0);
        ButtonBack.name = "ButtonBack";
        ButtonBack.transform.SetParent(transform, true);
        // GetComponentInParent searches the object itself first, so a Button on ButtonBack is
        // found before one on any parent.
        ButtonBack.GetComponentInParent<Button>().onClick.AddListener(
            () =>
            {
                SoundManager.Play("SE_SYS_MODORU");
                OnClose();
            });
    }

    private void playSe()
    {
        SoundManager.Play("SE_SYS_GETS");
    }

    /// <summary>
    /// Bulk receive is enabled when any gift is listed. Except-member receive is enabled only when
    /// at least one gift is numbered 2000000 or above, which matches the filter in
    /// ReceiveGiftExceptMember. For example, a list of only card gifts disables the second button.
    /// </summary>
    private void chkGiftListNum()
    {
        if (ReceiveGiftAkkBtn)
        {
            if (GiftList.Count == 0)
            {
                ReceiveGiftAkkBtn.interactable = false;
            }
            else
            {
                ReceiveGiftAkkBtn.interactable = true;
            }
        }

        if (ReceiveGiftExceptMemberBtn)
        {
            bool isExistMember = false;
            foreach (GiftBase gift in GiftList)
            {
                if (gift.ItemNo >= 2000000)
                {
                    isExistMember = true;
                    break;
                }
            }
            if (isExistMember)
            {
                ReceiveGiftExceptMemberBtn.interactable = true;
            }
            else
            {
                ReceiveGiftExceptMemberBtn.interactable = false;
            }
        }

    }
}
