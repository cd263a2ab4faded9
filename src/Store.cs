/*
 * Runs the in-app purchase screen as a single persistent instance; the text and button wiring
 * point to a paid-currency shop. Start calls init, which looks up child objects by path, starts
 * the window animations, asks StoreManager for the product list, builds one row per product that
 * appears in both StoreManager.NameTable and the server list, and wires the back, Web and buy
 * buttons. A buy click shows the mask and starts a once-a-second network poll before
 * StoreManager.buy runs, and isBuying blocks a second purchase until HideMask clears it. The mask
 * stays up until the BgBase1 animation callback sets tmpPos back to orgPos. The static OnClose
 * closes any open web view, destroys the back button, unloads the "Store" resources, runs
 * closeCallback and unloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

//ストアシーンクラス
public class Store : PFScene
{
    //クローズdelegate
    protected static UnityEngine.Events.UnityAction closeCallback;

    //シーン名
    protected static string sceneName = "Store";
    //回転係数
    private static float rot = 10f;
    //Webボタン名１
    private static string button1 = string.Empty;
    //Webボタン名２
    private static string button2 = string.Empty;
    //不所持リストの高さ
    private static float normalListHeight = 300f;
    //リストの下限値
    private static float normalListBottom = -180f;

    //シーンオブジェクト
    private GameObject SceneBase;
    //下地１
    private GameObject BgBase1;
    //左歯車
    private GameObject GearLeft;
    //右歯車
    private GameObject GearRight;
    //マーキーオブジェクト
    private GameObject MarqueeObject;
    //タイトルオブジェクト
    private GameObject TitleObject;
    //マスク
    private GameObject ImageMask;
    //Webボタン１
    private GameObject WebButton1;
    //Webボタン２
    private GameObject WebButton2;
    //Webボタン名１
    private GameObject ButtonText1;
    //Webボタン名２
    private GameObject ButtonText2;
    //スクロールオブジェクト
    private ScrollRect ScrollObject;
    //スクロールパネル
    private GameObject ScrollPanel;
    //歯車の回転処理のオンオフ
    private bool bRot;
    //生成したAlertがある場所
    private GameObject canvas;
    //本画面を閉じるボタン
    private static GameObject ButtonBackPrefab;
    //マスク表示状態フラグ
    private bool maskState;
    //購入処理実行状態
    private bool isBuying;
    //初期位置
    private Vector3 orgPos;
    //移動中の位置
    private Vector3 tmpPos;

    /// <summary>
    /// Cached singleton; the getter searches the scene with FindObjectOfType only while the cache
    /// is null, so it can still return null if no Store exists.
    /// </summary>
    private static Store instance;
    public static Store Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (Store)FindObjectOfType(typeof(Store));
            }

            return instance;
        }
    }
    /// <summary>
    /// closeCallback is cleared before the duplicate check, so SetCloseCallback has to be called
    /// after this Awake runs, or the callback is lost.
    /// </summary>
    public void Awake()
    {
        closeCallback = null;
        if (this != Instance)
        {
            // Destroys only the duplicate Store component, not its GameObject.
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    //初期化処理（Awake()）
    private void init()
    {
        //座標移動用
        orgPos = this.gameObject.transform.localPosition;
        // tmpPos.y is set to 2000, which differs from orgPos.y, and HideMask uses that difference
        // to keep the mask up until subCallBack copies orgPos back into tmpPos.
        tmpPos = orgPos;
        tmpPos.y = 2000f;
        this.gameObject.transform.localPosition = tmpPos;

        //WebViewの下部ボタン名
        button1 = LocalizedString.Get("storeButtonL");
        button2 = LocalizedString.Get("storeButtonR");

        //各所をルートで発見
        GameObject ScrollView = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect").gameObject;
        // Every lookup below chains .gameObject onto FindChild, so a renamed or moved child makes
        // init throw at that line.
        ScrollObject = ScrollView.GetComponent<ScrollRect>();
        SceneBase = this.gameObject;
        BgBase1 = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
        GearLeft = this.gameObject.transform.FindChild("HeaderBase/ImageGearLeft").gameObject;
        GearRight = this.gameObject.transform.FindChild("HeaderBase/ImageGearRight").gameObject;
        ScrollPanel = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase").gameObject;
        MarqueeObject = this.gameObject.transform.FindChild("HeaderBase/MarqueeBase/StoreMarquee").gameObject;
        TitleObject = this.gameObject.transform.FindChild("HeaderBase/HeaderBase/StoreTextHeader").gameObject;
        ImageMask = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ImageMask").gameObject;
        WebButton1 = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/Image/Button1").gameObject;
        WebButton2 = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/Image/Button2").gameObject;
        ButtonText1 = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/Image/Button1/Text").gameObject;
        ButtonText2 = this.gameObject.transform.FindChild("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/Image/Button2/Text").gameObject;
        // canvas becomes the parent of this screen, the back button and the web views, so it must
        // be found before setBackButton and openWebView run.
        canvas = GameObject.Find("AlertCanvas");


        //この画面のふるまい（ウィンドウの広がってくる様子）
        SceneBase.GetComponent<WindowAnimation>().Duration = 0.3f;
        SceneBase.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);

        //この画面のふるまい（ウィンドウの広がってくる様子）
        BgBase1.GetComponent<WindowAnimation>().Duration = 0.3f;
        // Only the BgBase1 animation has a callback; when it finishes, subCallBack stops the gears
        // and lifts the mask shown below.
        BgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);

        //StoreManagerから課金アイテムリストの取得
        StoreManager.Instance.StoreGetItemInfo();

        //マスク表示
        ShowMask();

        //生成したAlertがある場所に親子付けし、前面に来るようにする
        this.gameObject.transform.SetParent(canvas.transform);

        // Creates the back button in the static ButtonBackPrefab field, which OnClose later
        // destroys.
        setBackButton();

        //購入ボタンイベントをセット
        setBuyButton();

        // The scroll position is clamped again on every scroll change.
        ScrollObject.onValueChanged.AddListener((Vector2 vector2) =>
        {
            controllScroll(vector2);
        });

        ButtonText1.GetComponent<Text>().text = button1;
        ButtonText2.GetComponent<Text>().text = button2;

        WebButton1.GetComponent<Button>().onClick.AddListener(() =>
        {
            playSe();
            openWebView(WebViewController.Mode.Payment);
        });

        WebButton2.GetComponent<Button>().onClick.AddListener(() =>
        {
            playSe();
            openWebView(WebViewController.Mode.Commercial);
        });

        //マーキー
        MarqueeObject.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Store_Store));

        //タイトル表示
        string text = LocalizedString.Get("storeTitle");
        TitleObject.GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Stores the callback that OnClose runs just before the scene is unloaded; passing nothing
    /// clears it.
    /// </summary>
    public static void SetCloseCallback(UnityEngine.Events.UnityAction callback = null)
    {
        closeCallback = callback;
    }

    //Dictionary順番整頓メソッド
    private static List<KeyValuePair<string, int>> sort(Dictionary<string, int> dic)
    {
        //Dictionaryから型指定でListを出力
        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(dic);

        //Valueでソート
        list.Sort
        (
            delegate (KeyValuePair<string, int> x, KeyValuePair<string, int> y)
            {
                // Sorts ascending by Value, e.g. 3 and 1 give 2, so 1 comes first; List.Sort is
                // not stable, so entries with equal values have no fixed order.
                return (x.Value - y.Value);
            }
        );

        return list;
    }

    //購入ボタンイベント
    private void setBuyButton()
    {
        //商品リストの取得
        string itemList = StoreManager.Instance.getItemList();

        // A null or empty list returns without building any rows.
        if (null == itemList || 0 == itemList.Length)
        {
            return;
        }

        //商品リストのJSON化
        IList messageData = (IList)Json.Deserialize(itemList);


        // Rows follow the ascending NameTable values, not the server order; a product that is
        // missing from either source gets no row.
        if (null != messageData)
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            // Each NameTable value must be a numeric string, because int.Parse throws on anything
            // else.
            foreach (string key in StoreManager.NameTable.Keys)
            {
                //StoreManagerの名前テーブルを辞書化
                dic.Add(key, int.Parse((string)StoreManager.NameTable[key]));
            }

            //ソート
            List<KeyValuePair<string, int>> list = sort(dic);

            //ソートした名前テーブルと実際に受け取った課金商品リストにある名前で整合性をとりつつデータを送る
            foreach (KeyValuePair<string, int> pair in list)
            {
                //任意のkeyのみ処理
                foreach (IDictionary messageList in messageData)
                {
                    string productId = (string)messageList["product_id"];
                    // Only the first server entry with a matching product_id is used, because the
                    // inner loop then breaks.
                    if (pair.Key.Equals(productId))
                    {
                        string name = (string)messageList["name"];
                        string price = (string)messageList["price"];
                        int amounts = StoreManager.Instance.getAmountsCount(productId);
                        int free = StoreManager.Instance.getFreeCount(productId);
                        int total = amounts + free;
                        // The NameTable value becomes the row index, e.g. "3" names the row
                        // "storeItem.3".
                        int index = pair.Value;
                        addData(index, name, total, price, amounts, free, productId);
                        break;
                    }
                }
            }
        }

    }

    //商品データの追加処理
    private void addData(int index, string title, int total, string price, int charge, int free, string itemCode)
    {
        //新たなデータを追加
        GameObject obj = Instantiate(PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("StoreItem", typeof(GameObject), "Store")) as GameObject;
        // If either prefab fails to load, the method returns without adding a complete row.
        if (null == obj)
        {
            return;
        }

        GameObject frame = Instantiate(PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("ItemFrame", typeof(GameObject), "Store")) as GameObject;
        if (null == frame)
        {
            return;
        }

        obj.transform.SetParent(ScrollPanel.transform);
        // The later FindChild paths start with this name, so the row has to be renamed before they
        // run.
        string name = "storeItem." + index.ToString();
        obj.name = name;
        // Resets the scale after SetParent, because SetParent keeps world transforms by default
        // and can change localScale.
        obj.transform.localScale = new Vector3(1, 1, 1);

        //タイトルを返信されたデータに合わせて変更
        GameObject titleObject = ScrollPanel.transform.FindChild(name + "/ImageTitleFrame/TextNumTitle").gameObject;
        titleObject.GetComponent<Text>().text = title;

        //価格を返信されたデータに合わせて変更
        GameObject priceObject = ScrollPanel.transform.FindChild(name + "/ImagePriceFrame/TextPriceTitle").gameObject;
        priceObject.GetComponent<Text>().text = price;

        string freeAmounts = string.Empty;
        string chargeAmounts = string.Empty;
        string infoText = LocalizedString.Get("storeMain");
        // The charge count always fills the "storeMain" text; the "storeFree" text is added after
        // a space only when free is above zero, e.g. charge 100 and free 20 give both texts, and
        // free 0 gives the main text alone.
        chargeAmounts = string.Format(infoText, charge);
        if (0 < free)
        {
            string freeText = LocalizedString.Get("storeFree");
            freeAmounts = string.Format(freeText, free);
            chargeAmounts += " " + freeAmounts;
        }

        //個数の変更
        GameObject infoTextObject = ScrollPanel.transform.FindChild(name + "/ImageTitleFrame/TextInfo").gameObject;
        infoTextObject.GetComponent<Text>().text = chargeAmounts;

        setListener(name + "/ButtonFrame/ImageButtonBg/Button", itemCode);

        GameObject iconObject = ScrollPanel.transform.FindChild(name + "/ImageIcon").gameObject;
        //フレームを設定
        frame.GetComponent<ItemFrame>().SetItemFrame(2000003, "Store", null);

        frame.transform.SetParent(iconObject.transform);
        // Anchors and pivot are set to the top-left, so the zero localPosition below puts the
        // frame's top-left corner at the icon's origin.
        frame.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        frame.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        frame.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        frame.transform.localPosition = Vector3.zero;

    }

    //それぞれの商品ボタンに機能を紐づけ
    private void setListener(string buttonName, string itemCode)
    {
        GameObject buttonObject = ScrollPanel.transform.FindChild(buttonName).gameObject;

        // Each click starts a new coroutine, and the isBuying check inside it drops clicks made
        // while a purchase is running.
        buttonObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            StartCoroutine(buyCoroutine(itemCode));
        });
    }

    //処理をコルーチンで実行するために包含
    private IEnumerator buyCoroutine(string itemCode)
    {
        // isBuying is cleared only in HideMask, so every path that ends a purchase must go through
        // HideMask.
        if (!isBuying)
        {
            isBuying = true;
            playSe();
            //マスク表示
            ShowMask();

            // The network poll starts before the purchase, and the short wait lets a frame pass
            // before StoreManager.buy is called.
            StartCoroutine(networkCoroutine());
            yield return new WaitForSeconds(0.01f);

            //購入レシート処理開始
            StoreManager.Instance.buy(itemCode);
        }

    }

    //ネットワーク状態を１秒ごとに取り込んでエラーハンドリングを行えるようにするコルーチン
    private IEnumerator networkCoroutine()
    {
        // The check runs one second after the start and re-queues itself each second while the
        // mask is shown and the network is reachable; it stops once HideMask clears maskState, or
        // after showing the error alert.
        yield return new WaitForSeconds(1f);
        if (maskState)
        {
            if (!checkNetwork())
            {
                string errorMes = LocalizedString.Get("storeErrorNetwork");
                CommonAlert.Show(errorMes, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                //マスク更新
                HideMask();
            }
            else
            {
                StartCoroutine(networkCoroutine());
            }
        }
    }

    //ネットワーク状態の確認
    private bool checkNetwork()
    {
        bool isConnect = false;
        // Reachability values not listed here leave isConnect false.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                isConnect = false;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                isConnect = true;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                isConnect = true;
                break;
        }

        return isConnect;
    }

    //マスク表示メソッド
    public void ShowMask()
    {
        //マスクが存在する分岐
        if (null != ImageMask)
        {
            //操作を無効化
            ImageMask.SetActive(true);
            // networkCoroutine reads maskState to decide whether to keep polling.
            maskState = true;
        }
    }

    //マスク非表示メソッド
    public void HideMask()
    {
        // isBuying and the load indicator are reset even when the early return below leaves the
        // mask in place.
        isBuying = false;
        LoadIndicator.Instance.Hide(false);

        //座標移動分岐
        if (tmpPos.y != orgPos.y)
        {
            //スワイプの動作が終わってないのでスワイプ処理に影響を与えない
            return;
        }

        //マスクが存在する分岐
        if (null != ImageMask)
        {
            //操作を有効化
            ImageMask.SetActive(false);
            maskState = false;
        }
    }

    //WebView表示処理
    private void openWebView(WebViewController.Mode mode)
    {
        //URLを開く
        WebViewController.OpenWebView(mode, null, null);

        //生成したオブジェクトがある場所に親子付けし、前面に来るようにする
        GameObject webView = GameObject.Find("WebViewObject2(Clone)");
        if (null != webView)
        {
            webView.transform.SetParent(canvas.transform);
        }

        GameObject webViewPrefab = GameObject.Find("WebViewObject(Clone)");
        if (null != webViewPrefab)
        {
            webViewPrefab.transform.SetParent(canvas.transform);
        }
    }

    //スクロール処理によるリストの高さ変更メソッド
    private void controllScroll(Vector2 vector2)
    {
        //座標取得
        float maxY = ScrollPanel.GetComponent<RectTransform>().sizeDelta.y;
        // This local tmpPos hides the field of the same name, so clamping here never affects the
        // HideMask check.
        Vector3 tmpPos = ScrollPanel.transform.localPosition;

        //Y座標判定分岐（不所持リスト）
        if (tmpPos.y > (maxY - normalListHeight))
        {
            ScrollPanel.transform.localPosition = new Vector3(tmpPos.x, (maxY - normalListHeight), 0);
        }
        else if (tmpPos.y < (normalListBottom))
        {
            ScrollPanel.transform.localPosition = new Vector3(tmpPos.x, normalListBottom, 0);
        }

    }

    //オブジェクト回転メソッド
    private void gearRotate()
    {
        //回転オン
        if (bRot)
        {
            // Turns the gears 10 degrees per frame in opposite directions, so their speed depends
            // on the frame rate.
            Vector3 vector3 = new Vector3(0, 0, rot);

            Vector3 vectorReverce = new Vector3(0, 0, -rot);

            GearLeft.transform.Rotate(vector3);
            GearRight.transform.Rotate(vectorReverce);
        }
    }

    //コールバック
    private void subCallBack()
    {
        // Runs at the end of the BgBase1 animation; tmpPos is reset before HideMask so its
        // position check passes.
        bRot = false;
        tmpPos = orgPos;

        //マスク非表示
        HideMask();
    }

    //コールバック
    private void startCallBack()
    {

    }

    /// <summary>
    /// If the inherited SceneName is null or empty, init never runs and the gears stay still.
    /// </summary>
    public virtual void Start()
    {
        if (string.IsNullOrEmpty(SceneName))
        {
            return;
        }
        init();

        // Gears spin from here until subCallBack turns them off.
        bRot = true;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        //戻るボタンが押されたかどうかをチェック
        if (PFSceneManager.Instance.IsBackPressed(this.gameObject))
        {
            // A back press closes the web view if that scene is loaded; otherwise it closes the
            // store.
            Debug.Log("Back key pressed in " + SceneName);
            GameObject webView =
            PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (null != webView)
            {
                WebViewController.OnClose();
            }
            else
            {
                OnClose();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Backspace)
                || Input.GetKeyDown(KeyCode.Escape))
        {
            // Other Backspace or Escape presses check a moment later whether the mask should come
            // down.
            StartCoroutine(checkCoroutine());
        }
        gearRotate();
    }

    //オート＋キャンセルで強制終了が入った時のマスク更新保険メソッド
    private IEnumerator checkCoroutine()
    {
        yield return new WaitForSeconds(0.01f);
        // The mask is hidden only when no "Alert(Clone)" is left under canvas.
        if (null == canvas.transform.FindChild("Alert(Clone)"))
        {
            HideMask();
        }
    }

    public virtual void OnDestroy()
    {
    }

    //本画面閉じるボタンのメソッド（静的）
    public static void OnClose()
    {
        // This is static, so it uses only static fields such as ButtonBackPrefab, closeCallback
        // and sceneName.
        LoadIndicator.Instance.Hide(false);
        playSe(278);
        // WebViewが開いている分岐 ※TAPJOYの導線が開いている場合の連携
        GameObject webView =
            PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
        if (null != webView)
        {
            WebViewController.OnClose();
        }

        // Destroys the back button, which sits under canvas and not under this screen.
        Destroy(ButtonBackPrefab);
        CameraUtil.Init();

        //リソースマネージャCatch
        if (null != PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance)
        {
            //リソースマネージャー退去
            PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Unload("Store");
        }

        // The callback runs while the scene is still loaded, before UnloadScene.
        if (null != closeCallback)
            closeCallback();
        // シーン削除
        PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(sceneName);
    }

    public void setBackButton()
    {
        // Requires canvas from init, because the button is placed under canvas right away.
        ButtonBackPrefab = Instantiate(PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "Store")) as GameObject;
        ButtonBackPrefab.transform.SetParent(canvas.transform);
        // Subtracts the prefab's anchoredPosition and adds (40,40); e.g. with anchoredPosition
        // (10,20), localPosition moves by (30,20).
        Vector3 back = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
        ButtonBackPrefab.transform.localPosition -= back;
        ButtonBackPrefab.transform.localPosition += new Vector3(40, 40, 0);
        ButtonBackPrefab.name = "StoreButtonBack";
        UnityEngine.Events.UnityAction action = (() =>
        {
            OnClose();
        });

        // GetComponentInParent checks the button object itself first, then its parents.
        ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// Sound 275 is the default click sound; OnClose passes 278.
    /// </summary>
    private static void playSe(int playNum = 275)
    {
        SoundManager.Play(playNum, -1, 100, false, false);
    }
}
