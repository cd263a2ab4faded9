/*
 * Shows another player's profile and leader card, looked up in HelperCache by the friend code
 * stored through the static SetFriendCode, and offers the friend action that fits the stored
 * relation: send, cancel, accept or deny a request, or remove a friend. Start builds the window
 * and starts its slide-in animations, and the first Update fills the profile with setParam and the
 * buttons with setMode. Button listeners only raise flags. Update turns those flags into a step
 * machine: an optional confirmation popup, a server command reporting to sendDelegate, then a
 * result popup. Popup answers come back through m_isDecide and m_isBack, and every close,
 * including one requested from outside through OnClose, ends in onClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using GameObjectExtensions;


public class FriendParameter : PFScene {

    /// <summary>
    /// Steps of the Update state machine. Each *_INIT step sends one command and moves to
    /// PARAM_SEND_WAIT in the same frame. PARAM_SEND_WAIT is left through sendDelegate on success
    /// (to PARAM_OK_INIT) or through a popup answer on failure.
    /// </summary>
    enum PARAM_STEP {
        PARAM_STEP_UPDATE,
        PARAM_STEP_POPUP_WAIT,
        PARAM_SEND_REQUEST_INIT,
        PARAM_CANCEL_REQUEST_INIT,
        PARAM_REMOVE_INIT,
        PARAM_ACCEPT_INIT,
        PARAM_DENY_INIT,
        PARAM_SEND_WAIT,
        PARAM_OK_INIT,
        PARAM_OK_WAIT,
    }

    /// <summary>
    /// Relation to the shown player. setMode casts HelperClass.FriendStatus straight into this
    /// enum, so these numeric values must match that status. A player missing from HelperCache is
    /// treated as PARAM_MODE_OTHER.
    /// </summary>
    enum PARAM_MODE {
        PARAM_MODE_OTHER = 0, // 他人
        PARAM_MODE_TO = 1,    // あなたから要請済みです
        PARAM_MODE_FROM = 2,  // 相手から要請中です
        PARAM_MODE_FRIEND = 3,// 友達です
    }

    /// <summary>
    /// Static so OnClose can ask for a close without a reference to the scene instance. Update
    /// consumes it on its next frame, and Start clears it so a request left over from an earlier
    /// instance does not close a new one at once.
    /// </summary>
    private static bool m_CloseFlg = false;
    /// <summary>
    /// Static input for the screen. It must be set before the scene's first Update, because
    /// setParam and setMode read it there and every friend command sends it.
    /// </summary>
    private static string m_friendCode = string.Empty;

    private GameObject m_window = null;
    private GameObject m_bgBase1 = null;
    private GameObject m_bgBase2 = null;
    private GameObject m_buttonClose;

    /// <summary>
    /// Instance of the ParameterBase prefab created in Start; setParam fills its profile texts.
    /// </summary>
    private GameObject m_parameterBase = null;
    /// <summary>
    /// Leader card of the shown player, stored by setParam so the character-detail dialog can be
    /// opened from a later tap.
    /// </summary>
    private LeaderCardClass m_leaderCardClass;

    private PARAM_STEP m_step;
    /// <summary>
    /// Which *_INIT step sent the pending command. A retry after a failure sets m_step back to it,
    /// so the same command is sent again.
    /// </summary>
    private PARAM_STEP m_oldStep;
    private PARAM_MODE m_mode;
    /// <summary>
    /// Raised by the close button, the device back key or a popup No answer. In PARAM_STEP_UPDATE
    /// it closes the screen; in the popup and wait steps it abandons the chosen action.
    /// </summary>
    private bool m_isBack;
    /// <summary>
    /// Raised by a popup Yes answer. It advances PARAM_STEP_POPUP_WAIT, PARAM_SEND_WAIT (as a
    /// retry) and PARAM_OK_WAIT.
    /// </summary>
    private bool m_isDecide;
    /// <summary>
    /// False until the first Update has run setParam and setMode.
    /// </summary>
    private bool m_isInit;
    /// <summary>
    /// These five flags record which friend action was chosen, and a button listener sets one.
    /// Update reads them to pick the confirmation text, the command and the result text. All five
    /// are cleared on cancel or when the result popup is shown.
    /// </summary>
    private bool m_isSendRecest;
    private bool m_isCancelRecest;
    private bool m_isRemoveRecest;
    private bool m_isAcceptRecest;
    private bool m_isDenyRecest;

    /// <summary>
    /// Lets other code close this screen; the close itself happens in the next Update, ahead of any
    /// step.
    /// </summary>
    public static void OnClose()
    {
        FriendParameter.m_CloseFlg = true;
    }

    public static void SetFriendCode(string friendCode)
    {
        FriendParameter.m_friendCode = friendCode;
    }

    // Use this for initialization
    void Start()
    {
        // 画面表示アニメーション
        this.m_window = this.gameObject.transform.FindChild("Window").gameObject;
        // BgBase1 is nested inside BgBase2, and the two are animated one after the other.
        this.m_bgBase1 = this.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
        this.m_bgBase2 = this.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2").gameObject;

        // パラメータ
        GameObject statusBase = this.m_bgBase1.transform.FindChild("Parameter").gameObject;
        // The profile block is a separate prefab from the PlayerParameter resource group, placed
        // at the origin of the Parameter anchor.
        GameObject paramBase = Instantiate(ResourceManager.Instance.Load("ParameterBase", typeof(GameObject), "PlayerParameter")) as GameObject;
        paramBase.transform.SetParent(statusBase.transform);
        paramBase.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.m_parameterBase = paramBase;


        // 閉じるボタン
        this.m_buttonClose = this.gameObject.transform.FindChild("ButtonClose").gameObject;
        // The listener only raises m_isBack, and Update decides what that means for the current
        // step. Presses are ignored while a command is in flight or the DummyIndicator scene is
        // open. The sound plays only while the flag is still unset, so repeated presses before the
        // next Update stay silent.
        this.m_buttonClose.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (m_step == PARAM_STEP.PARAM_SEND_WAIT)
            {
                return;
            }
            // 通信中ならはじく
            if (PFSceneManager.Instance.GetScene("DummyIndicator"))
            {
                return;
            }
            if (m_isBack == false)
            {
                SoundManager.Play(278, -1, 100, false, false);

            }
            m_isBack = true;
        });

        // キャラTapのテキスト
        GameObject charaTapText = this.m_bgBase1.transform.FindChild("CharaBase/Message/Text").gameObject;
        charaTapText.GetComponent<Text>().text = LocalizedString.Get("friendCharaTap");

        // アニメーションのセットアップ
        m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
        // bgBase1's end callback starts bgBase2's animation, so the two backgrounds slide in in
        // sequence while the window animates alongside.
        m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(subCallBack), 0);

        // ヘッダーテキスト
        GameObject headerText = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
        // Header and marquee start empty; setMode fills them on the first Update, once the
        // relation is known.
        headerText.GetComponent<Text>().text = string.Empty;

        // マーキー文字のクリア
        GameObject marquee = m_window.transform.FindChild("HeaderBase/MarqueeBase/Marquee").gameObject;
        marquee.GetComponent<Marquee>().ClearText();

        // ×ボタン
        Menu.SetBackVisilbe(true);

        m_CloseFlg = false;
    }

    /// <summary>
    /// Runs when bgBase1 finishes its slide-in and chains bgBase2's animation. startCallBack, the
    /// end callback for bgBase2, does nothing.
    /// </summary>
    private void subCallBack()
    {
        m_bgBase2.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(startCallBack), 0);
    }

    private void startCallBack()
    {
    }


    /// <summary>
    /// End callback for the sprite loads started in setParam, with the target GameObject passed in
    /// p.Data. The target was hidden before the load, so it appears only once a Sprite arrives. It
    /// stays hidden if the load fails or the result or data has the wrong type.
    /// </summary>
    private void LoadSprite(LoadParameter p)
    {
        if(p.IsFailed ==false)
        {
            Sprite result = p.ResultObject as Sprite;
            if(result == null)
            {
                return;
            }
            GameObject go = p.Data as GameObject;
            if(go == null)
            {
                return;
            }
            Image image = go.GetComponent<Image>();
            image.sprite = result;
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Turns all four action buttons on or off together, whether or not their bases are currently
    /// shown. This blocks further taps while a command is confirmed and sent.
    /// </summary>
    private void setButtonMode(bool value)
    {
        GameObject wholeBase = this.m_bgBase1.FindChild("PlateBase");
        GameObject toButton = wholeBase.FindChild("ToButtonBase");
        GameObject removeButton = wholeBase.FindChild("RemoveButtonBase");
        GameObject whichButton = wholeBase.FindChild("WhichButtonBase");

        GameObject removeButtonObj = removeButton.FindChild("ImageBg/ButtonGo");
        GameObject toButtonObj = toButton.FindChild("ImageBg/ButtonGo");
        GameObject yesButtonObj = whichButton.FindChild("YesImageBg/ButtonGo");
        GameObject noButtonObj = whichButton.FindChild("NoImageBg/ButtonGo");

        removeButtonObj.GetComponent<Button>().interactable = value;
        toButtonObj.GetComponent<Button>().interactable = value;
        yesButtonObj.GetComponent<Button>().interactable = value;
        noButtonObj.GetComponent<Button>().interactable = value;

    }


    // セットアップ関数
    private void setMode()
    {

        // ハッシュに登録されているか
        string friendCode = m_friendCode;
        // Same lookup as in setParam. sendDelegate calls this method again after a successful
        // command, so the buttons follow whatever status HelperCache then holds.
        HelperClass helper = HelperCache.Find(friendCode);
        if(helper == null)
        {
            m_mode = PARAM_MODE.PARAM_MODE_OTHER;
        }
        else
        {
            // For example, FriendStatus 2 becomes PARAM_MODE_FROM, which shows the accept and deny
            // pair.
            m_mode = (PARAM_MODE)helper.FriendStatus;
        }

        // ヘッダーとマーキー
        GameObject headerText = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
        GameObject marqueeText = m_window.transform.FindChild("HeaderBase/MarqueeBase/Marquee").gameObject;
        // Only confirmed friends get the friend title and marquee; the other three modes share the
        // other-player texts.
        if (m_mode == PARAM_MODE.PARAM_MODE_FRIEND) {
            headerText.GetComponent<Text>().text = LocalizedString.Get("friendParamTitle");
            marqueeText.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendInfo_FriendInfo));
        } else {
            headerText.GetComponent<Text>().text = LocalizedString.Get("otherParamTitle");
            marqueeText.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendInfo_OtherInfo));
        }

        GameObject wholeBase = this.m_bgBase1.FindChild("PlateBase");
        GameObject toButton = wholeBase.FindChild("ToButtonBase");
        GameObject removeButton = wholeBase.FindChild("RemoveButtonBase");
        GameObject whichButton = wholeBase.FindChild("WhichButtonBase");

        // Re-enables the buttons that PARAM_STEP_POPUP_WAIT disabled on Yes, since rerunning
        // setMode is how a finished command restores the panel.
        setButtonMode(true);

        PARAM_MODE mode = m_mode;
        // The yes/no pair is hidden up front and shown again only in the FROM case. toButton and
        // removeButton are set explicitly in every case.
        whichButton.SetActive(false);
        switch (mode)
        {
            case PARAM_MODE.PARAM_MODE_OTHER:// 他人
                // 申請ボタン
                wholeBase.SetActive(true);
                toButton.SetActive(true);
                removeButton.SetActive(false);
                GameObject buttonToGo = toButton.FindChild("ImageBg/ButtonGo");
                // A tap counts only in PARAM_STEP_UPDATE, so taps during a popup or a command
                // change nothing. The flag is acted on in Update, not here.
                buttonToGo.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    if (m_step != PARAM_STEP.PARAM_STEP_UPDATE)
                    {
                        return;
                    }
                    SoundManager.Play(275, -1, 100, false, false);

                    m_isSendRecest = true;
                });

                GameObject textToGo = toButton.FindChild("ImageBg/ButtonGo/Text");
                textToGo.GetComponent<Text>().text = LocalizedString.Get("buttonSendRecest");
                break;

            case PARAM_MODE.PARAM_MODE_TO:    // あなたから要請済みです
                // キャンセルボタン
                wholeBase.SetActive(true);
                toButton.SetActive(false);
                removeButton.SetActive(true);
                // The remove button base is reused for cancelling your own request; only its label
                // and flag differ from the FRIEND case.
                GameObject textToCancel = removeButton.FindChild("ImageBg/ButtonGo/Text");
                textToCancel.GetComponent<Text>().text = LocalizedString.Get("buttonCancelRecest");

                GameObject buttonToCancel = removeButton.FindChild("ImageBg/ButtonGo");
                buttonToCancel.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    if (m_step != PARAM_STEP.PARAM_STEP_UPDATE)
                    {
                        return;
                    }
                    SoundManager.Play(275, -1, 100, false, false);
                    m_isCancelRecest = true;
                });

                break;

            case PARAM_MODE.PARAM_MODE_FROM: // 相手から要請中です
                // 承認か拒否
                whichButton.SetActive(true);
                wholeBase.SetActive(true);
                toButton.SetActive(false);
                removeButton.SetActive(false);
                GameObject buttonYes = whichButton.FindChild("YesImageBg/ButtonGo");
                buttonYes.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    if (m_step != PARAM_STEP.PARAM_STEP_UPDATE)
                    {
                        return;
                    }
                    SoundManager.Play(275, -1, 100, false, false);
                    m_isAcceptRecest = true;

                });

                GameObject textYes = buttonYes.FindChild("Text");
                textYes.GetComponent<Text>().text = LocalizedString.Get("buttonAcceptRecest");

                GameObject buttonNo = whichButton.FindChild("NoImageBg/ButtonGo");
                buttonNo.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    if (m_step != PARAM_STEP.PARAM_STEP_UPDATE)
                    {
                        return;
                    }
                    SoundManager.Play(275, -1, 100, false, false);
                    m_isDenyRecest = true;
                });

                GameObject textNo = buttonNo.FindChild("Text");
                textNo.GetComponent<Text>().text = LocalizedString.Get("buttonDenyRecest");


                break;

            case PARAM_MODE.PARAM_MODE_FRIEND: // 友達です
                // 解除ボタン
                wholeBase.SetActive(true);
                toButton.SetActive(false);
                removeButton.SetActive(true);
                GameObject removeButtonText = removeButton.FindChild("ImageBg/ButtonGo/Text");
                removeButtonText.GetComponent<Text>().text = LocalizedString.Get("buttonRemoveRecest");

                GameObject removeButtonObj = removeButton.FindChild("ImageBg/ButtonGo");
                removeButtonObj.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    if (m_step != PARAM_STEP.PARAM_STEP_UPDATE)
                    {
                        return;
                    }
                    SoundManager.Play(275, -1, 100, false, false);
                    m_isRemoveRecest = true;
                });

                break;
        }

        
    }


    /* アップデート
     * ・さまざまなワーキングフラグ
     * ・各ステップ処理
     * 
     *  PARAM_SEND_REQUEST_INIT     // 友人申請
     *  PARAM_CANCEL_REQUEST_INIT   // 友人取り消し
     *  PARAM_REMOVE_INIT           //　友人解除
     *  PARAM_ACCEPT_INIT           // 友人受容     
     *  PARAM_DENY_INIT             // 友人拒否

     *  PARAM_SEND_WAIT             // 通信終了待ち（各通信処理デリゲートで復帰） 

     *  PARAM_OK_INIT, 
     *  PARAM_OK_WAIT, 
    */
    void Update()
    {
        // 閉じた場合
        if (m_CloseFlg)
        {
            // An external OnClose takes priority over every step, including a command still
            // waiting for its reply.
            m_CloseFlg = false;
            m_isBack = false;
            onClose();
            return;
        }

        // 未初期化（パラメータ表示]
        if (m_isInit == false)
        {
            // Both methods read m_friendCode, so SetFriendCode must have been called before this
            // first frame.
            setParam();
            setMode();
            m_isInit = true;

        }

        switch (m_step)
        {
            case PARAM_STEP.PARAM_STEP_UPDATE:
                // 戻る
                if (m_isBack == true)
                {
                    // In the idle step, a back request closes the whole screen rather than
                    // cancelling anything.
                    m_CloseFlg = false;
                    m_isBack = false;
                    onClose();
                    return;
                }
                // 選択
                if (m_isSendRecest == true || m_isCancelRecest == true || m_isRemoveRecest == true ||
                    m_isAcceptRecest == true || m_isDenyRecest == true)
                {
                    m_isBack = false;
                    m_isDecide = false;
                    if (m_isInit == false)
                    {
                        return;
                    }
                    // Sending a new request goes straight to the server without a confirmation
                    // popup. The other four actions ask first and wait in PARAM_STEP_POPUP_WAIT.
                    if (m_isSendRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_SEND_REQUEST_INIT;
                        return;
                    }
                    else
                    {
                        // The flags are checked in this order, so the first set flag decides the
                        // alert text.
                        string text = string.Empty;
                        if (m_isCancelRecest == true)
                        {
                            text = LocalizedString.Get("textCancelFriendAlert");
                        }
                        else if (m_isRemoveRecest == true)
                        {
                            text = LocalizedString.Get("textRemoveFriendAlert");
                        }
                        else if (m_isAcceptRecest == true)
                        {
                            text = LocalizedString.Get("messageAcceptRecest");
                        }
                        else if (m_isDenyRecest == true)
                        {
                            text = LocalizedString.Get("textDenyFriendAlert");
                        }
                        // Yes answers through onDecidePopupYes (m_isDecide) and No through
                        // onDecidePopupNo (m_isBack); both are read in PARAM_STEP_POPUP_WAIT.
                        CommonAlert.Show(text, CommonAlert.CA_YESNO, new UnityAction(onDecidePopupYes), new UnityAction(onDecidePopupNo), null, string.Empty, string.Empty);
                        m_step = PARAM_STEP.PARAM_STEP_POPUP_WAIT;
                        return;
                    }
                }


            break;


            case PARAM_STEP.PARAM_STEP_POPUP_WAIT:
                // 戻る
                if (m_isBack == true)
                {
                    // No, or a back press, cancels the chosen action: all action flags are
                    // cleared, the buttons are re-enabled and the step returns to idle.
                    m_isSendRecest = false;
                    m_isCancelRecest = false;
                    m_isRemoveRecest = false;
                    m_isAcceptRecest = false;
                    m_isDenyRecest = false;
                    m_isBack = false;
                    setButtonMode(true);
                    m_step = PARAM_STEP.PARAM_STEP_UPDATE;
                    return;
                }
                // 選択
                if (m_isDecide == true)
                {
                    m_isDecide = false;
                    // The buttons are disabled before the command goes out, so the panel cannot
                    // start a second action. setMode re-enables them after a successful reply.
                    setButtonMode(false);
                    if (m_isSendRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_SEND_REQUEST_INIT;
                    }
                    else if (m_isCancelRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_CANCEL_REQUEST_INIT;
                    }
                    else if (m_isRemoveRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_REMOVE_INIT;
                    }
                    else if (m_isAcceptRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_ACCEPT_INIT;
                    }
                    else if (m_isDenyRecest == true)
                    {
                        m_step = PARAM_STEP.PARAM_DENY_INIT;
                    }
                    return;
                }
             break;
            // 通信
            case PARAM_STEP.PARAM_SEND_REQUEST_INIT:
                // 申請
                GameRequest.Friend.SendRequestCmd(m_friendCode, sendDelegate, false);
                // The loading indicator is shown right after the command is issued, and
                // sendDelegate hides it first thing.
                LoadIndicator.Instance.Show(false, false);
                // Remembered so that Yes on a retry popup can re-enter this same step and send the
                // command again.
                m_oldStep = m_step;
                m_step = PARAM_STEP.PARAM_SEND_WAIT;
             break;
            case PARAM_STEP.PARAM_CANCEL_REQUEST_INIT:
                // 取消
                GameRequest.Friend.CancelCmd(m_friendCode, sendDelegate, false);
                LoadIndicator.Instance.Show(false, false);
                m_oldStep = m_step;
                m_step = PARAM_STEP.PARAM_SEND_WAIT;
             break;
            // Removing, accepting and denying follow the same pattern, each with its own command
            // and all reporting to sendDelegate.
            case PARAM_STEP.PARAM_REMOVE_INIT:
                GameRequest.Friend.RemoveCmd(m_friendCode, sendDelegate, false);
                LoadIndicator.Instance.Show(false, false);
                m_oldStep = m_step;
                m_step = PARAM_STEP.PARAM_SEND_WAIT;
            break;
            case PARAM_STEP.PARAM_ACCEPT_INIT:
                GameRequest.Friend.AcceptRequestCmd(m_friendCode, sendDelegate, false);
                LoadIndicator.Instance.Show(false, false);
                m_oldStep = m_step;
                m_step = PARAM_STEP.PARAM_SEND_WAIT;
            break;
            case PARAM_STEP.PARAM_DENY_INIT:
                GameRequest.Friend.DenyRequestCmd(m_friendCode, sendDelegate, false);
                LoadIndicator.Instance.Show(false, false);
                m_oldStep = m_step;
                m_step = PARAM_STEP.PARAM_SEND_WAIT;
             break;
            // This step waits: sendDelegate either moves on to PARAM_OK_INIT or shows an error
            // popup, and that popup's answer is handled here.
            case PARAM_STEP.PARAM_SEND_WAIT:
                // 戻る
                if (m_isBack == true)
                {
                    // No on the retry popup, or OK on a non-retryable error, abandons the action
                    // and returns to idle.
                    m_isBack = false;
                    m_isSendRecest = false;
                    m_isCancelRecest = false;
                    m_isRemoveRecest = false;
                    m_isAcceptRecest = false;
                    m_isDenyRecest = false;
                    m_isBack = false;
                    m_step = PARAM_STEP.PARAM_STEP_UPDATE;
                    return;
                }
                if (m_isDecide == true)
                {
                    m_isDecide = false;
                    // Yes on the retry popup restores the remembered *_INIT step, which sends the
                    // same command again on the next frame.
                    m_step = m_oldStep;
                    return;
                }
             break;

            // 申請成功
            case PARAM_STEP.PARAM_OK_INIT:
                // The action flags are still set here, so they select the success message; for
                // example, a completed accept shows textAcceptFriend.
                string okMessage = string.Empty;
                if (m_isSendRecest == true)
                {
                    okMessage = LocalizedString.Get("textClaimedFriend");
                }
                else if (m_isCancelRecest == true)
                {
                    okMessage = LocalizedString.Get("textCancelFriend");
                }
                else if (m_isRemoveRecest == true)
                {
                    okMessage = LocalizedString.Get("textRemoveFriend");
                }
                else if (m_isAcceptRecest == true)
                {
                    okMessage = LocalizedString.Get("textAcceptFriend");
                }
                else if (m_isDenyRecest == true)
                {
                    okMessage = LocalizedString.Get("textDenyFriend");
                }
                // Only a Yes callback is given, so the result popup can only finish through
                // m_isDecide in PARAM_OK_WAIT.
                CommonAlert.Show(okMessage, CommonAlert.CA_YES, new UnityAction(onDecidePopupYes), null, null, string.Empty, string.Empty);
                // The flags are cleared right away so the idle step does not pick up the same
                // action again.
                m_isSendRecest = false;
                m_isCancelRecest = false;
                m_isRemoveRecest = false;
                m_isAcceptRecest = false;
                m_isDenyRecest = false;
                m_isBack = false;
                m_step = PARAM_STEP.PARAM_OK_WAIT;
             break;

            case PARAM_STEP.PARAM_OK_WAIT:
                // 選択
                if (m_isDecide == true)
                {
                    m_isDecide = false;
                    // Back to idle. The buttons already match the new relation, because
                    // sendDelegate ran setMode before this popup.
                    m_step = PARAM_STEP.PARAM_STEP_UPDATE;
                    return;
                }
             break;
        }


        // 戻る
        bool isPopup = false;

        // Back-key handling runs after the switch on every frame where no case returned. It
        // applies only while the close button is active and interactable, so the key follows the
        // close button's availability.
        if (m_isBack == false)
        {
            if (m_buttonClose.activeSelf)
            {
                if (m_buttonClose.GetComponent<Button>().interactable)
                {
                    // TIPSが開いていたらタッチ処理をしない
                    if (PFSceneManager.Instance.GetScene("Tips"))
                    {
                        // Back presses are ignored while any of these scenes, the character-detail
                        // dialog or another alert is open.
                        return;
                    }
                    // 通信中ならはじく
                    if (PFSceneManager.Instance.GetScene("DummyIndicator"))
                    {
                        return;
                    }

                    // 必殺のフルスクリーンがひとつ開いている間は飛ばす
                    if (PFSceneManager.Instance.GetScene("CharaMaxPopup"))
                    {
                        return;
                    }
                    // 必殺のフルスクリーンがひとつ開いている間は飛ばす
                    if (PFSceneManager.Instance.GetScene("UmehoshiPopup"))
                    {
                        return;
                    }

                    if (PFSceneManager.Instance.GetScene("Demo"))
                    {
                        return;
                    }
                    

                    // キャラ詳細
                    if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
                    {
                        return;
                    }

                    // 他アラートが開いているなら飛ばす
                    if (CommonAlert.CheckEnable())
                    {
                        return;
                    }

                    // 戻る
                    bool bIsBackPressed = PFSceneManager.Instance.IsBackPressed(this.gameObject);

                    // Same sound and flag as the close button, so the switch treats both alike on
                    // the next frame.
                    if (bIsBackPressed == true)
                    {
                        SoundManager.Play(278, -1, 100, false, false);
                        m_isBack = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passed to IsForceMoving as the callback for a forced transition, so this screen closes when
    /// that happens.
    /// </summary>
    private void yesCall()
    {
        onClose();
    }

    // 通信デリゲート
    private void sendDelegate(RequestParameter _parameter)
    {
        // Single result callback for all five friend commands. It first hides the indicator that
        // the *_INIT step showed.
        LoadIndicator.Instance.Hide(false);

        // AppRequestHandlingで強制遷移(ex.期限切れサーバへ)へのチェック
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall))
        {
            // AppRequestHandling takes over a forced transition, and the step is left in
            // PARAM_SEND_WAIT.
            return;
        }

        // When IsForceMoving returns false, a null parameter skips this error branch and is
        // handled like a success.
        if (_parameter != null && _parameter.IsFailed == true)
        {
            if (_parameter.EnableRetry == true)
            {
                // A retryable error offers Yes, which resends through m_oldStep, and No, which
                // abandons the action. The user-facing error text is formatted into the localized
                // retry message.
                string errorMessage = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
                CommonAlert.Show(errorMessage, CommonAlert.CA_YESNO, new UnityAction(onDecidePopupYes), new UnityAction(onDecidePopupNo), null, string.Empty, string.Empty);
                Debug.LogWarning(_parameter.Error);
            }
            else
            {
                // A non-retryable error has only an OK button, wired to onDecidePopupNo, so
                // closing it abandons the action the same way No does.
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, new UnityAction(onDecidePopupNo), null, null, string.Empty, string.Empty);

            }

            return;
        }
        // Rebuilds the buttons from HelperCache first; PARAM_OK_INIT then picks the message from
        // the action flags, which are still set.
        setMode();
        m_step = PARAM_STEP.PARAM_OK_INIT;
    }

    private void onDecidePopupYes()
    {
        m_isDecide = true;
    }

    private void onDecidePopupNo()
    {
        m_isBack = true;
    }

    /// <summary>
    /// Every close path ends here. It hides the menu back button that Start showed and releases the
    /// FriendParameter resource group, which holds the stars, character image and buff icons,
    /// before unloading this scene.
    /// </summary>
    private void onClose()
    {

        // ×ボタン
        Menu.SetBackVisilbe(false);
        ResourceManager.Instance.Unload("FriendParameter");
        PFSceneManager.Instance.UnloadScene("FriendParameter");
    }

    /// <summary>
    /// Opens the character-detail dialog for the stored leader card; the TouchImage listener in
    /// setParam repeats the same steps. CheckEnable keeps a second dialog from opening while one is
    /// already up.
    /// </summary>
    private void openCharaDetail()
    {
        // 多重押し防止
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
            return;
        }

        SoundManager.Play(275, -1, 100, false, false);

        // カードの情報からレベルを取りだしてくる
        LeaderCardClass deck = m_leaderCardClass;
        int _cardNo = deck.ItemNo;
        int _level = deck.CardLevel;
        int _skillLevel = deck.SpecialAttackLevel;
        int _style1No = deck.Style1No;
        int _style1Lv = deck.Style1Lv;
        int _style2No = deck.Style2No;
        int _style2Lv = deck.Style2Lv;
        int _hp = deck.Hp;
        int _atk = deck.Attack;
        int _rec = deck.Recover;
        int _limitHp = deck.LimitbreakHp;
        int _limitAtk = deck.LimitbreakAttack;
        int _limitRec = deck.LimitbreakRecover;
        PRIROVEL.CharaDetail.CharaDetail.OpenDialog(_cardNo, _level, _skillLevel, _style1No, _style1Lv, _style2No, _style2Lv, _hp, _atk, _rec, _limitHp, _limitAtk, _limitRec, true, false, true, null, true);

    }

    // パラメータ用
    private void setParam()
    {

        // ハッシュに登録されているか
        string friendCode = m_friendCode;
        HelperClass helper = HelperCache.Find(friendCode);
        if(helper == null)
        {
            // Without a cached helper there is nothing to show, so the screen closes at once.
            onClose();
            return;
        }

        GameObject paramBase = m_parameterBase;
        GameObject playerParamBase = paramBase.FindChildRecursively("PlayerParamBaseImage");

        // 称号は二つ。
        // アイコンとタイトル
        GameObject playerIcon = playerParamBase.FindChildRecursively("Icon");
        // The rank icon sprite is loaded asynchronously into LoadSprite, with the icon as data.
        // The icon is hidden until that callback shows it.
        ResourceManager.Instance.LoadAllAsync("ui_result", "ui_result_battle_mark_01", typeof(Sprite), "PlayerParameter", new LoadEndDelegate(LoadSprite), playerIcon);
        playerIcon.SetActive(false);
        GameObject playerIconRankText = playerIcon.FindChildRecursively("RankText");
        // The rank number drawn on the icon is the helper's Level.
        playerIconRankText.GetComponent<Text>().text = helper.Level.ToString();

        // 称号
        GameObject playerTitle = playerParamBase.FindChildRecursively("TitleText");
        int titleId = helper.TitleNo;
        TitleDetail find = Master.Instance.FindEntity<TitleEntity>().Find(titleId);

        // 称号が不正な値が入っていて取れない場合はブランクに。
        if (find != null) {
            playerTitle.GetComponent<Text>().text = find.Name;
        } else {
            playerTitle.GetComponent<Text>().text = String.Empty;
        }

        // 名前
        GameObject playerName = playerParamBase.FindChildRecursively("NameText");
        playerName.GetComponent<Text>().text = helper.Player_Name;

        // ボタン
        GameObject playerTitleButton = playerParamBase.FindChildRecursively("TitleButtonImage");
        // The title, comment, ID and name buttons of the shared parameter prefab are hidden here,
        // leaving only their texts.
        playerTitleButton.SetActive(false);
        GameObject commentButton = paramBase.FindChild("CommentBaseImage/CommentButtonImage");
        commentButton.SetActive(false);
        GameObject idButton = paramBase.FindChild("PlayerIDBaseImage/InheritanceButtonImage");
        idButton.SetActive(false);
        GameObject playerNameButton = playerParamBase.FindChildRecursively("NameButtonImage");
        playerNameButton.SetActive(false);

        // コメント
        GameObject playerCommentBase = paramBase.FindChildRecursively("CommentBaseImage");
        GameObject playerComment = playerCommentBase.FindChildRecursively("CommentText");
        playerComment.GetComponent<Text>().text = helper.Comment;


        GameObject playerIdBase = paramBase.FindChildRecursively("PlayerIDBaseImage");
        GameObject playerId = playerIdBase.FindChildRecursively("IDText");
        playerId.GetComponent<Text>().text = helper.FriendCode;


        // 段位
        GameObject gradeTitle = m_bgBase1.FindChild("GradeBase/GradeImage/Title");
        gradeTitle.GetComponent<Text>().text = LocalizedString.Get("paramGradeNo");
        GameObject gradeNumber = m_bgBase1.FindChild("GradeBase/GradeImage/Text");
        gradeNumber.GetComponent<Text>().text = helper.GradeNo.ToString();

        // リーダーカード
        LeaderCardClass leaderCard = helper.LeaderCard;
        // Stored for the character tap handler added at the end of this method.
        m_leaderCardClass = leaderCard;

        // キャラ画像
        GameObject characterImage = m_bgBase1.FindChild("CharaBase/CharaMask/CharaImage");
        int card_no = leaderCard.ItemNo;
        // The card master entry supplies the image name, names, rarity and stat maxima used below.
        // The large image name is the base name followed by _large.
        CardDetail detail = Master.Instance.FindEntity<CardEntity>().Find(card_no);
        string imageName = string.Concat(detail.ImageBaseName, "_large");
        characterImage.SetActive(false);
        // Loaded into the FriendParameter group, which onClose unloads; the image stays hidden
        // until LoadSprite sets it.
        ResourceManager.Instance.LoadAsync(imageName, typeof(Sprite), "FriendParameter", new LoadEndDelegate(LoadSprite), characterImage);

        // ニックネーム
        GameObject nickName = m_bgBase1.FindChild("CharaBase/NickNameText");
        nickName.GetComponent<Text>().text = detail.NickName;

        GameObject nameText = m_bgBase1.FindChild("CharaBase/NameText");
        nameText.GetComponent<Text>().text = detail.Name;
        

        // 星
        GameObject starBase = m_bgBase1.FindChild("CharaBase/StarBase");
        // One star per RareNo, each scaled to 0.75 and spaced 31 * 0.75 = 23.25 units apart. A
        // rarity of 3, for example, places stars at x 0, 23.25 and 46.5.
        for(int i = 0; i < detail.RareNo;i++)
        {
            GameObject star = Instantiate(ResourceManager.Instance.Load("FriendParameterStarImage", typeof(GameObject), "FriendParameter")) as GameObject;
            star.transform.SetParent(starBase.transform);
            star.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 31 * 0.75f, 0);
            star.transform.localScale = new Vector3(0.75f, 0.75f, 1);
        }

        GameObject charaLevel = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/CharaLevelText").gameObject;
        charaLevel.GetComponent<Text>().text = "Lv " + leaderCard.CardLevel.ToString();

        // 得意スタイル
        GameObject charaStyleTitle1 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleTitle1/StyleIconImage").gameObject;
        CharaStyleDetail style1 = Master.Instance.FindEntity<CharaStyleEntity>().Find(leaderCard.Style1No);
        GameObject charaStyleName1 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleName1").gameObject;
        GameObject charaStyleLv1 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleLv1").gameObject;

        // スタイル指定がないキャラ
        if (style1 == null) {
            charaStyleTitle1.SetActive(false);
            charaStyleName1.SetActive(false);
            charaStyleLv1.SetActive(false);
        } else { // スタイル指定がある
            // A style with a master entry gets a BuffImages prefab under its icon, filled from the
            // style's buff group and offset by (10, 2), plus the style name and the card's level
            // for that style.
            int buff_1 = style1.StyleBuffGroupNo;
            StyleBuffDetail find1 = Master.Instance.FindEntity<StyleBuffEntity>().Find(buff_1);
            GameObject buffImages = null;
            buffImages = Instantiate(ResourceManager.Instance.Load("BuffImages", typeof(GameObject), "FriendParameter")) as GameObject;
            buffImages.transform.SetParent(charaStyleTitle1.transform);
            buffImages.GetComponent<BuffImages>().SetBuffIcons(find1, "FriendParameter");
            buffImages.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 2);

            charaStyleName1.GetComponent<Text>().text = style1.Name;
            charaStyleLv1.GetComponent<Text>().text = "Lv " + leaderCard.Style1Lv;
        }

        GameObject charaStyleTitle2 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleTitle2/StyleIconImage").gameObject;
        CharaStyleDetail style2 = Master.Instance.FindEntity<CharaStyleEntity>().Find(leaderCard.Style2No);
        GameObject charaStyleName2 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleName2").gameObject;
        GameObject charaStyleLv2 = m_bgBase1.transform.FindChild("CharaBase/CharaStyle/StyleLv2").gameObject;

      
        // The second style slot follows the same rules. Each slot is hidden on its own when its
        // style number has no master entry.
        if (style2 == null) {
            charaStyleTitle2.SetActive(false);
            charaStyleName2.SetActive(false);
            charaStyleLv2.SetActive(false);
        } else { // スタイル指定がある
            int buff_2 = style2.StyleBuffGroupNo;
            StyleBuffDetail find2 = Master.Instance.FindEntity<StyleBuffEntity>().Find(buff_2);
            GameObject buffImages = null;
            buffImages = Instantiate(ResourceManager.Instance.Load("BuffImages", typeof(GameObject), "FriendParameter")) as GameObject;
            buffImages.transform.SetParent(charaStyleTitle2.transform);
            buffImages.GetComponent<BuffImages>().SetBuffIcons(find2, "FriendParameter");
            buffImages.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 2);
            charaStyleName2.GetComponent<Text>().text = style2.Name;
            charaStyleLv2.GetComponent<Text>().text = "Lv " + leaderCard.Style2Lv;
        }

        #region パラメータ

        
        //----------------------------------------------
        //
        // ここからパラメータ
        //
        //----------------------------------------------

        int current_value = leaderCard.Hp;
        // The style values stay 0, so the style bars below get zero width and each shown total is
        // base plus limit break.
        int current_style_value = 0; // キャラカードのみ表示からは削除
        int limitbreak_value = leaderCard.LimitbreakHp;
        // For example, Hp 3000 with LimitbreakHp 500 shows 3500.
        int total_value = current_value + limitbreak_value;

        int current_value2 = leaderCard.Attack;
        int current_style_value2 = 0;
        int limitbreak_value2 = leaderCard.LimitbreakAttack;
        int total_value2 = current_value2 + limitbreak_value2;

        int current_value3 = leaderCard.Recover;
        int current_style_value3 = 0;
        int limitbreak_value3 = leaderCard.LimitbreakRecover;
        int total_value3 = current_value3 + limitbreak_value3;


        // Common maximum for all three gauges. A card ceiling above it, or one that is zero or
        // negative, is replaced by it.
        int labelNumber = GaugeUtil.GetCharaParamMaxValue();;

        // チーム編成情報の取得
        int selectTeamNo = TeamCache.SelectTeamNo;

        TeamClass deckInfo = TeamCache.Find(selectTeamNo);
        int builtNo = 0; // ビルド数（体力と攻撃力と回復力）
        foreach (TeamMemberClass _teamMemberClass in deckInfo.MemberList)
        {
            if (_teamMemberClass.Serial < 0)
            {
                break;
            }
            builtNo++;
        }


        // The card's ceiling (stat max plus limit-break max) sizes the gauge frame against the
        // common maximum. With a common maximum of 10000, HpMax 4000 plus LimitbreakHpMax 1000
        // gives 5000, so the frame is scaled to 0.5.
        int card_hp_max = detail.HpMax + detail.LimitbreakHpMax;
        if (card_hp_max > labelNumber || card_hp_max <= 0)
        {
            card_hp_max = labelNumber;
        }

        GameObject HpGaugeImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/HPTitleText/GaugeImage").gameObject;
        Vector3 barScaleBack = HpGaugeImage.transform.localScale;
        float barScaleBackX = (float)(card_hp_max) / (float)labelNumber;


        // After the clamp above the ratio is at most 1, so this only bounds the frame scale.
        if (barScaleBackX > 1.0f)
        {
            barScaleBackX = 1.0f;
        }

        barScaleBack.x = barScaleBackX;
        HpGaugeImage.transform.localScale = barScaleBack;

        // ゲージの設定
        GameObject HpBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/HPTitleText/GaugeImage/BarImage").gameObject;
        // Bar scales are fractions of the card ceiling inside the already scaled frame. Hp 3000
        // out of 5000 scales the base bar to 0.6.
        float resultGa = (float)current_value / (float)card_hp_max;
        Vector3 barScale = HpBarImage.transform.localScale;
        barScale.x = resultGa;
        HpBarImage.transform.localScale = barScale;

        // リミットブレイクゲージの設定
        GameObject HpLimitBreakBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/HPTitleText/GaugeImage/LimitBreakBarImage").gameObject;
        float resultLBGa = (float)limitbreak_value / (float)card_hp_max;
        Vector2 barLimitBreakBarImagePosGa = HpLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition;
        // The limit-break bar starts where the base bar ends, shifted by the base bar's width
        // times its scale. A 200-unit bar at 0.6 gives a shift of 120, and LimitbreakHp 500 of
        // 5000 scales the bar to 0.1. The shift is added to the current position, so this relies
        // on setParam running once per instance.
        barLimitBreakBarImagePosGa.x += HpBarImage.GetComponent<RectTransform>().sizeDelta.x * resultGa;
        HpLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition = barLimitBreakBarImagePosGa;
        Vector3 barLimitBreakBarImageScaleGa = HpLimitBreakBarImage.transform.localScale;
        barLimitBreakBarImageScaleGa.x = resultLBGa;
        HpLimitBreakBarImage.transform.localScale = barLimitBreakBarImageScaleGa;

        // スタイルバーの長さを設定(styleはビルド数=0だが残しておく)
        GameObject HpStyleBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/HPTitleText/GaugeImage/StyleBarImage").gameObject;
        float resultSBGa = (float)current_style_value / (float)card_hp_max;
        Vector2 barStyleBarImagePos = HpStyleBarImage.GetComponent<RectTransform>().anchoredPosition;
        // The style bar would follow both bars, shifted by their combined scaled widths. With a
        // style value of 0 its scale is 0.
        barStyleBarImagePos.x += HpBarImage.GetComponent<RectTransform>().sizeDelta.x * resultGa + HpLimitBreakBarImage.GetComponent<RectTransform>().sizeDelta.x * resultLBGa;
        HpStyleBarImage.GetComponent<RectTransform>().anchoredPosition = barStyleBarImagePos;
        Vector3 barStyleBarImageScaleGa = HpStyleBarImage.transform.localScale;
        barStyleBarImageScaleGa.x = resultSBGa;
        HpStyleBarImage.transform.localScale = barStyleBarImageScaleGa;

        // ナンバーの設定
        GameObject HpTextNum = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/HPTitleText/NumText").gameObject;
        HpTextNum.GetComponent<Text>().text = (total_value + current_style_value).ToString();

        // 攻撃力
        int card_attack_max = detail.AttackMax + detail.LimitbreakAttackMax;
        if (card_attack_max > labelNumber || card_attack_max <= 0)
        {
            card_attack_max = labelNumber;
        }
        GameObject AtkGaugeImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/AtkTitleText/GaugeImage").gameObject;
        Vector3 Atk_barScaleBack = AtkGaugeImage.transform.localScale;
        float Atk_barScaleBackX = (float)(card_attack_max) / (float)labelNumber;
        if (Atk_barScaleBackX > 1.0f)
        {
            Atk_barScaleBackX = 1.0f;
        }
        Atk_barScaleBack.x = Atk_barScaleBackX;
        AtkGaugeImage.transform.localScale = Atk_barScaleBack;

        // ゲージの設定
        GameObject AtkBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/AtkTitleText/GaugeImage/BarImage").gameObject;
        float Atk_resultGa = (float)current_value2 / (float)card_attack_max;
        Vector3 Atk_barScale = AtkBarImage.transform.localScale;
        Atk_barScale.x = Atk_resultGa;
        AtkBarImage.transform.localScale = Atk_barScale;

        // リミットブレイクゲージの設定
        GameObject AtkLimitBreakBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/AtkTitleText/GaugeImage/LimitBreakBarImage").gameObject;
        float Atk_resultLBGa = (float)limitbreak_value2 / (float)card_attack_max;
        Vector2 Atk_barLimitBreakBarImagePosGa = AtkLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition;
        Atk_barLimitBreakBarImagePosGa.x += AtkBarImage.GetComponent<RectTransform>().sizeDelta.x * Atk_resultGa;
        AtkLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition = Atk_barLimitBreakBarImagePosGa;
        Vector3 Atk_barLimitBreakBarImageScaleGa = AtkLimitBreakBarImage.transform.localScale;
        Atk_barLimitBreakBarImageScaleGa.x = Atk_resultLBGa;
        AtkLimitBreakBarImage.transform.localScale = Atk_barLimitBreakBarImageScaleGa;

        // スタイルバーの長さを設定(styleはビルド数=0だが残しておく)
        GameObject AtkStyleBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/AtkTitleText/GaugeImage/StyleBarImage").gameObject;
        float Atk_resultSBGa = (float)current_style_value2 / (float)card_attack_max;
        Vector2 Atk_barStyleBarImagePos = AtkStyleBarImage.GetComponent<RectTransform>().anchoredPosition;
        Atk_barStyleBarImagePos.x += AtkBarImage.GetComponent<RectTransform>().sizeDelta.x * Atk_resultGa + AtkLimitBreakBarImage.GetComponent<RectTransform>().sizeDelta.x * Atk_resultLBGa;
        AtkStyleBarImage.GetComponent<RectTransform>().anchoredPosition = Atk_barStyleBarImagePos;
        Vector3 Atk_barStyleBarImageScaleGa = AtkStyleBarImage.transform.localScale;
        Atk_barStyleBarImageScaleGa.x = Atk_resultSBGa;
        AtkStyleBarImage.transform.localScale = Atk_barStyleBarImageScaleGa;

        // ナンバーの設定
        GameObject AtkTextNum = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/AtkTitleText/NumText").gameObject;
        AtkTextNum.GetComponent<Text>().text = (total_value2 + current_style_value2).ToString();

        // 回復力
        int card_recover_max = detail.RecoverMax + detail.LimitbreakRecoverMax;
        if (card_recover_max > labelNumber || card_recover_max <= 0)
        {
            card_recover_max = labelNumber;
        }
        GameObject RecoverGaugeImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/RecoverTitleText/GaugeImage").gameObject;
        Vector3 Recover_barScaleBack = RecoverGaugeImage.transform.localScale;
        float Recover_barScaleBackX = (float)(card_recover_max) / (float)labelNumber;
        if (Recover_barScaleBackX > 1.0f)
        {
            Recover_barScaleBackX = 1.0f;
        }
        Recover_barScaleBack.x = Recover_barScaleBackX;
        RecoverGaugeImage.transform.localScale = Recover_barScaleBack;


        // ゲージの設定
        GameObject RecoverBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/RecoverTitleText/GaugeImage/BarImage").gameObject;
        float Recover_resultGa = (float)current_value3 / (float)card_recover_max;
        Vector3 Recover_barScale = RecoverBarImage.transform.localScale;
        Recover_barScale.x = Recover_resultGa;
        RecoverBarImage.transform.localScale = Recover_barScale;

        // リミットブレイクゲージの設定
        GameObject RecoverLimitBreakBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/RecoverTitleText/GaugeImage/LimitBreakBarImage").gameObject;
        float Recover_resultLBGa = (float)limitbreak_value3 / (float)card_recover_max;
        Vector2 Recover_barLimitBreakBarImagePosGa = RecoverLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition;
        Recover_barLimitBreakBarImagePosGa.x += RecoverBarImage.GetComponent<RectTransform>().sizeDelta.x * Recover_resultGa;
        RecoverLimitBreakBarImage.GetComponent<RectTransform>().anchoredPosition = Recover_barLimitBreakBarImagePosGa;
        Vector3 Recover_barLimitBreakBarImageScaleGa = RecoverLimitBreakBarImage.transform.localScale;
        Recover_barLimitBreakBarImageScaleGa.x = Recover_resultLBGa;
        RecoverLimitBreakBarImage.transform.localScale = Recover_barLimitBreakBarImageScaleGa;

        // スタイルバーの長さを設定(styleはビルド数=0だが残しておく)
        GameObject RecoverStyleBarImage = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/RecoverTitleText/GaugeImage/StyleBarImage").gameObject;
        float Recover_resultSBGa = (float)current_style_value3 / (float)card_recover_max;
        Vector2 Recover_barStyleBarImagePos = RecoverStyleBarImage.GetComponent<RectTransform>().anchoredPosition;
        Recover_barStyleBarImagePos.x += RecoverBarImage.GetComponent<RectTransform>().sizeDelta.x * Recover_resultGa + RecoverLimitBreakBarImage.GetComponent<RectTransform>().sizeDelta.x * Recover_resultLBGa;
        RecoverStyleBarImage.GetComponent<RectTransform>().anchoredPosition = Recover_barStyleBarImagePos;
        Vector3 Recover_barStyleBarImageScaleGa = RecoverStyleBarImage.transform.localScale;
        Recover_barStyleBarImageScaleGa.x = Recover_resultSBGa;
        RecoverStyleBarImage.transform.localScale = Recover_barStyleBarImageScaleGa;

        // ナンバーの設定
        GameObject RecoverTextNum = m_bgBase1.transform.FindChild("CharaBase/CharaStatus/RecoverTitleText/NumText").gameObject;
        RecoverTextNum.GetComponent<Text>().text = (total_value3 + current_style_value3).ToString();
        #endregion

        GameObject detabase = m_bgBase1.transform.FindChild("CharaBase/TouchImage").gameObject;
        // Tapping the character opens its detail dialog. CheckEnable stops another tap from
        // opening a second dialog while one is open.
        detabase.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // 多重押し防止
            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
            {
                return;
            }

            SoundManager.Play(275, -1, 100, false, false);

            // カードの情報からレベルを取りだしてくる
            LeaderCardClass deck = m_leaderCardClass;
            int _cardNo = deck.ItemNo;
            int _level = deck.CardLevel;
            int _skillLevel = deck.SpecialAttackLevel;
            int _style1No = deck.Style1No;
            int _style1Lv = deck.Style1Lv;
            int _style2No = deck.Style2No;
            int _style2Lv = deck.Style2Lv;
            int _hp = deck.Hp;
            int _atk = deck.Attack;
            int _rec = deck.Recover;
            int _limitHp = deck.LimitbreakHp;
            int _limitAtk = deck.LimitbreakAttack;
            int _limitRec = deck.LimitbreakRecover;
            PRIROVEL.CharaDetail.CharaDetail.OpenDialog(_cardNo, _level, _skillLevel, _style1No, _style1Lv, _style2No, _style2Lv, _hp, _atk, _rec, _limitHp, _limitAtk, _limitRec, true, false, true, null, true);

        });


        
    }

    


}
