/*
 * Shows an additively loaded popup that offers four ways out when a character limit is hit: merge,
 * sell, expand or back. The static Show and ShowMissionPage methods store the message text and an
 * optional close callback before loading the scene. Start then reads those statics, parents the
 * popup under AlertCanvas, fills the labels and wires the buttons. Each button lets only the first
 * press through, reports "Merge", "Sell", "Expand" or "Back" to the callback and calls OnClose.
 * The back button is a separate instantiated object held in a static field, so OnDestroy can
 * remove it and Update can route the device back key to it.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
public class CharaMaxPopup : PFScene
{
    /// <summary>
    /// Cleared by the first button press, so a second tap or a back key press during the same close
    /// does nothing.
    /// </summary>
    private bool isButtonActive = true;
    /// <summary>
    /// Static so the text chosen by Show, before the scene exists, is still there when Start runs
    /// on the loaded instance.
    /// </summary>
    private static string alertMessage = "default";
    /// <summary>
    /// Parented to AlertCanvas rather than to this popup, so it must be destroyed by hand in
    /// OnDestroy.
    /// </summary>
    private static GameObject mBackButton;
    
    /// <summary>
    /// Read when a button is pressed, not when the popup is shown; OnClose sets it back to null, so
    /// a callback serves one showing only.
    /// </summary>
    protected static UnityEngine.Events.UnityAction<string> closeCallback;

    public static void Show()
    {
        alertMessage = LocalizedString.Get("textCharaMaxDefault");
        PFSceneManager.Instance.LoadSceneAdditive("CharaMaxPopup");
    }

    public static void ShowMissionPage()
    {
        alertMessage = LocalizedString.Get("textCharaMaxMission");
        PFSceneManager.Instance.LoadSceneAdditive("CharaMaxPopup");
    }

    /// <summary>
    /// Stores the callback first, because it is static and Show itself does not touch it.
    /// </summary>
    public static void Show(UnityEngine.Events.UnityAction<string> callback)
    {
        SetCloseCallback(callback);
        Show();
    }

    public static void ShowMissionPage(UnityEngine.Events.UnityAction<string> callback)
    {
        SetCloseCallback(callback);
        ShowMissionPage();
    }
    
    // Use this for initialization
    void Start()
    {
        // Blocks map touches while the popup is open, keyed by the type name; OnClose releases the
        // block with the literal "CharaMaxPopup".
        MapTouchAgent agent = MapTouchAgent.Instance;
        if (agent)
        {
            agent.Invalid (GetType().ToString());
        }

        // Needs an object named AlertCanvas in the loaded scenes.
        var _popupParent = GameObject.Find("AlertCanvas");
        transform.SetParent(_popupParent.transform);
        transform.FindChild("ImageBg/TextParent/Title").GetComponent<Text>().text = alertMessage;
        transform.FindChild("ImageBg/Buttons/Merge/Text").GetComponent<Text>().text = LocalizedString.Get("buttonCharaMaxMerge");
        transform.FindChild("ImageBg/Buttons/Sell/Text").GetComponent<Text>().text = LocalizedString.Get("buttonCharaMaxSell");
        transform.FindChild("ImageBg/Buttons/Expand/Text").GetComponent<Text>().text = LocalizedString.Get("buttonCharaMaxExpand");

        //強化ボタン
        transform.FindChild("ImageBg/Buttons/Merge").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!isButtonActive)
            {
                return;
            }
            isButtonActive = false;

            playSe();
            // The Merge scene is loaded before this popup unloads, and the callback sees "Merge"
            // while the popup still exists.
            PFSceneManager.Instance.LoadSceneAdditive("Merge");
            if (closeCallback != null)
            {
                closeCallback("Merge");
            }
            OnClose();
        });

        //売却ボタン
        transform.FindChild("ImageBg/Buttons/Sell").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!isButtonActive)
            {
                return;
            }
            isButtonActive = false;

            playSe();
            PFSceneManager.Instance.LoadSceneAdditive("Sell");
            if (closeCallback != null)
            {
                closeCallback("Sell");
            }
            OnClose();
        });

        //枠拡張ボタン
        transform.FindChild("ImageBg/Buttons/Expand").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!isButtonActive)
            {
                return;
            }
            isButtonActive = false;

            playSe();
            // Expand opens another popup instead of loading a scene.
            UmehoshiPopup.ShowPopupCharaMax();
            if (closeCallback != null)
            {
                closeCallback("Expand");
            }
            OnClose();
        });

        //戻るボタン
        LoadButtonEndDelegate(ResourceManager.Instance.Load("ButtonBack", typeof(GameObject), "CharaMaxPopup") as GameObject);

        //アニメーション
        transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation();


    }
    /// <summary>
    /// A null prefab leaves the popup without a back button, and the back key in Update then does
    /// nothing.
    /// </summary>
    private void LoadButtonEndDelegate(GameObject buttonObj)
    {
        if (buttonObj == null)
        {
            return;
        }
        mBackButton = Instantiate(buttonObj) as GameObject;
        mBackButton.transform.SetParent(GameObject.Find("AlertCanvas").transform);
        // Subtracting the prefab's anchoredPosition cancels its own offset, and the next line
        // moves the button 40 units right and up from that base.
        var _anchoredPosition = mBackButton.GetComponent<RectTransform>().anchoredPosition;
        mBackButton.transform.localPosition -= (Vector3)_anchoredPosition;
        mBackButton.transform.localPosition += new Vector3(40f, 40f, 0f);
        mBackButton.name = "ButtonBackCharaMax";
        mBackButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!isButtonActive)
            {
                return;
            }
            isButtonActive = false;
            playSeBack();
            if(closeCallback != null)
            {
                closeCallback("Back");
            }
            OnClose();
        });
    }

    /// <summary>
    /// The back button is not a child of this object, so it would otherwise outlive the popup.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (mBackButton != null)
        {
            Destroy(mBackButton);
            mBackButton = null;
        }
    }

    /// <summary>
    /// Order matters: touch is restored and the callback is dropped before the resources tagged
    /// "CharaMaxPopup" and the scene are unloaded.
    /// </summary>
    public static void OnClose()
    {
        MapTouchAgent agent = MapTouchAgent.Instance;
        if (agent)
        {
            agent.Valid("CharaMaxPopup");
        }

        // コールバックを削除する
        closeCallback = null;

        // リソース解放
        ResourceManager.Instance.Unload("CharaMaxPopup");

        // シーンを閉じる
        PFSceneManager.Instance.UnloadScene("CharaMaxPopup");
    }

    public static void SetCloseCallback(UnityEngine.Events.UnityAction<string> callback)
    {
        closeCallback = callback;
    }

    private static void playSe()
    {
        SoundManager.Play((int)SE_LIST.DECIDE);
    }

    private static void playSeBack()
    {
        SoundManager.Play((int)SE_LIST.CANCEL);
    }

    private void Update()
    {
        // Invokes the back button's own handler, so the first-press guard and the "Back" callback
        // apply exactly as for a tap.
        if (PFSceneManager.Instance.IsBackPressed(gameObject))
        {
            if (mBackButton != null)
            {
                mBackButton.GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
