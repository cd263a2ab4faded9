/*
 * Runs the terms-of-use screen. On Awake it wires each link button under the scroll content to
 * open a web view in a matching mode, or to load the license scene. It also disables map touches
 * under this screen's resource tag and builds a back button. Closing, by the hardware back key in
 * Update or by the back button, goes through the static OnClose. OnClose closes any open license
 * view, runs the menu popup callback, re-enables map touches, and unloads the tag's resources and
 * scene.
 */
using UnityEngine;
using PRIROVEL.Engine;
using UnityEngine.UI;

/// <summary>
/// ユーザー規約画面
/// </summary>
public class UserPolicy : PFScene
{

    /// <summary>
    /// This key is shared by the MapTouchAgent Invalid/Valid calls, ResourceManager Load/Unload and
    /// the scene unload, so each acquisition in Awake and setBackButton is released in OnClose
    /// under the same name.
    /// </summary>
    const string resourceTag = "UserPolicy";

    /// <summary>
    /// 戻るボタン
    /// </summary>
    private GameObject ButtonBack = null;

    void Awake()
    {
        // Every button lookup below goes through this path; if the prefab's hierarchy or child
        // names change, a lookup gives null and Awake throws before the back button is built.
        Transform content = transform.FindChild("Base/ImageBgMask/BgBase2/BgBase1/LinkScrollView/Content");

        //========================
        //	ボタンのリスナー追加
        //========================
        // ご利用規約
        content.FindChild("ApplicationButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            //click se
            playSe();

            // WebViewで表示
            WebViewController.OpenWebView(WebViewController.Mode.Application, null, null);

            // WebViewControllerを取得
            GameObject webViewController = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            // When no scene named WebViewController is found, the tap-area change is skipped and
            // the click still completes.
            if (webViewController != null)
            {
                // 背景のタップ範囲を半分にする
                webViewController.GetComponent<WebViewController>().HideBgTapArea();
            }
        });

        // ゲーム内課金利用規約
        content.FindChild("PaymentButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            //click se
            playSe();

            // WebViewで表示
            WebViewController.OpenWebView(WebViewController.Mode.Payment, null, null);

            // WebViewControllerを取得
            GameObject webViewController = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (webViewController != null)
            {
                // 背景のタップ範囲を半分にする
                webViewController.GetComponent<WebViewController>().HideBgTapArea();
            }
        });

        // ゲーム内決済約款
        content.FindChild("SettlementButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            //click se
            playSe();

            // WebViewで表示
            WebViewController.OpenWebView(WebViewController.Mode.Settlement, null, null);

            // WebViewControllerを取得
            GameObject webViewController = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (webViewController != null)
            {
                // 背景のタップ範囲を半分にする
                webViewController.GetComponent<WebViewController>().HideBgTapArea();
            }
        });

        // 特定商取引法に基づく表記
        content.FindChild("CommercialButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            //click se
            playSe();

            // WebViewで表示
            WebViewController.OpenWebView(WebViewController.Mode.Commercial, null, null);

            // WebViewControllerを取得
            GameObject webViewController = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (webViewController != null)
            {
                // 背景のタップ範囲を半分にする
                webViewController.GetComponent<WebViewController>().HideBgTapArea();
            }
        });

        // OSSライセンス
        content.FindChild("OslButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            //click se
            playSe();

            // OSSライセンス画面を表示
            GameObject go = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("License");
            // The License scene is loaded on top of this screen rather than replacing it, so
            // OnClose has to find it and close it separately.
            if (go != null)
            {
                go.GetComponent<License>().HideBgTapArea();
            }
        });

        // 広告主ガイドライン
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // The ads guideline button gets a listener only on platforms other than iPhone.
            content.FindChild("AdsButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                //click se
                playSe();

                // WebViewで表示
                WebViewController.OpenWebView(WebViewController.Mode.Ads, null, null);

                // WebViewControllerを取得
                GameObject webViewController = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
                if (webViewController != null)
                {
                    // 背景のタップ範囲を半分にする
                    webViewController.GetComponent<WebViewController>().HideBgTapArea();
                }
            });
        }
        else
        {
            //iOS時は非表示
            content.FindChild("AdsSpace").gameObject.SetActive(false);
            // On iPhone, both the spacer and the button are deactivated instead of being wired.
            content.FindChild("AdsButton").gameObject.SetActive(false);
        }

        // Blocks map touches while this screen is open; OnClose re-enables them under the same
        // tag.
        SingletonBehaviour<MapTouchAgent>.Instance.Invalid(resourceTag);

        // 戻るボタン
        setBackButton();
    }

    /// <summary>
    /// シーン終了時に呼び出されるコールバック
    /// </summary>
    public static void OnClose()
    {
        //OSSライセンスの表示が残っていたら消す
        GameObject ossLicense = GameObject.Find("License(Clone)");
        // An instantiated prefab carries the "(Clone)" suffix, which is why the license view is
        // looked up by this name; Find only matches active objects.
        if (ossLicense)
        {
            License license = ossLicense.GetComponent<License>();
            if (license)
            {
                license.OnClose();
            }
        }

        // OnClose is static and uses only global lookups, so Update, the back button listener or
        // any other caller can run it without an instance.
        Menu.PopupCallback();
        SingletonBehaviour<MapTouchAgent>.Instance.Valid(resourceTag);
        SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
        SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // 戻るボタン
        if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
        {
            // Plays the back sound before closing, the same as the back button listener.
            SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);

            OnClose();
        }
    }

    /// <summary>
    /// 戻るボタンをセットする
    /// </summary>
    private void setBackButton()
    {
        // 画面左下に生成する為、座標を取得
        GameObject canvas = GameObject.Find("Canvas");

        // プレハブを生成
        ButtonBack =
              Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), resourceTag)) as GameObject;
        // Parenting to the Canvas with worldPositionStays false keeps the prefab's authored local
        // values for the adjustments below.
        ButtonBack.transform.SetParent(canvas.transform, false);

        // アンカー調整
        Vector3 vec = (Vector3)ButtonBack.GetComponent<RectTransform>().anchoredPosition;
        // Subtracting the anchored offset and then adding (40,40) leaves the pivot 40 units right
        // of and above the anchor point; for example, an anchoredPosition of (100,60) moves the
        // button by (-60,-20) in total.
        ButtonBack.transform.localPosition -= vec;

        // オフセット調整
        ButtonBack.transform.localPosition += new Vector3(40, 40, 0);

        // 名前を調整
        ButtonBack.name = "ButtonBack";

        // レイアウトを調整
        ButtonBack.transform.SetParent(transform, false);

        //添付のリスナーを追加
        ButtonBack.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            // GetComponentInParent checks ButtonBack itself first, so a Button on the prefab root
            // receives this listener.
            SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);

            // 元の画面と同じ処理
            OnClose();
        });
    }

    /// <summary>
    /// se再生
    /// </summary>
    private void playSe()
    {
        // Touch sound shared by all the link buttons.
        SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);
    }
}
