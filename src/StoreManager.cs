/*
 * Runs in-app purchases through one persistent component that sets up the native purchase,
 * callback and push plugins and sends all of their JSON replies into CallBack. StoreGetItemInfo
 * loads the catalogue from the game server into shared static tables, then asks the plugin for its
 * store list. buy asks the server whether the purchase may go ahead; buyCheck then starts the
 * native purchase, shows the age dialog or shows a limit alert. A purchase receipt is passed to
 * Update through static fields and sent to the server for checking. On acceptance the cached gem
 * total is updated and the item is consumed, and the Consume reply shows the completion alert.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using PRIROVEL.Engine;
using GameRequest;

/// <summary>
/// ゲーム内課金の管理
/// </summary>
public class StoreManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; in this class it is assigned only by that getter.
    /// </summary>
    static StoreManager storeInstance;                      //インスタンス
    /// <summary>
    /// Holds two entries per product: the product id with ".free" and with ".amounts" appended,
    /// each mapped to a decimal string. For example, an item with id "gem100", amounts 100 and
    /// free_amounts 10 gives "gem100.amounts" → "100" and "gem100.free" → "10". SetList fills it;
    /// getFreeCount and getAmountsCount read it.
    /// </summary>
    public static Hashtable AmountTable = new Hashtable();           //無料単位数/購入単位数
    /// <summary>
    /// Filled by setDetail with Add, so it must be cleared by SetList before each native list
    /// reply, or a repeated product id throws.
    /// </summary>
    public static Hashtable TitleTable = new Hashtable();            //商品タイトル
    /// <summary>
    /// Display price strings from the native list reply, keyed by product id, and filled the same
    /// way as TitleTable.
    /// </summary>
    public static Hashtable PriceTable = new Hashtable();            //商品価格
    /// <summary>
    /// Maps each server product id to its zero-based position in the server "items" array, stored
    /// as a string.
    /// </summary>
    public static Hashtable NameTable = new Hashtable();         //商品id
    /// <summary>
    /// Maps product id to the server's "iab_price" string. buy and acceptSignature read it with
    /// int.Parse, so a missing or non-numeric entry throws there.
    /// </summary>
    public static Hashtable ItemTable = new Hashtable();         //iabProductID
    /// <summary>
    /// Values are boxed longs taken from the native list's "purchase" field. A value of 1 makes buy
    /// and setDetail call Purchase instead of starting the server check. A successful Consume
    /// resets the entry to 0. buy unboxes the entry directly, so a product missing from this table
    /// throws.
    /// </summary>
    public static Hashtable HaveTable = new Hashtable();         //商品所持(１：商品未購入　２：商品所持)
    /// <summary>
    /// Raw JSON of the last non-empty native list reply, returned unchanged by getItemList.
    /// </summary>
    public static string itemList = string.Empty;        //商品一覧(決済サーバー用Json)
    /// <summary>
    /// Set by CallBack and cleared by Update, so receipt checking starts from Update on a later
    /// frame instead of inside the plugin callback. Only one receipt can wait at a time: a second
    /// one before the next frame overwrites receiptString.
    /// </summary>
    private static bool receiptCheck = false;       //購入完了フラグ
    private static string receiptString = string.Empty;     //購入レシートString
    /// <summary>
    /// Filled by the "GetCurrency" plugin reply and sent with the purchase report after Consume. It
    /// stays empty until that reply arrives.
    /// </summary>
    private string currency = string.Empty;                             //通貨設定
    /// <summary>
    /// Nonce kept by buyCheckSub so that buyCheckSubYes and buyCheckSubNo can echo it in their
    /// simulated BuyItem replies.
    /// </summary>
    private string unityPayload;                         //Unityエディタ(確認ダイアログ用)【DEBUG時のみ】
    /// <summary>
    /// Back button shown over the age dialog. It is created on first use and then reused by
    /// activating it again.
    /// </summary>
    private GameObject ButtonBackPrefab;
    //購入制限文言【通信エラー】
    private string connectError = "通信エラーが発生しました。\n通信環境の良いところで再度通信を行ってください。";
    /// <summary>
    /// All of these strings stay empty until buyInit loads them from LocalizedString.
    /// storeErrorGoogleNoResponse, storeErrorBuyOk and storeErrorBuyError are used as string.Format
    /// patterns with one argument.
    /// </summary>
    private static string storeAgeTitle = string.Empty;     //エディタ用年齢確認ダイアログ用文言<タイトル>
    private static string storeAgeMessage = string.Empty;   //エディタ用年齢確認ダイアログ用文言<メッセージ>
    private static string storeAgeInfo = string.Empty;      //エディタ用年齢確認ダイアログ用文言<但し書き>
    private static string storeAge15Under = string.Empty;       //エディタ用年齢確認ダイアログ用文言<15歳未満>
    private static string storeAge18Under = string.Empty;       //エディタ用年齢確認ダイアログ用文言<18歳未満>
    private static string storeAge18Over = string.Empty;        //エディタ用年齢確認ダイアログ用文言<18歳以上>
    private static string storeErrorNetwork = string.Empty;     //エラー文言【ネットワーク接続失敗】
    private static string storeErrorGoogleNoResponse = string.Empty;    //エラー文言【Googleサーバー接続失敗】
    private static string storeErrorCancel = string.Empty;      //エラー文言【キャンセル】
    private static string storeErrorBuyOk = string.Empty;       //エラー文言【購入完了】
    private static string storeErrorBuyError = string.Empty;    //エラー文言【購入失敗】
    private static string storeErrorLimit = string.Empty;       //エラー文言【購入制限金額を超えました】
    private static string storeErrorUnder15 = string.Empty;     //エラー文言【15歳以下です】
    private static string storeErrorUnder18 = string.Empty;     //エラー文言【18歳以下です】
    private static string storeErrorOver18 = string.Empty;      //エラー文言【18歳以上です】
    /// <summary>
    /// buyCheck saves these two when the server asks for an age check. The age dialog callbacks
    /// take no parameters, so setAge reads the purchase back from here.
    /// </summary>
    private static int checkPrice = 0; //確認用 販売額
    private static string checkItemCode = string.Empty;     //確認用 商品コード

    /// <summary>
    /// Created lazily: the first access makes a new GameObject, adds this component and marks it
    /// DontDestroyOnLoad so it survives scene loads. Unity then runs Start on it, which sets up the
    /// plugins.
    /// </summary>
    public static StoreManager Instance
    {
        get
        {
            if (storeInstance == null)
            {
                storeInstance = new GameObject("storeManager").AddComponent<StoreManager>();
                DontDestroyOnLoad(storeInstance.gameObject);
            }

            return storeInstance;
        }
    }

    /// <summary>
    /// Static guard shared by loadingStart, loadingEnd and loadingEndStatic. The indicator is shown
    /// only when it is hidden and hidden only when it is shown.
    /// </summary>
    private static bool indicatorShow = false;

    #region エディタ対応用
    /// <summary>
    /// Releases the "Store" resource group that setBackButton loads the back button from. The
    /// ResourceManager null check lets this run even if that manager no longer exists.
    /// </summary>
    private void OnDestroy()
    {
        if (SingletonBehaviour<ResourceManager>.Instance != null) SingletonBehaviour<ResourceManager>.Instance.Unload("Store");
    }
    #endregion


    #region 初回起動処理

    /// <summary>
    /// 初回起動処理
    /// </summary>
    void Start()
    {
        // All three plugins report to CallBack. The callback plugin is set up before buyInit, and
        // the push plugin after it.
        CallbackPlugin.Instance.Init(gameObject, CallBack);
        buyInit();

        GcmPlugin.Instance.Init(gameObject, CallBack);
    }
    #endregion

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // The flag is cleared before the call, so a receipt that CallBack stores during
        // acceptSignature is handled on the next frame instead of being lost.
        if (receiptCheck)
        {
            receiptCheck = false;
            acceptSignature(receiptString);
        }
    }

    #region ゲーム内課金初期設定
    /// <summary>
    /// ゲーム内課金初期設定処理
    /// </summary>
    public void buyInit()
    {
        //課金処理用オブジェクト宣言
        PurchasePlugin.Instance.Init(gameObject, CallBack);
        // Starts the native purchase service with the game's public key. Results arrive later
        // through CallBack.
        PurchasePlugin.Instance.IabInit(GameEnvironment.PublicKey);   //ライセンスキー&ゲーム内課金初期化
        //DEBUGログ(true or false)
        PurchasePlugin.Instance.DebugMode(false); //購入失敗ポップアップ表示用追加

        // Every dialog and alert string is loaded here, so buyInit must run before any purchase UI
        // is shown.
        storeAgeTitle = LocalizedString.Get("storeAgeTitle");
        storeAgeMessage = LocalizedString.Get("storeAgeMessage");
        storeAgeInfo = LocalizedString.Get("storeAgeInfo");
        storeAge15Under = LocalizedString.Get("storeAge15Under");
        storeAge18Under = LocalizedString.Get("storeAge18Under");
        storeAge18Over = LocalizedString.Get("storeAge18Over");

        //購入制限文言【通信エラー】
        storeErrorNetwork = LocalizedString.Get("storeErrorNetwork");
        storeErrorGoogleNoResponse = LocalizedString.Get("storeErrorGoogleNoResponse");
        //購入制限文言【購入処理】
        storeErrorCancel = LocalizedString.Get("storeErrorCancel");
        storeErrorBuyOk = LocalizedString.Get("storeErrorBuyOk");
        storeErrorBuyError = LocalizedString.Get("storeErrorBuyError");
        //購入制限文言【年齢確認タップ】
        storeErrorLimit = LocalizedString.Get("storeErrorLimit");
        storeErrorUnder15 = LocalizedString.Get("storeErrorUnder15");
        storeErrorUnder18 = LocalizedString.Get("storeErrorUnder18");
        storeErrorOver18 = LocalizedString.Get("storeErrorOver18");
    }
    #endregion

    #region iOS,Android用プラグイン実装処理

    #region 購入関連
    /// <summary>
    /// 購入処理起動
    /// </summary>
    /// <param name="itemCode"></param>
    public void buy(string itemCode)
    {
        // checkNetwork returns false only for NotReachable, so the offline alert appears before
        // any table lookup or server call.
        if (!checkNetwork())
        {
            // ネットワークがオフラインならすぐにエラーを表示する
            CommonAlert.Show(storeErrorNetwork, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }

            return;
        }

        //存在チェック
        long have = (long)HaveTable[itemCode];
        // A value of 1 means the store already holds a purchase for this item, so its data is
        // fetched again through Purchase. Any other value starts the server check with the price
        // taken from ItemTable, for example "120" → 120.
        if (have == 1)
        {
            // The reply comes back to CallBack as function "Purchase". A return of 1701 sends it
            // on to receipt checking.
            PurchasePlugin.Instance.Purchase(itemCode);
        }
        else
        {
            //購入処理
            int price = int.Parse((string)ItemTable[itemCode]);

            //購入結果受取り
            StoreCheckIabFlow(price, itemCode);
        }
    }

    /// <summary>
    /// 商品一覧データセット
    /// </summary>
    /// <param name="result"></param>
    public void SetList(string result)
    {
        // An empty or null reply leaves all five tables as they were.
        if (result == null || result.Length == 0)
        {
            return;
        }

        // HaveTable is not cleared here; setDetail rebuilds it. TitleTable and PriceTable are
        // cleared here so that setDetail can Add to them again.
        TitleTable.Clear();
        PriceTable.Clear();
        ItemTable.Clear();
        NameTable.Clear();
        AmountTable.Clear();

        int count = 0;
        // Expects a top-level object with an "items" array. A reply without one throws when
        // indexed.
        Dictionary<string, object> serverRecv = Json.Deserialize(result) as Dictionary<string, object>;

        IList items = (IList)serverRecv["items"];
        foreach (object dtObj in items)
        {
            IDictionary item = (IDictionary)dtObj;

            string itemCode = string.Empty;
            int free = 0;
            int paid = 0;
            // Keys that are missing keep their defaults: an empty id and 0 units. Amounts are read
            // through ToString, so a long from the JSON parser such as 100 parses as "100".
            foreach (object key in item.Keys)
            {
                if (key.Equals("iab_product_id"))
                {
                    itemCode = (string)item[key];
                }

                if (key.Equals("amounts"))
                {
                    paid = int.Parse(item[key].ToString());
                }

                if (key.Equals("free_amounts"))
                {
                    free = int.Parse(item[key].ToString());
                }
            }

            // Hashtable.Add throws if the same iab_product_id appears twice in one reply. A second
            // item with no id also throws, because its key would be the empty string again.
            NameTable.Add(itemCode, count.ToString());
            AmountTable.Add(itemCode + ".free", free.ToString());
            AmountTable.Add(itemCode + ".amounts", paid.ToString());

            // The counter advances once per item, so NameTable values run 0, 1, 2… in array order.
            count++;
        }
    }
    #endregion

    #region プラグイン戻り
    /// <summary>
    /// プラグインからの戻り値取得
    /// </summary>
    /// <param name="str"></param>
    private void CallBack(string str)
    {
        // Every plugin reply is a JSON object with "function" naming the operation, "return" as an
        // integer code and "result" as a string payload.
        if (str == null || str.Length == 0)
        {
            return;
        }

        Dictionary<string, object> serverRecv = Json.Deserialize(str) as Dictionary<string, object>;
        string function = (string)serverRecv["function"];
        // MiniJSON parses JSON integers as long, so the cast needs "return" to be an integer.
        long result = (long)serverRecv["return"];
        string messages = (string)serverRecv["result"];

        // These return codes are checked before the function name is. Any of them logs and alerts
        // the store connection error, with the code filled into the message, and stops there. The
        // alert is not shown while an object named "Title(Clone)" exists in the scene.
        if (result == 1001 || result == 1002 || result == 1011 || result == 1012 || result == 1902 || result == 9000 || result == 9001 || result == 9002)
        {
            string message = string.Format(storeErrorGoogleNoResponse, result);
            Debug.LogError(message);

            GameObject gObj_tittle = GameObject.Find("Title(Clone)");
            if (gObj_tittle == null)
            {
                CommonAlert.Show(message, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
            }
            return;
        }

        //リストの取得結果戻り
        if (function.Equals("GetList"))
        {
            // The plugin is told it is ready only after HaveTable has been rebuilt from the list.
            setDetail(messages);
            PurchasePlugin.Instance.SetReady();         //所持確認OK

            //通貨取得結果戻り
        }
        else if (function.Equals("GetCurrency"))
        {
            // The payload is kept as the currency code for the later purchase report.
            currency = messages;
            Debug.Log("=== CURRENCY : " + messages);

            //レシート戻り
        }
        else if (function.Equals("BuyItem"))
        {
            // A return of 0 carries the receipt JSON, which Update hands to acceptSignature on a
            // later frame.
            if (result == 0)
            {
                receiptCheck = true;
                receiptString = messages;
            }
            else if (result == 1)
            {
                // The alert is renamed "BuyCancel", so a second cancel reply while it is still
                // open does not stack another alert or hide the mask again.
                GameObject gObj = GameObject.Find("BuyCancel");
                if (gObj == null)
                {
                    GameObject box = CommonAlert.Show(storeErrorCancel, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                    box.name = "BuyCancel";

                    if (Store.Instance != null)
                    {
                        Store.Instance.HideMask();
                    }
                }
            }
            else if (result == 4) //BillingResponseCode.ITEM_ALREADY_OWNED
            {
                // The already-owned case only clears the mask. No alert is shown.
                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
            else if (result == 1301)
            {
                // これが返ってくる時は
                // { "function":"BuyItem", "result":"purchase_xxx", "return":1301 } のような形式で返ってきている。
                PurchasePlugin.Instance.Purchase(messages);
            }
        }
        else if (function.Equals("Purchase"))
        {
            // This takes the same path as a fresh BuyItem receipt: stored for Update, which starts
            // signature checking.
            if (result == 1701) //有効なPurchaseデータ取得
            {
                receiptCheck = true;
                receiptString = messages;
            }
        }
        else if (function.Equals("Consume"))
        {
            // The loading indicator that acceptSignature showed is hidden before the result is
            // checked, so it goes away on success and on failure alike.
            loadingEndStatic();

            if (result == 0) //success
            {
                //購入完了処理はiOSとAndroidで共通部分を使うため、パラメータをiOSに合わせる
                //messages→itemCodeに置き換え

                //購入結果受取り
                string itemCode = messages;

                //購入単位(有償+無償)
                int amount_count = Instance.getAmountsCount(itemCode);
                // Both counts default to 0 for unknown ids, so an unknown product reports 0 units.
                int free_count = Instance.getFreeCount(itemCode);
                // For example, amounts "100" and free "10" give 110, which is filled into the
                // completion message.
                int amountFull_count = amount_count + free_count;


                string completeMes = string.Format(storeErrorBuyOk, amountFull_count);
                // The completion alert and mask reset happen only while the "Store" scene is
                // loaded. The flag reset and purchase report below run in either case.
                GameObject gNObj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Store");

                if (gNObj != null)
                {
                    CommonAlert.Show(completeMes, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

                    if (Store.Instance != null)
                    {
                        Store.Instance.HideMask();
                    }
                }

                //all購入フラグ初期化
                if (HaveTable.Contains(itemCode))
                {
                    // Setting the entry to 0 instead of removing it keeps the product known to buy
                    // while stopping the Purchase recovery path for it.
                    HaveTable.Remove(itemCode);
                    HaveTable.Add(itemCode, (long)0);
                }

                //GD連携 ここに課金完了処理
                //成功したら課金額と商品IDをGDにpostする
                //「購入」イベントは課金完了後に毎回送付するもの
                string price = (string)ItemTable[itemCode];
                // The purchase is reported with the login id, the currency from GetCurrency and
                // the price string from ItemTable. The price may be null if the product has no
                // ItemTable entry.
                AdPluginManager.Purchase(SingletonBehaviour<GameRequest.AppRequest>.Instance.UserloginId, currency, price);       //OKの時

            }
            else if (result > 1000)
            {
                // Both branches show the buy error with the code filled in. Non-zero codes of 1000
                // or below show nothing here.
                if (result == 1901) //無効なPurchaseData取得
                {
                    string errorMes = string.Format(storeErrorBuyError, result);
                    CommonAlert.Show(errorMes, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                }
                else
                {
                    string errorMes = string.Format(storeErrorBuyError, result);
                    CommonAlert.Show(errorMes, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                }
            }

            //プッシュ通知
            //プラグインからの通知文を表示させる【iOS,Android】
        }
        else if (function.Equals("Push"))
        {
            // The plugin's push text is shown for five seconds.
            CommonPush.Show(messages, 5.0f);
        }
    }
    #endregion

    #region ゲーム内課金アイテム内容
    /// <summary>
    /// ゲーム内課金アイテム内容処理
    /// </summary>
    /// <param name="result"></param>
    private void setDetail(string result)
    {
        // Parses the native store list reply: a JSON array with one object per product.
        if (result == null || result.Length == 0)
        {
            return;
        }

        // The raw string is kept before parsing, so getItemList returns it even if parsing fails
        // later.
        itemList = result;
        IList items = (IList)(Json.Deserialize(result));

        string itemTitle = string.Empty;
        string price = string.Empty;
        string itemCode = string.Empty;
        long have = 0;

        // HaveTable is rebuilt from scratch on every list reply, so products missing from the
        // reply disappear from it.
        HaveTable.Clear();
        if (items != null)
        {
            foreach (IDictionary item in items)
            {
                // Each entry must have "product_id", "name" and "price" as strings and "purchase"
                // as an integer. A missing "purchase" throws when unboxed.
                itemCode = (string)item["product_id"];
                have = (long)item["purchase"];
                itemTitle = (string)item["name"];
                price = (string)item["price"];

                TitleTable.Add(itemCode, itemTitle);
                PriceTable.Add(itemCode, price);
                HaveTable.Add(itemCode, have);

                // A product whose "purchase" value is 1 has its purchase data fetched again at
                // once, so a pending purchase is picked up when the list loads.
                if (have == 1)
                {
                    PurchasePlugin.Instance.Purchase(itemCode);
                }
            }
        }

        // The mask is hidden after every non-empty reply, including one that parses to no array.
        if (Store.Instance != null)
        {
            Store.Instance.HideMask();
        }
    }

    /// <summary>
    /// Iab information時のアイテム取得(決済サーバー用ID)
    /// </summary>
    /// <param name="dataStr"></param>
    public void setItem(string dataStr)
    {
        // Fills ItemTable from the same server JSON as SetList. Each item needs "iab_product_id"
        // and "iab_price" as strings.
        if (dataStr == null)
        {
            return;
        }

        ItemTable.Clear();
        // The parser returns null for malformed JSON, and the as-cast also yields null for any
        // other top-level type, so indexing "items" then throws.
        Dictionary<string, object> resultData = Json.Deserialize(dataStr) as Dictionary<string, object>;

        IList items = (IList)resultData["items"];
        if (resultData != null)
        {
            string iabProductId, iabPrice;

            foreach (IDictionary item in items)
            {
                iabProductId = (string)item["iab_product_id"];
                iabPrice = (string)item["iab_price"];
                // Add throws if an id is repeated within one reply.
                ItemTable.Add(iabProductId, iabPrice);
            }
        }
    }

    /// <summary>
    /// 無償単位数
    /// </summary>
    /// <param name="itemCode"></param>
    /// <returns></returns>
    public int getFreeCount(string itemCode)
    {
        // Returns 0 when the product has no ".free" entry. Otherwise it parses the stored string,
        // so "10" gives 10.
        int count = 0;
        string code = itemCode + ".free";

        if (AmountTable.Contains(code))
        {
            count = int.Parse((string)AmountTable[code]);
        }

        return count;
    }

    /// <summary>
    /// 有償単位数
    /// </summary>
    /// <returns></returns>
    public int getAmountsCount(string itemCode)
    {
        // Works like getFreeCount but reads the ".amounts" entry.
        int count = 0;
        string code = itemCode + ".amounts";

        if (AmountTable.Contains(code))
        {
            count = int.Parse((string)AmountTable[code]);
        }

        return count;
    }

    #endregion

    #region シグネチャ繋ぎ

    /// <summary>
    /// Turns a plugin receipt into a server signature check. The JSON must have string values for
    /// "encode" (purchase data), "signature" and "productId". A non-string value throws on the
    /// cast.
    /// </summary>
    private void acceptSignature(string result)
    {
        if (result == null || result.Length == 0)
        {
            return;
        }

        // The indicator stays up until the Consume reply, a request failure or the 30-second
        // timeout in loadingStart.
        loadingStart();
        //戻ってきた値をもとにシグネチャ取得＆Json作成

        int price = 0;
        string itemCode = string.Empty;
        string signature = string.Empty;
        string resultJson = string.Empty;
        //jsonデコード
        Dictionary<string, object> serverRecv = Json.Deserialize(result) as Dictionary<string, object>;
        // Keys that are missing leave empty strings and a price of 0, and the request is sent
        // anyway.
        foreach (KeyValuePair<string, object> rec in serverRecv)
        {
            string key = rec.Key;
            string value = (string)rec.Value;
            if (key.Equals("encode")) //検証結果取得
            {
                resultJson = value;
            }
            if (key.Equals("signature")) //シグネチャ取得
            {
                signature = value;
            }
            if (key.Equals("productId")) //productID取得
            {
                itemCode = value;
                // The price comes from ItemTable, not the receipt, so the product must have been
                // loaded by setItem.
                price = int.Parse((string)ItemTable[itemCode]);
            }
        }

        // The reply arrives in acceptSignatureDelegate.
        StoreAcceptSignature(price, resultJson, signature, itemCode);
    }
    #endregion

    #region リスト情報取得
    public string getItemList()
    {
        return itemList;
    }
    #endregion

    #region トップに戻る
    private void ToHome()
    {
    }
    #endregion

    #endregion

    #region connect処理

    private void StoreAcceptReceipt(int price, string receipt, string locale, string itemCode)
    {
        GameRequest.StoreApi.AcceptReceipt(price, receipt, locale, itemCode, acceptReceiptDelegate, null, false);
    }

    private void acceptReceiptDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] acceptReceiptDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            loadingEnd();
            Debug.LogError("[STORE] acceptReceiptDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        checkReceipt(_parameter.Response);
    }

    private void StoreAcceptSignature(int price, string resultJson, string signature, string itemCode)
    {
        GameRequest.StoreApi.AcceptSignature(price, resultJson, signature, itemCode, acceptSignatureDelegate, null, false);
    }

    /// <summary>
    /// Every server callback in this class follows the same steps: first the forced-move check,
    /// then the failure check, then reading the response.
    /// </summary>
    private void acceptSignatureDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] acceptSignatureDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            // The indicator is closed before the connection alert, so the alert is not hidden
            // behind it.
            loadingEnd();
            Debug.LogError("[STORE] acceptSignatureDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        // Success goes on to checkReceipt, which updates the gem total and consumes the item.
        checkReceipt(_parameter.Response);
    }

    /// <summary>
    /// レシート取得結果
    /// </summary>
    /// <param name="_response"></param>
    private void checkReceipt(Hashtable _response)
    {
        // Continues only for status 200 with a "result" object. Other status codes log the error
        // and clear the mask.
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            if (_response["result"] is IDictionary)
            {
                Hashtable data_result = new Hashtable(_response["result"] as IDictionary);

                // The item code comes from the server's result, not from the local receipt.
                string itemCode = getStringValue(data_result, "itemCode");

                IDictionary resultDt = _response["result"] as IDictionary;
                if (resultDt.Contains("player"))
                {
                    IDictionary playerDt = resultDt["player"] as IDictionary;
                    // Reads "totalGem" through ToString, so a long such as 1500 parses as "1500".
                    int totalGem = int.Parse(playerDt["totalGem"].ToString());
                    Hashtable player = new Hashtable();
                    player.Add("totalGem", totalGem);
                    // The cache is given a table that holds only totalGem.
                    PlayerParameterCache.Set(player);
                }
                else
                {
                    // A missing player block is only logged. The item is still consumed below.
                    Debug.LogError("player data not found...");
                }

                //GStar消費
                PurchasePlugin.Instance.Consume(itemCode);
            }
        }
        else
        {
            Debug.LogError("[STORE] acceptSignature/acceptReceiptDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    /// <summary>
    /// Price and item code are sent as user data because the check reply carries only a verdict and
    /// a nonce. The delegate reads them back from UserData.
    /// </summary>
    private void StoreCheckIabFlow(int price, string itemCode)
    {
        Hashtable data = new Hashtable();
        data.Add("price", price);
        data.Add("itemCode", itemCode);

        GameRequest.StoreApi.CheckIabFlow(price, checkIabFlowDelegate, data, false);
    }

    private void checkIabFlowDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] checkIabFlowDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.LogError("[STORE] checkIabFlowDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        Hashtable _response = _parameter.Response; //レスポンス
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            // response と reqData を比較して判定
            if (_response["result"] is IDictionary)
            {
                // Rebuilds the request's price and item code from the user data attached in
                // StoreCheckIabFlow.
                Hashtable req_data = new Hashtable(_parameter.UserData as IDictionary);
                Hashtable data_result = new Hashtable(_response["result"] as IDictionary);

                // The verdict code chooses the branch in buyCheck. The nonce is passed on to the
                // native BuyItem call.
                int result = getIntValue(data_result, "result");
                string nonce = getStringValue(data_result, "nonce");
                int price = getIntValue(req_data, "price");
                string itemCode = getStringValue(req_data, "itemCode");

                //判定結果
                buyCheck(result, price, itemCode, nonce);
            }
            else
            {
                Debug.LogError("[STORE] checkIabFlowDelegate result is nothing");

                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
        }
        else
        {
            Debug.LogError("[STORE] checkIabFlowDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    private void StoreCheckOverLimit(int price, string itemCode)
    {
        Hashtable data = new Hashtable();
        data.Add("price", price);
        data.Add("itemCode", itemCode);
        GameRequest.StoreApi.CheckOverLimit(price, checkOverLimitDelegate, data, false);
    }

    private void checkOverLimitDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] checkOverLimitDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.LogError("[STORE] checkOverLimitDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        Hashtable _response = _parameter.Response; //レスポンス
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            // response と reqData を比較して判定
            if (_response["result"] is IDictionary)
            {
                Hashtable req_data = new Hashtable(_parameter.UserData as IDictionary);
                Hashtable data_result = new Hashtable(_response["result"] as IDictionary);

                int result = getIntValue(data_result, "result");
                string nonce = string.Empty;
                int price = getIntValue(req_data, "price");
                string itemCode = getStringValue(req_data, "itemCode");

                //判定結果
                buyCheck(result, price, itemCode, nonce);
            }
            else
            {
                Debug.LogError("[STORE] checkOverLimitDelegate result is nothing");

                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
        }
        else
        {
            Debug.LogError("[STORE] checkOverLimitDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    /// <summary>
    /// Starts loading the catalogue. The reply feeds SetList and setItem, then asks the plugin for
    /// its own store list, whose reply reaches setDetail through CallBack.
    /// </summary>
    public void StoreGetItemInfo()
    {
        GameRequest.StoreApi.GetItemInfo(getItemInfoDelegate, null, false);
    }

    private void getItemInfoDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] getItemInfoDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.LogError("[STORE] getItemInfoDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        Hashtable _response = _parameter.Response; //レスポンス
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            // response と reqData を比較して判定
            if (_response["result"] is IDictionary)
            {
                // The result map is turned back into a JSON string because SetList, setItem and
                // the plugin all take strings.
                string resultStr = Json.Serialize(_response["result"]);

                Instance.SetList(resultStr);
                Instance.setItem(resultStr);

                PurchasePlugin.Instance.SetItemList(resultStr);
                // The plugin's reply arrives at CallBack as "GetList".
                PurchasePlugin.Instance.GetList();
            }
            else
            {
                Debug.LogError("[STORE] getItemInfoDelegate result is nothing");

                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
        }
        else
        {
            Debug.LogError("[STORE] getItemInfoDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    private void StoreSetAgeGrade(int price, int age, string itemCode)
    {
        Hashtable data = new Hashtable();
        data.Add("price", price);
        data.Add("age", age);
        data.Add("itemCode", itemCode);

        GameRequest.StoreApi.SetAgeGrade(price, age, setAgeGradeDelegate, data, false);
    }

    private void setAgeGradeDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] setAgeGradeDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.LogError("[STORE] setAgeGradeDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        Hashtable _response = _parameter.Response; //レスポンス
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            // response と reqData を比較して判定
            if (_response["result"] is IDictionary)
            {
                Hashtable req_data = new Hashtable(_parameter.UserData as IDictionary);
                Hashtable data_result = new Hashtable(_response["result"] as IDictionary);

                int result = getIntValue(data_result, "result");
                string nonce = string.Empty;
                int price = getIntValue(req_data, "price");
                string itemCode = getStringValue(req_data, "itemCode");

                //判定結果
                buyCheck(result, price, itemCode, nonce);
            }
            else
            {
                Debug.LogError("[STORE] setAgeGradeDelegate result is nothing");

                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
        }
        else
        {
            Debug.LogError("[STORE] setAgeGradeDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    /// <summary>
    /// Sends the age answer together with the saved price and item code. setIabAgeGradeDelegate
    /// reads the result and nonce the same way as checkIabFlowDelegate.
    /// </summary>
    private void StoreSetIabAgeGrade(int price, int age, string itemCode)
    {
        Hashtable data = new Hashtable();
        data.Add("price", price);
        data.Add("age", age);
        data.Add("itemCode", itemCode);

        GameRequest.StoreApi.SetIabAgeGrade(price, age, setIabAgeGradeDelegate, data, false);
    }

    private void setIabAgeGradeDelegate(RequestParameter _parameter)
    {
        if (AppRequestHandling.IsForceMoving(_parameter, ToHome))
        {
            Debug.LogError("[STORE] setIabAgeGradeDelegate failed to Home. " + _parameter.Error);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.LogError("[STORE] setIabAgeGradeDelegate failed. " + _parameter.Error);
            CommonAlert.Show(connectError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
            return;
        }

        Hashtable _response = _parameter.Response; //レスポンス
        int statusCode = getIntValue(_response, "statusCode");
        if (statusCode == 200 && _response.ContainsKey("result"))
        {
            // response と reqData を比較して判定
            if (_response["result"] is IDictionary)
            {
                Hashtable req_data = new Hashtable(_parameter.UserData as IDictionary);
                Hashtable data_result = new Hashtable(_response["result"] as IDictionary);

                int result = getIntValue(data_result, "result");
                // The nonce from this reply is used if the server now allows the purchase.
                string nonce = getStringValue(data_result, "nonce");
                int price = getIntValue(req_data, "price");
                string itemCode = getStringValue(req_data, "itemCode");

                //判定結果
                buyCheck(result, price, itemCode, nonce);
            }
            else
            {
                Debug.LogError("[STORE] setIabAgeGradeDelegate result is nothing");

                if (Store.Instance != null)
                {
                    Store.Instance.HideMask();
                }
            }
        }
        else
        {
            Debug.LogError("[STORE] setIabAgeGradeDelegate code error : " + statusCode);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }


    /// <summary>
    /// Returns an empty string and logs a warning when the table is null or the key is missing. A
    /// key that is present with a null value throws on ToString.
    /// </summary>
    private string getStringValue(Hashtable data, string key)
    {
        string res = string.Empty;

        if (data != null && data.ContainsKey(key))
        {
            res = data[key].ToString();
        }
        else
        {
            Debug.LogWarning("Hashtable : key [ " + key + " ] is not found.");
        }

        return res;
    }

    /// <summary>
    /// Returns 0 with a warning when the key is missing or its text is not an int. For example
    /// "200" gives 200, while "1.5" or a value too large for an int gives 0.
    /// </summary>
    private int getIntValue(Hashtable data, string key)
    {
        int res = 0;

        if (data != null && data.ContainsKey(key))
        {
            if (int.TryParse(data[key].ToString(), out res))
            {
                res = int.Parse(data[key].ToString());
            }
            else
            {
                Debug.LogWarning("Hashtable : key [ " + key + " ] is format error.");
            }
        }
        else
        {
            Debug.LogWarning("Hashtable : key [ " + key + " ] is not found.");
        }

        return res;
    }

    /// <summary>
    /// Maps the server verdict to the next step. 1 starts the native purchase with the nonce. 2
    /// saves the price and item code and opens the age dialog. 3 shows the limit alert. Any other
    /// value does nothing here.
    /// </summary>
    private void buyCheck(int result, int price, string itemCode, string nonce)
    {
        if (result == 1)
        {
            PurchasePlugin.Instance.BuyItem(itemCode, nonce);
        }
        else if (result == 2)
        {
            checkPrice = price;
            checkItemCode = itemCode;
            showAgeCheck();
        }
        else if (result == 3)
        {
            CommonAlert.Show(storeErrorLimit, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);

            if (Store.Instance != null)
            {
                Store.Instance.HideMask();
            }
        }
    }

    /// <summary>
    /// Confirmation dialog that says it is for the Unity editor only. Its two buttons feed
    /// simulated BuyItem replies into CallBack.
    /// </summary>
    private void buyCheckSub(int result, int price, string itemCode, string nonce)
    {
        unityPayload = nonce;
        string message = "<b>App 内課金を入手</b>\n" + TitleTable[itemCode] + "を " + PriceTable[itemCode] + " で購入しますか？\n\n[UNITY_EDITOR専用画面]";

        CommonAlert.Show(message, CommonAlert.CA_YESNOALERT, buyCheckSubYes, buyCheckSubNo, null, "購入する", "キャンセル");
    }

    /// <summary>
    /// Builds a BuyItem reply with return 0, so CallBack handles the nonce as a receipt.
    /// </summary>
    private void buyCheckSubYes()
    {
        string mes = "{\"return\":0,\"result\":\"" + unityPayload + "\",\"function\":\"BuyItem\"}";
        CallBack(mes);
    }

    /// <summary>
    /// Builds a BuyItem reply with return 1, so CallBack shows the cancel alert.
    /// </summary>
    private void buyCheckSubNo()
    {
        string mes = "{\"return\":1,\"result\":\"" + unityPayload + "\",\"function\":\"BuyItem\"}";
        CallBack(mes);
    }

    /// <summary>
    /// The three answer callbacks are passed in order: under 15, under 18, 18 and over. They map to
    /// setAge3, setAge2 and setAge1.
    /// </summary>
    public void showAgeCheck()
    {
        CheckAge.Show(storeAgeTitle, storeAgeMessage, storeAgeInfo, storeAge15Under, storeAge18Under, storeAge18Over,
                     setAge3, setAge2, setAge1);
        setBackButton();
    }

    /// <summary>
    /// Needs an "AlertCanvas" object in the scene. The button is instantiated from the "Store"
    /// resource group on first use and reused afterwards.
    /// </summary>
    public void setBackButton()
    {
        GameObject gObj_canvas = GameObject.Find("AlertCanvas");
        if (ButtonBackPrefab == null)
        {
            ButtonBackPrefab = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "Store")) as GameObject;
        }
        ButtonBackPrefab.SetActive(true);
        ButtonBackPrefab.transform.SetParent(gObj_canvas.transform);

        // Subtracting the anchored position and then adding (40, 40) places the button relative to
        // its anchor. For example, local (100, -50) with anchored (100, -50) becomes (0, 0) and
        // then (40, 40).
        Vector3 gObj_ancPos = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
        ButtonBackPrefab.transform.localPosition -= gObj_ancPos;
        ButtonBackPrefab.transform.localPosition += new Vector3(40f, 40f, 0.0f);
        ButtonBackPrefab.name = "StoreButtonBack";
        ButtonBackPrefab.GetComponentInParent<UnityEngine.UI.Button>().onClick.AddListener(delegate { hideBackButton(); CheckAge.OnClose(); });
    }

    private void hideBackButton()
    {
        if (ButtonBackPrefab != null)
        {
            ButtonBackPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the saved checkPrice and checkItemCode with the chosen age type. The server's reply
    /// runs through buyCheck again.
    /// </summary>
    private void setAge(int ageType)
    {
        hideBackButton();
        Debug.LogError("SETAGE start : " + ageType);
        StoreSetIabAgeGrade(checkPrice, ageType, checkItemCode);
    }

    /// <summary>
    /// Each age answer first asks for confirmation. Yes sends age type 3, 2 or 1; No calls
    /// ageCancel.
    /// </summary>
    public void setAge3()
    {
        CommonAlert.Show(storeErrorUnder15, CommonAlert.CA_YESNOALERT, setAge3Check, ageCancel, null, string.Empty, string.Empty);
    }
    public void setAge3Check()
    {
        setAge(3);
    }

    public void setAge2()
    {
        CommonAlert.Show(storeErrorUnder18, CommonAlert.CA_YESNOALERT, setAge2Check, ageCancel, null, string.Empty, string.Empty);
    }
    public void setAge2Check()
    {
        setAge(2);
    }

    public void setAge1()
    {
        CommonAlert.Show(storeErrorOver18, CommonAlert.CA_YESNOALERT, setAge1Check, ageCancel, null, string.Empty, string.Empty);
    }
    public void setAge1Check()
    {
        setAge(1);
    }

    /// <summary>
    /// Leaving the age flow only clears the store mask. The saved price and item code are kept
    /// until the next age check overwrites them.
    /// </summary>
    public void ageCancel()
    {
        if (Store.Instance != null)
        {
            Store.Instance.HideMask();
        }
    }
    #endregion

    #region ネットワーク
    /// <summary>
    /// Only NotReachable counts as offline. Both the LAN and carrier states count as online.
    /// </summary>
    private bool checkNetwork()
    {
        bool result = false;

        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable: result = false; break;
            case NetworkReachability.ReachableViaLocalAreaNetwork: result = true; break;
            case NetworkReachability.ReachableViaCarrierDataNetwork: result = true; break;
        }

        return result;
    }
    #endregion

    #region ローディング関連

    /// <summary>
    /// Shows the indicator once and schedules loadingEnd after 30 seconds, so the indicator does
    /// not stay up if no reply ever arrives.
    /// </summary>
    private void loadingStart()
    {
        if (!indicatorShow)
        {
            indicatorShow = true;

            LoadIndicator.Instance.Show(false, false);
            CommonCoroutine.CallWaitForSeconds(30.0f, () =>
            {
                loadingEnd();
            });
        }
    }

    /// <summary>
    /// Checks the shared flag first, so calling this after the indicator is already hidden does
    /// nothing.
    /// </summary>
    private void loadingEnd()
    {
        if (indicatorShow)
        {
            indicatorShow = false;

            LoadIndicator.Instance.Hide(false);
        }
    }

    /// <summary>
    /// Same logic as loadingEnd. The Consume branch of CallBack uses it to hide the indicator.
    /// </summary>
    private static void loadingEndStatic()
    {
        if (indicatorShow)
        {
            indicatorShow = false;

            LoadIndicator.Instance.Hide(false);
        }
    }

    #endregion
}
