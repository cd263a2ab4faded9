/*
 * Shows a confirmation popup before a battle continue and sends the continue request to the
 * server. ShowContinue reads the continue count from the battle stats and adds one. If a cached
 * interruption flag is set, it skips straight to an alert that sends the request. Otherwise it
 * opens UmehoshiPopup, which can open this popup through Show. The popup summarizes the zeni and
 * drops already earned, and its Yes and No buttons run callbacks that Show stored in static
 * fields. OnClose restores the camera and touch, runs the close callback and unloads the scene.
 */
using PRIROVEL.Engine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContinueReconfirmationPopup : PFScene {
	/// <summary>
	/// Awake resets this to null, so a callback set before the popup instance wakes is lost.
	/// </summary>
	protected static UnityAction closeCallback;

	/// <summary>
	/// Show writes these and the instance's button handlers read them, so a later Show overwrites
	/// the callbacks of any popup already open.
	/// </summary>
	private static UnityAction mYesCall = null;
	private static UnityAction mNoCall;

	/// <summary>
	/// OnYesButton clears this, and both button handlers then ignore further taps.
	/// </summary>
	private bool mIsButtonActive = true;

	/// <summary>
	/// These are localization keys, which Awake resolves into the title and body texts.
	/// </summary>
	private string popupTitleStr = "continueReconfirmTitle";
	private string continueStr = "continueReconfirmBody";

	/// <summary>
	/// This is static so that alert delegates and the nested request manager can close the popup
	/// without an instance. It unloads resources after the callback, including the ItemInMenu and
	/// ItemFrame prefabs that SetWork loaded under this scene name.
	/// </summary>
	public static void OnClose()
	{
		CameraUtil.GameCameraInit();

		Menu.SetInvalidTouch(false);

		if (closeCallback != null)
		{
			closeCallback();
		}

		ResourceManager.Instance.Unload("ContinueReconfirmationPopup");
		PFSceneManager.Instance.UnloadScene("ContinueReconfirmationPopup");
	}

	/// <summary>
	/// Calling this without an argument clears any registered callback.
	/// </summary>
	public static void SetCloseCallback(UnityAction callback = null)
	{
		closeCallback = callback;
	}

    /// <summary>
    /// Sends one continue request and handles its reply. It keeps the callbacks until the player
    /// dismisses the success alert.
    /// </summary>
    public class ContinueRequestManager
    {
        private BattleWork mBattleWork;
        private int mContinueCnt;

        private UnityAction mContinueSuccessCallback;
        private UnityAction mYesCall;

        public ContinueRequestManager(BattleWork battleWork, int continueCnt, UnityAction continueSuccessCallback, UnityAction yesCall)
        {
            mBattleWork = battleWork;
            mContinueCnt = continueCnt;

            mContinueSuccessCallback = continueSuccessCallback;
            mYesCall = yesCall;
        }

        public void DoRequest()
        {
            // The count arrives already incremented by ShowContinue, and a retry sends the same
            // count again.
            GameRequest.Quest.RoundContinue(mBattleWork.GetQuestNo(), mBattleWork.GetBattleNo(), mContinueCnt, ResponceDelegate);
        }

        private void ResponceDelegate(RequestParameter _parameter)
        {
            // When the request handling is force-moving, the reply is dropped without any alert or
            // callback.
            if (GameRequest.AppRequestHandling.IsForceMoving(_parameter)) return;

            // A retryable failure offers a retry button that calls DoRequest with the same values.
            // Any other failure closes the popup once the player acknowledges it.
            if (_parameter.IsFailed)
            {
                if (_parameter.EnableRetry)
                {
                    CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,
                        delegate
                        {
                            DoRequest();
                        },
                    null, null, "リトライ");
                }
                else
                {
                    CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,
                   delegate
                   {
                       ContinueReconfirmationPopup.OnClose();
                   }
                   , null );
                }
                return;
            }

            Hashtable response = _parameter.Response;

            UnityEngine.Debug.Log(_parameter.ResponseText);

            // The reply counts as success only when "result" holds a dictionary. With any other
            // shape, no callback runs and no alert is shown.
            if (response.ContainsKey("result") && response["result"] is System.Collections.IDictionary)
            {
                if (mContinueSuccessCallback != null)
                {
                    mContinueSuccessCallback();
                    // Clearing the callback after it runs means a second successful reply cannot
                    // invoke it again.
                    mContinueSuccessCallback = null;
                }

                SoundManager.Play(286, -1, 100, false, false);
                // Clearing the flag sends the next ShowContinue through the normal popup path
                // instead of the direct-retry alert.
                SingletonBehaviour<LocalCache>.Instance.Add("isContinueInterruption", false);
                string mess = "リトライしました";
                // mYesCall runs only after the player dismisses this alert, and then the manager
                // drops all its references.
                CommonAlert.Show(mess, CommonAlert.CA_YES,
                    delegate
                    {
                        if (mYesCall != null)
                        {
                            mYesCall();
                        }

                        mBattleWork = null;
                        mContinueSuccessCallback = null;
                        mYesCall = null;
                    }
            );

            }

        }
    }

    /// <summary>
    /// コンティニュー確認ポップアップ.
    /// </summary>
    /// <param name="work"></param>
    /// <param name="yesCall"></param>
    /// <param name="noCall"></param>
    public static void ShowContinue(BattleWork work = null, UnityAction yesCall = null, UnityAction noCall = null, UnityAction continueSuccessCall = null)
	{
		// The count sent is the stored count plus one. For example, a battle with 2 continues so
		// far sends 3.
		int continueCnt = (int)work.Stats.GetParametersHashtable()["numContinue"];

		DebugViewer.Log("現在のコンティニュー回数:" + continueCnt);

		continueCnt++;

		DebugViewer.Log("投げるコンティニュー回数:" + continueCnt);

        bool continueInterruption = false;
        // A missing cache entry counts as not interrupted.
        object value = SingletonBehaviour<LocalCache>.Instance.Get("isContinueInterruption");
        if (value != null)
        {
            continueInterruption = (bool)value;
        }
       

        // The manager goes into a static field, so it stays reachable while the request is
        // pending.
        if (continueInterruption)
        {

            CommonAlert.Show(LocalizedString.Get("umehoshiContinueRetryText"), CommonAlert.CA_YES
                    , delegate
                    {
                        mContinueRequestManager = new ContinueRequestManager(work, continueCnt , continueSuccessCall, yesCall);
                        mContinueRequestManager.DoRequest();

                    }
                    , null , null, "リトライ"
                );
        }
        else
        {
            // Note that Show receives noCall as its Yes action. Confirming in this popup therefore
            // runs the outer noCall. Its No action closes the popup and reopens the whole continue
            // offer with the same arguments.
            UmehoshiPopup.ShowContinue(
                yesCall,
                delegate
                {
                    Show(work, noCall, delegate {
                        OnClose();
                        ShowContinue(work, yesCall, noCall ,continueSuccessCall);
                    });
                },
                work.GetQuestNo(),
                work.GetBattleNo(),  continueCnt , continueSuccessCall);

        }
    }

    private static ContinueRequestManager mContinueRequestManager;

    /// <summary>
    /// The callbacks are stored before the scene loads. Touch stays blocked until OnClose releases
    /// it.
    /// </summary>
    public static void Show(BattleWork work = null, UnityAction yesCall = null, UnityAction noCall = null)
	{
		mYesCall = yesCall;
		mNoCall = noCall;

		Menu.SetInvalidTouch(true);

		// The reward summary is filled only when a battle is given.
		GameObject storyObj = PFSceneManager.Instance.LoadSceneAdditive("ContinueReconfirmationPopup");

		if (work != null)
		{
			storyObj.GetComponent<ContinueReconfirmationPopup>().SetWork(work);
		}
	}

	void Awake()
	{
		closeCallback = null;

        // タイトル
        transform.FindChild("ImageBg/ContinueTitle/Text").GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get(popupTitleStr);
        // 本文
        transform.FindChild("ImageBg/ContinueText/Text").GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get(continueStr);
    }

	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout under the alert canvas.
	/// </summary>
	void Start()
	{
		// 親
		transform.SetParent(GameObject.Find("AlertCanvas").transform, false);

		// ボタン設定
        transform.FindChild("ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<Button>().onClick.AddListener(() => {
            if (!this.mIsButtonActive) return;
            this.playSe();
            // ポップアップを閉じるよ～
            OnClose();
            // コールバックは呼び出すよ～
            if (mNoCall != null)
            {
                mNoCall();
            }
        });
        transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.AddListener(() => {
            if (!this.mIsButtonActive) return;
            this.playSe();
            // ポップアップを消さないよ～
            this.OnYesButton();
        });

		transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation();
	}

	void OnYesButton()
	{
		// Disabling the buttons here keeps a double tap from running the Yes callback twice.
		mIsButtonActive = false;

		if (mYesCall != null)
		{
			mYesCall();
		}
	}

	void OnNoButton()
	{
		mIsButtonActive = false;
	}

    void playSe()
    {
        SoundManager.Play(275, -1, 100, false, false);
    }

    /// <summary>
    /// リザルトどうするか.
    /// </summary>
    /// <param name="work">ポケットワーク.</param>
    public void SetWork(BattleWork work)
	{
		// Rebuilds the reward panel from the battle state. It shows distinct item numbers with
		// their totals, plus three counters for card drops grouped by RareNo.
		Master master = SingletonBehaviour<Master>.Instance;

		GameObject itemInMenu = ResourceManager.Instance.Load("ItemInMenu", typeof(GameObject), "ContinueReconfirmationPopup") as GameObject;

		Transform rewardZeniObj = transform.FindChild("ImageBg/RewardBack/ZeniCntText");

		string strZeni = string.Empty;

		Dictionary<int, int> itemDic = new Dictionary<int, int>();

		int sneakerCnt = 0;
		int eyeCnt = 0;
		int lifeCnt = 0;

		Transform itemListObj = transform.FindChild("ImageBg/RewardBack/ItemList");
		int childCnt = itemListObj.childCount;

		// アイテムオブジェクトの削除
		for (int cnt = 0; cnt < childCnt; cnt++)
		{
			Destroy(itemListObj.GetChild(cnt).gameObject);
		}

		// ゼニー
		rewardZeniObj.GetComponent<Text>().text = work.Zeni + strZeni;

		// ドロップ
		if (work.eParam != null)
		{
			for (int round = 0; round < work.eParam.Rounds.Length; round++)
			{
				for (int cnt = 0; cnt < work.eParam.Rounds[round].Enemies.Length; cnt++)
				{
					// Enemy slots with number 0 and enemies without a drop list are skipped.
					if (work.eParam.Rounds[round].Enemies[cnt].EnemyNo != 0 &&
						work.eParam.Rounds[round].Enemies[cnt].DropList != null)
					{
						// ドロップ済み
						// グリッドN本目が開いている
						// N本目が開いてて敵が倒されている
						if (work.RoundNo > round || (work.RoundNo == round && work.eWork[cnt].Hp == 0))
						{
							// Drops are counted for every round before RoundNo, and for defeated
							// enemies in the current round. For example, with RoundNo 1, all of
							// round 0 counts, only enemies with Hp 0 count in round 1, and round 2
							// adds nothing.
							for (int i = 0; i < work.eParam.Rounds[round].Enemies[cnt].DropList.Length; i++)
							{
								int itemNo = work.eParam.Rounds[round].Enemies[cnt].DropList[i].itemNo;

								// A drop entry with item number 0 is empty and adds nothing.
								if (itemNo == 0)
								{
									continue;
								}

								int itemCnt = work.eParam.Rounds[round].Enemies[cnt].DropList[i].itemCnt;

								Debug.Log("Round: " + (round + 1) + ", itemNo: " + itemNo + ", itemCnt: " + itemCnt);

								// Number 2000001 is left out of the list. Other numbers from
								// 2000000 up are summed per number. For example, drops of 2000005
								// with counts 3 and 2 give one entry showing ×5.
								if (itemNo == 2000001)
								{
									continue;
								}
								else if (itemNo >= 2000000)
								{
									if (itemDic.ContainsKey(itemNo))
									{
										itemDic[itemNo] += itemCnt;
									}
									else
									{
										itemDic.Add(itemNo, itemCnt);
									}
								}
								else
								{
									// Numbers below 2000000 are looked up as cards. Each drop adds
									// one to a counter, whatever its itemCnt. RareNo 1, 2 and any
									// unlisted value go to sneakerCnt, 3 and 4 to eyeCnt, and 5 to
									// lifeCnt.
									CardDetail cardParam = master.FindEntity<CardEntity>().Find(itemNo);

									switch (cardParam.RareNo)
									{
										case 1:
										case 2:
                                        default:
											sneakerCnt++;
											break;
										case 3:
										case 4:
											eyeCnt++;
											break;
										case 5:
											lifeCnt++;
											break;
									}
								}
							}
						}
					}
				}
			}
		}

		// アイテムリストの作成
		foreach (KeyValuePair<int, int> pair in itemDic)
		{
			// One ItemInMenu is created per distinct item number. Its frame and images are sized
			// to 40 by 40.
			GameObject itemObj = Instantiate(itemInMenu) as GameObject;
			itemObj.transform.SetParent(transform.FindChild("ImageBg/RewardBack/ItemList"), false);

			Text countText = itemObj.transform.FindChild("ItemImage/ItemCntText").GetComponent<Text>();

			GameObject itemFrameObj = Instantiate(ResourceManager.Instance.Load("ItemFrame", typeof(GameObject), "ContinueReconfirmationPopup")) as GameObject;
			itemFrameObj.transform.SetParent(itemObj.transform.FindChild("ItemImage"), false);
			itemFrameObj.GetComponent<ItemFrame>().SetItemFrame(pair.Key, "ContinueReconfirmationPopup", null);
			itemFrameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
			itemFrameObj.transform.FindChild("ItemImg").GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
			itemFrameObj.transform.FindChild("FrameImg").GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);

            // 数の表示
            countText.text = "×" + pair.Value;
        }

		// キャラは白還金虹の種類ごとに還元される数を表示
        string formatStr = "×" ;
		// Each counter shows its character slot only when it is above zero. A slot with a zero
		// count is hidden, so counts from earlier calls do not linger.
		if (sneakerCnt > 0)
		{            
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu1").gameObject.SetActive(true);
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu1/CntText").GetComponent<Text>().text = formatStr + sneakerCnt;
        }
		else
		{
			transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu1").gameObject.SetActive(false);
		}
		if (eyeCnt > 0)
		{
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu2").gameObject.SetActive(true);
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu2/CntText").GetComponent<Text>().text = formatStr + eyeCnt;
        }
		else
		{
			transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu2").gameObject.SetActive(false);
		}
		if (lifeCnt > 0)
		{
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu3").gameObject.SetActive(true);
            transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu3/CntText").GetComponent<Text>().text = formatStr + lifeCnt;
        }
		else
		{
			transform.FindChild("ImageBg/RewardBack/CharaList/CharaInMenu3").gameObject.SetActive(false);
		}
    }
}
