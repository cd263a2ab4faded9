/*
 * Runs the mission screen: it fetches the mission list, shows cached missions under one of three
 * tabs filtered by state (in progress, completed and claimable, received), and sends reward claims
 * for one mission or in bulk. Start wires the buttons and sends the list request;
 * missionOpenDelegate then plays the window animations, picks the opening tab and may start the
 * tutorial, whose steps Update advances by polling. isButtonActive is the shared gate that blocks
 * taps while a request is in flight, and the three result lists hold the last claim so a retry can
 * resend it. OnClose restores map touch and unloads this screen's resources and scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ミッション画面のシーン.
/// </summary>
public class Mission : PFScene
{
	/// <summary>
	/// Shared key: it tags the back button load and the tutorial finger animations, disables and
	/// re-enables map touch, and names both the resources and the scene that OnClose unloads.
	/// </summary>
	private const string resourceTag = "Mission";	//ロードのタグ.

	/// <summary>
	/// Tap gate: cleared while the list is loading or a claim is in flight and set again when the
	/// response arrives; the bulk claim buttons, single-item claims and the back key all return
	/// early while it is false.
	/// </summary>
	private bool isButtonActive = true;	//ボタン有効フラグ.
	/// <summary>
	/// Tab last built by InitializeView; controllScroll reads it to shorten the visible area on the
	/// Achievement tab.
	/// </summary>
	private MissionViewType mMissionViewType = MissionViewType.MissionList;	//一覧タイプ.
	/// <summary>
	/// Tutorial progress; while it is anything but Non the footer tab buttons do nothing, and the
	/// back key works only in ToBackKeyButtonWait.
	/// </summary>
	private TutorialState mTutorialState = TutorialState.Non;

	//オブジェクトプール.
	private List<GameObject> mObjPool = new List<GameObject>();

	//「戻る」ボタン.
	private static GameObject mBackButton = null;

	/// <summary>
	/// Cached once in Start from fixed child paths; later lookups for the footers, the list and the
	/// item panel start from these three objects.
	/// </summary>
	private GameObject m_bgBase1 = null;
	private GameObject m_ListBase = null;
	private GameObject m_panelBase = null;

	/// <summary>
	/// Mission numbers (normal, event) or request tables (daily) of the last claim; ReceiveItem and
	/// the bulk buttons overwrite them, and the retry in missionDelegate resends them unchanged.
	/// </summary>
	List<int> resultListNormal = new List<int>();
	List<Hashtable> resultListDaily = new List<Hashtable>();
	List<int> resultListEvent = new List<int>();

	/// <summary>
	/// How many characters the last claim should grant; missionDelegate compares it with the card
	/// count in the response and shows the character limit popup when fewer came back.
	/// </summary>
	private int mExpectReceiveChara = 0;

    /// <summary>
    /// Each tab lists missions in one state: MissionList shows InProgress, Achievement shows
    /// Completed, History shows Received.
    /// </summary>
    private enum MissionViewType
    {
        MissionList,
        Achievement,
        History,
    }

    /// <summary>
    /// ミッションのタイトルをヘッダに表示する
    /// </summary>
    /// <param name="txt">ラベルに設定するタイトル.</param>
    private void SetTitleText(string txt)
    {
        transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>().text = txt;
    }

	/// <summary>
	/// マーキーの表示切替.
	/// </summary>
	private void ShowMarquee(bool isShow)
	{
		// The two headers are toggled opposite each other, so exactly one of MarqueeBase and
		// MarqueeSub is active.
		transform.FindChild("HeaderBase/MarqueeBase").gameObject.SetActive(isShow);
		transform.FindChild("HeaderBase/MarqueeSub").gameObject.SetActive(!isShow);
	}

	/// <summary>
	/// マーキーに表示するテキストを設定する.
	/// </summary>
	private void SetMarqueeText()
	{
		transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Mission_MissionList));
	}

	/// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
		// Map touches are disabled under this screen's tag and re-enabled by OnClose with the same
		// tag; a missing agent is skipped.
		MapTouchAgent agent = PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance;
		if (agent)
		{
			agent.Invalid(resourceTag);
		}
		
		// These lookups must run before the listeners below, since the lambdas and InitializeView
		// use the cached objects.
		m_bgBase1 = transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
		m_ListBase = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ShopView/ListBase/ImageScrollView").gameObject;
		m_panelBase = m_ListBase.transform.FindChild("ScrollRect/PanelBase").gameObject;

		//戻るボタンの生成.
		LoadButtonEndDelegate(ResourceManager.Instance.Load("ButtonBack", typeof(GameObject), resourceTag) as GameObject);

		//スクロールイベント.
		m_ListBase.transform.Find("ScrollRect").GetComponent<ScrollRect>().onValueChanged.AddListener(vector2 =>
		{
			// Every scroll movement re-clamps the panel position; see controllScroll.
			controllScroll(vector2);
		});

		//ミッション一覧表示ボタン.
		m_bgBase1.transform.FindChild("Footer/Mission/Button").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Tab switches are ignored while any tutorial step is active.
			if (mTutorialState != TutorialState.Non) { return; }
			playSeTouchC();
			InitializeView(MissionViewType.MissionList);
		});

		//実績一覧表示ボタン.
		m_bgBase1.transform.FindChild("Footer/Achievement/Button").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (mTutorialState != TutorialState.Non) { return; }
			playSeTouchC();
			InitializeView(MissionViewType.Achievement);
		});

		//履歴一覧表示ボタン.
		m_bgBase1.transform.FindChild("Footer/History/Button").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (mTutorialState != TutorialState.Non) { return; }
			playSeTouchC();
			InitializeView(MissionViewType.History);
		});

		//全て受け取るボタン.
		m_bgBase1.transform.FindChild("FooterReceiver/ReceiveAll/Button").GetComponent<Button>().onClick.AddListener(() =>
		{
			if(!isButtonActive)	//連打防止用.
			{
				return;
			}
			// Cleared before the request so a second tap cannot send a duplicate claim;
			// missionDelegate sets it back when the response arrives.
			isButtonActive = false;

			playSe();
			// Fills the three result fields with every claimable mission and passes
			// mExpectReceiveChara by ref so the expected character count can be updated for the
			// popup check.
			MissionCache.getAllMisisonNoList(out resultListNormal, out resultListDaily, out resultListEvent, ref mExpectReceiveChara);
			//ミッション報酬を受け取る.
			GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
		});

		//キャラ以外受け取るボタン.
		m_bgBase1.transform.FindChild("FooterReceiver/ReceiveNonChara/Button").GetComponent<Button>().onClick.AddListener(() =>
		{
			if(!isButtonActive)	//連打防止用.
			{
				return;
			}
			isButtonActive = false;

			playSe();
			// Same flow as the claim-all button, but the lists come from the except-character
			// query and no expected count is passed in.
			MissionCache.getAllMisisonNoListExceptChara(out resultListNormal, out resultListDaily, out resultListEvent);
			//ミッション報酬を受け取る.
			GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
			mExpectReceiveChara = 0;	//この場合はリザルトでキャラが入らないので.
		});
		
		//タイトルテキストにヘッダを設定する（チュートリアルを途中でから始めた場合、more.csで同処理が行われるが、それが来ないので）
		SetTitleText(LocalizedString.Get("tiitleMission"));

		//マーキー設定.
		ShowMarquee(true);
		SetMarqueeText();

		//ミッション一覧取得.
		GameRequest.Mission.GetMissionList(missionOpenDelegate, false);
		
        //メニューのHOMEボタン表示切替.
        Menu.SetBackVisilbe(true);

		// Input stays blocked until missionOpenDelegate succeeds; a failed fetch leaves it false
		// until a retry succeeds; declining the retry, or a failure that cannot be retried, closes
		// the screen through its alert.
		isButtonActive = false;	//ミッション一覧取得完了まではタップしないようにする.
	}

	/// <summary>
	/// ミッション一覧の取得結果.
	/// 一覧更新後、履歴の初期化も走らせたいのでデリゲートを分けている.
	/// </summary>
	private void missionOpenDelegate(RequestParameter _parameter)
	{
		// 強制終了処理でリターンしたら 正常な値が返ってこないので早期リターン.
		if(GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome)){ return; }

		//失敗していたらエラー表示して終了.
		if(_parameter.IsFailed)
		{
			// リトライ判定.
			if (_parameter.EnableRetry)
			{
				// Yes resends the list request with its retry flag set true and keeps taps blocked
				// until it succeeds; No closes the screen.
				CommonAlert.Show( string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError),
						 			CommonAlert.CA_YESNO, () =>
								{
									isButtonActive = false;
									GameRequest.Mission.GetMissionList(missionOpenDelegate, true);
								}, ()=>
								{
									OnClose();
								});
			}
			//通常エラー時.
			else
			{
				// A failure that cannot be retried closes the screen once the alert is
				// acknowledged.
				CommonAlert.Show( _parameter.UserError, 
								  CommonAlert.CA_YES, () =>
								{
									OnClose();
								});
			}
			return;
		}

		//ウィンドウアニメーション開始.
		GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
		//ウィンドウアニメーション開始.
		m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(onWindowAnimationStop, 0);

		// Opens on the Achievement tab when any mission is claimable, otherwise on the in-progress
		// list.
		if (MissionCache.HasAchieve())
		{
			InitializeView(MissionViewType.Achievement);
		}
		else
		{
			InitializeView(MissionViewType.MissionList);
		}

		// Stays Non unless the mission tutorial step is active, which leaves the tabs and back key
		// working normally.
		mTutorialState = TutorialState.Non;
		if (Tutorial.Instance.IsTutorialStep(TutorialStep.MISSION))
		{
			Tutorial.Instance.OnCloseDemo();
			Tutorial.Instance.DeleteFingerAnime();
			Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.MISSION, Tutorial.DEMO_NAVI_NAME_NO.MISSION_01);

			// Update polls this state and, once the demo text ends, points the finger at the first
			// list item's receive button.
			mTutorialState = TutorialState.ReceiveRewardMessageShowing;

			// Both bulk claim buttons are disabled during the tutorial, leaving only the
			// single-item receive button.
			m_bgBase1.transform.FindChild("FooterReceiver/ReceiveAll/Button").GetComponent<Button>().interactable = false;
			m_bgBase1.transform.FindChild("FooterReceiver/ReceiveNonChara/Button").GetComponent<Button>().interactable = false;

			// Flags only the rows active on the current tab; Update later clears the flag on pool
			// item 0 when it is time to tap it.
			foreach (Transform child in m_panelBase.transform)
			{
				if (child.gameObject.activeInHierarchy)
				{
					child.GetComponent<MissionItem>().mInTutorialOperation = true;
				}
			}
		}
		isButtonActive = true;	//ミッション一覧取得完了でタップできるように.
	}

	/// <summary>
	/// スクロールのコルーチン処理.
	/// </summary>
	private IEnumerator scrollCoroutine()
	{
		// UGUI側のBug(?)対応で、一呼吸おく必要がある.
		yield return null;
		// スクロール処理発火.
		m_ListBase.transform.Find("ScrollRect").GetComponent<ScrollRect>().onValueChanged.Invoke(Vector2.zero);
	}

	/// <summary>
	/// ウィンドウアニメーションストップ後のアクション.
	/// </summary>
	private void onWindowAnimationStop()
	{
		// Chains a third window animation after the two started in missionOpenDelegate; when it
		// ends, startCallBack tells the menu that loading is finished.
		transform.FindChild("ImageBgMask/BgBase2").GetComponent<WindowAnimation>().PosStartAnimation(startCallBack, 0);
	} 
	
	/// <summary>
	/// アニメーション開始時コールバック.
	/// </summary>
	private void startCallBack()
	{
		//スタート時デリゲート呼び出し.
		Menu.LoadEndCallback();
	}

	/// <summary>
	/// 「戻る」ボタン押下時.
	/// </summary>
	private void onBackKey()
	{
		// During the tutorial the back action works only in its final step, ToBackKeyButtonWait.
		if (mTutorialState != TutorialState.Non && mTutorialState != TutorialState.ToBackKeyButtonWait)
		{
			return;
		}
		// Also blocked while a request is pending, so the screen cannot close before a claim or
		// list response is handled.
		if(!isButtonActive)
		{
			return;
		}
		playSeBack();
		OnClose();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
		// Polling state machine: each case waits until the demo text ends, then moves the tap
		// finger and advances to the next waiting state.
		switch (mTutorialState)
		{
			case TutorialState.ReceiveRewardMessageShowing:
				if (Tutorial.Instance.IsEndDemo())
				{
					Tutorial.Instance.DeleteFingerAnime();
					// Pool item 0 is the first row built by InitializeView, so the finger lands on
					// the top mission's receive button, offset 50 units to the right.
					Tutorial.Instance.SetTapFingerAnime(GetListItemFromPool(0).transform.FindChild("Body/Panel/Receiver/Button").gameObject, new Vector3(50f, 0f, -1f), resourceTag);
					mTutorialState = TutorialState.ReceiveRewardButtonWait;

					GetListItemFromPool(0).transform.GetComponent<MissionItem>().mInTutorialOperation = false;
				}
				break;
			case TutorialState.ToBackKeyMessageShowing:
				if (Tutorial.Instance.IsEndDemo())
				{
					Tutorial.Instance.SetTapFingerAnime(mBackButton, new Vector3(50f, 0f, -1f), resourceTag, 60f);
					mTutorialState = TutorialState.ToBackKeyButtonWait;
					// The back button was made non-interactable in LoadButtonEndDelegate for the
					// tutorial and is enabled only at this step.
					mBackButton.GetComponent<Button>().interactable = true;
				}
				break;
		}
		//「戻る」キー押下時.
		if (PFSceneManager.Instance.IsBackPressed(gameObject))
		{
			//「戻る」ボタンを押したのと同じ処理を行う.
			mBackButton.GetComponent<Button>().onClick.Invoke();
		}
	}

	/// <summary>
	/// SE再生.
	/// </summary>
	private static void playSe()
	{
		SoundManager.Play(275,-1, 100, false, false);
	}

	/// <summary>
	/// Seの再生（戻る）.
	/// </summary>
	private static void playSeBack()
	{
		SoundManager.Play(278,-1, 100, false, false);
	}

	/// <summary>
	/// Se再生（決定タップ2）.
	/// </summary>
	private static void playSeTouchC()
	{
		SoundManager.Play(277,-1, 100, false, false);
	}

	/// <summary>
	/// Seの再生（ミッション受け取りをタップ時）.
	/// </summary>
	private static void playSeGets()
	{
		SoundManager.Play(286,-1, 100, false, false);
	}

	/// <summary>
	/// 破棄時の処理.
	/// </summary>
	public virtual void OnDestroy()
	{
		//戻るボタン削除.
		if(mBackButton != null)
		{
			// The back button is parented to the object found as Canvas rather than under this
			// component, so it is destroyed explicitly and the static reference cleared.
			Destroy(mBackButton);
			mBackButton = null;
		}
	}

	/// <summary>
	/// シーンを閉じる.
	/// </summary>
	public static void OnClose()
	{
		MapTouchAgent agent = PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance;
		if (agent)
		{
			// Undoes the Invalid call made in Start with the same tag.
			agent.Valid(resourceTag);
		}
		Tutorial.Instance.OnEnd();	//ここで呼ばないといけない.
		// Resources loaded under the tag are released before the scene itself is unloaded.
		ResourceManager.Instance.Unload(resourceTag);
		PFSceneManager.Instance.UnloadScene(resourceTag);

		//メニューのHOMEボタン削除.
        Menu.SetBackVisilbe(false);
	}

	/// <summary>
	/// ロードが終了した時の「戻る」ボタン生成.
	/// </summary>
	private void LoadButtonEndDelegate(GameObject buttonObj)
	{
		//読み込めなかった場合はreturn.
		if(buttonObj == null)
		{
			return;
		}

		//生成 親をセット.
		mBackButton = Instantiate(buttonObj) as GameObject;
		mBackButton.transform.SetParent(GameObject.Find("Canvas").transform);
		
		//位置をセットしなおす.
		Vector3 pos = (Vector3)mBackButton.GetComponent<RectTransform>().anchoredPosition;
		// Shifts the button so its anchored position becomes (40, 40). Example: localPosition
		// (300, 200) with anchoredPosition (100, -20) becomes (200, 220), then (240, 260).
		mBackButton.transform.localPosition -= pos;
		mBackButton.transform.localPosition += new Vector3(40f, 40f, 0f);
		mBackButton.name = "ButtonBackUmehoshi"; //消える時に必要.

		//戻るボタン押下時のアクションに戻る処理を入れる.
		mBackButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			onBackKey();
		});

		//チュートリアル中は戻るボタンをタップさせない.
		if (Tutorial.Instance.IsTutorialStep(TutorialStep.MISSION))
		{
			// Re-enabled by Update once the tutorial reaches ToBackKeyMessageShowing and its demo
			// text ends.
			mBackButton.GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// スクロールに対する処理.
	/// </summary>
	/// <param name="vector2">Vector2位置.</param>
	private void controllScroll(Vector2 vector2)
	{
		//panelを取る（parent取得）
		GameObject panelBase = m_ListBase.transform.FindChild("ScrollRect/PanelBase").gameObject;

		//表示中のアイテム一覧を取る.
		List<GameObject> itemList = new List<GameObject>();
		// Only active children count, because InitializeView hides pooled rows left over from an
		// earlier tab instead of removing them.
		foreach (Transform child in m_panelBase.transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				itemList.Add(child.gameObject);
			}
		}

		//１つもリストが無い場合は処理しない.
		if(itemList.Count == 0)
		{
			// With no visible rows the panel is snapped back to the top.
			panelBase.transform.localPosition = Vector3.zero;
			return;
		}
		GameObject itemFirst = itemList[0];

		//1つのItemのY座標のサイズ取得.
		float oneItemSize = itemFirst.GetComponent<RectTransform>().sizeDelta.y;

		//Scrollのサイズを取得.
		float sizeScrall = m_ListBase.transform.FindChild("ScrollRect").GetComponent<RectTransform>().sizeDelta.y;

		//実績ページだったら引いて上げないと、ボトム位置がおかしくなる.
		if (mMissionViewType == MissionViewType.Achievement)
		{
			// On the Achievement tab the claim footer covers the bottom of the scroll area, so its
			// height is taken off the visible height.
			sizeScrall -= m_ListBase.transform.FindChild("rectForFooter").GetComponent<RectTransform>().sizeDelta.y;
		}

		// Lowest allowed panel y keeps one item in view. Example: visible height 600 and item
		// height 150 give -450.
		float limitDown = -sizeScrall + oneItemSize;

		//panelのサイズを取得.
		float panelBaseSize = panelBase.GetComponent<RectTransform>().sizeDelta.y;

		//現在の位置を取得.
		Vector3 currentPos = panelBase.transform.localPosition;
		
		//1つのItemのY座標のサイズの方がScroll領域のサイズよりも大きい時.
		if (oneItemSize > sizeScrall)
		{
			//上.
			if (currentPos.y > panelBaseSize - sizeScrall)
			{
				// Upper clamp: the panel cannot scroll past its full height minus the visible
				// height. Example: panel 1000 and visible 600 cap y at 400.
				panelBase.transform.localPosition = new Vector3(currentPos.x, panelBaseSize - sizeScrall, 0.0f);
			}
			//下.
			else if (currentPos.y < 0)
			{
				// When a single item is taller than the view, the lower bound is 0 instead of
				// limitDown.
				panelBase.transform.localPosition = new Vector3(currentPos.x, 0.0f, 0.0f);
			}
		}
		else
		{
			//上.
			if (currentPos.y > panelBaseSize - sizeScrall)
			{
				panelBase.transform.localPosition = new Vector3(currentPos.x, panelBaseSize - sizeScrall, 0.0f);
			}
			//下.
			else if(currentPos.y < limitDown)
			{
				panelBase.transform.localPosition = new Vector3(currentPos.x, limitDown, 0.0f);
			}
		}
	}

	/// <summary>
	/// タブの表示を入れ替える.
	/// </summary>
	/// <param name="missionViewType">表示する一覧タイプ.</param>
	private void SwitchButton(MissionViewType missionViewType)
	{
		//タブ切り替え処理.
		m_bgBase1.transform.FindChild("Footer/Mission/Button").GetComponent<Button>().interactable = (MissionViewType.MissionList != missionViewType);
		// The button of the tab being shown is made non-interactable; the other two stay tappable.
		m_bgBase1.transform.FindChild("Footer/Achievement/Button").GetComponent<Button>().interactable = (MissionViewType.Achievement != missionViewType);
		m_bgBase1.transform.FindChild("Footer/History/Button").GetComponent<Button>().interactable = (MissionViewType.History != missionViewType);

		if (missionViewType == MissionViewType.Achievement)
		{
			// The claim footer appears only on the Achievement tab; claim-all follows
			// MissionCache.HasAchieve and the except-character button follows
			// MissionCache.HasNoCharaAchieve.
			m_bgBase1.transform.FindChild("FooterReceiver").gameObject.SetActive(true);
			m_bgBase1.transform.FindChild("FooterReceiver/ReceiveAll/Button").GetComponent<Button>().interactable = MissionCache.HasAchieve();
			m_bgBase1.transform.FindChild("FooterReceiver/ReceiveNonChara/Button").GetComponent<Button>().interactable = MissionCache.HasNoCharaAchieve();
		}
		else
		{
			m_bgBase1.transform.FindChild("FooterReceiver").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 一覧の初期化.
	/// </summary>
	private void InitializeView(MissionViewType missionViewType)
	{
		// Stored first so controllScroll, fired by the coroutine at the end, sees the new tab.
		mMissionViewType = missionViewType;
		//前に設定していたアイテムを全て非表示にしておく.
		foreach (Transform child in m_panelBase.transform)
		{
			// Rows are pooled, not destroyed; hiding every one first leaves only the rows
			// re-enabled below visible.
			child.gameObject.SetActive(false);
		}

		List<MissionClassBase> targetMissionList = new List<MissionClassBase>();
		int count = 0;
		// Each mission lands in at most one tab by its state; a state matching none of the three
		// is shown nowhere.
		foreach(MissionClassBase mission in MissionCache.mMissionList)
		{
			bool isTargetMission = false;
			//履歴ページ.受け取り済みかつ有効期限内.
			if (mission.CurrentMissionState == MissionClassBase.MissionState.Received && missionViewType == MissionViewType.History)
			{
				isTargetMission = true;
			}
			//実績ページ.
			else if (mission.CurrentMissionState == MissionClassBase.MissionState.Completed && missionViewType == MissionViewType.Achievement)
			{
				isTargetMission = true;
			}
			//ミッションページ.
			else if (mission.CurrentMissionState == MissionClassBase.MissionState.InProgress && missionViewType == MissionViewType.MissionList)
			{
				isTargetMission = true;
			}

			if (isTargetMission)
			{
				targetMissionList.Add(mission);
				count++;
			}
		}

		//ミッションページの場合は上記段階で選択されているので、ここでは実績・履歴の選択を行う.
		if (missionViewType == MissionViewType.MissionList)
		{

		}
		else if (missionViewType == MissionViewType.Achievement)
		{
			//ステータスの判定.
			targetMissionList.Sort((MissionClassBase x, MissionClassBase y) =>
			{
				// Newest completion first: a larger Ticks value sorts earlier and equal dates
				// compare as 0.
				if (x.CompleteDate.Ticks == y.CompleteDate.Ticks)
				{
					return 0;
				}

				if (x.CompleteDate.Ticks > y.CompleteDate.Ticks)
				{
					return -1;
				}

				return 1;
			});
		}
		else
		{
			//ミッションの受け取り日時順に並び変え.
			targetMissionList.Sort((MissionClassBase x, MissionClassBase y) =>
			{
				// Newest receipt first, by the same Ticks comparison as the Achievement tab.
				if (x.ReceivedDate.Ticks == y.ReceivedDate.Ticks)
				{
					return 0;
				}
					
				if (x.ReceivedDate.Ticks > y.ReceivedDate.Ticks)
				{
					return -1;
				}
					
				return 1;
			});
		}

		//Itemに値をセット.
		for (int index = 0; index < targetMissionList.Count; index++)
		{
			// Pool index equals list index, so row 0 is always pool item 0, which the tutorial
			// finger in Update relies on.
			GameObject copyItemObj = GetListItemFromPool(index);
			// Passing false keeps the item's local layout values instead of preserving its world
			// position under the new parent.
			copyItemObj.transform.SetParent(m_panelBase.transform, false);
			copyItemObj.SetActive(true);
			copyItemObj.GetComponent<MissionItem>().SetMission(targetMissionList[index]);
			// Link taps go to OpenDestView and receive taps to ReceiveItem, each with the row's
			// mission.
			copyItemObj.GetComponent<MissionItem>().mOnLinkButtonTap = OpenDestView;
			copyItemObj.GetComponent<MissionItem>().mOnReceiveButtonTap = ReceiveItem;
		}
		// The panel returns to the top after each rebuild.
		m_panelBase.transform.localPosition = Vector3.zero;

		SwitchButton(missionViewType);
		if (missionViewType == MissionViewType.MissionList)
		{
			MissionCache.MarkCurrentMissionAsOld();
		}

		//ScrollBarのサイズを設定.
		Vector2 scrollRectSize = m_ListBase.transform.Find("Scrollbar").GetComponent<RectTransform>().sizeDelta;
		float newHeight = 0.0f;
		// Scrollbar height matches the list height, minus the footer on the Achievement tab,
		// mirroring the visible area used in controllScroll.
		if (missionViewType == MissionViewType.Achievement)
		{
			//実績ページだったら引いて上げないと、ボトム位置がおかしくなる.
			newHeight = m_ListBase.GetComponent<RectTransform>().sizeDelta.y - m_ListBase.transform.FindChild("rectForFooter").GetComponent<RectTransform>().sizeDelta.y;
		}
		else
		{
			newHeight = m_ListBase.GetComponent<RectTransform>().sizeDelta.y;
		}
		m_ListBase.transform.Find("Scrollbar").GetComponent<RectTransform>().sizeDelta = new Vector2(scrollRectSize.x, newHeight);

		//スクロールの初期化を呼び出す.
		StartCoroutine(scrollCoroutine());
	}

	/// <summary>
	/// ミッションの更新結果.
	/// </summary>
	private void missionDelegate(RequestParameter _parameter)
	{
		//処理が終わったのでタップを有効にする.
		isButtonActive = true;

		// 強制終了処理.
		if(GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome)){ return; }

		//失敗していたらエラー表示して終了.
		if(_parameter.IsFailed)
		{
			// リトライ判定.
			if (_parameter.EnableRetry)
			{
				// Yes resends the claim from the stored result lists with the same callback.
				CommonAlert.Show( string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError),
									CommonAlert.CA_YESNO,
									// Yesボタンを押したら報酬受け取りを再度リクエストする
									()=>{
										GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
									});
			}
			//通常エラー時.
			else
			{
				CommonAlert.Show( _parameter.UserError, 
								  CommonAlert.CA_YES);
			}
			return;
		}
		
		//結果を反映する.
		Hashtable result = _parameter.Response;
		// Only a response whose result entry is a dictionary is applied; anything else leaves the
		// view as it was.
		if ((result != null) && (result.ContainsKey("result")))
		{
			if (result["result"] is IDictionary)
			{
				// 結果を取得.
				Hashtable resultArray = new Hashtable((IDictionary)result["result"]);

				// SE再生
				playSeGets();

				// 受け取ったキャラの数を取得.
				int numReceiveChara = 0;
				// The length of the card entry counts the characters actually granted; a missing
				// entry counts as zero.
				if( resultArray.Contains("card") )
				{
					IList card	= resultArray["card"] as IList;
					numReceiveChara = card.Count;
				}

				// 受け取りたかったキャラの数と一致していなかったら.
				if (mExpectReceiveChara > numReceiveChara)
				{
					// キャラ所持数超過ポップアップを出す.
					//全てのアラートを出したら、ミッションを閉じる.
					CharaMaxPopup.ShowMissionPage((string buttonName) =>
						{
							// Fewer cards than expected triggers the popup. Example: two expected
							// and one returned; closing the popup then closes the whole screen.
							OnClose();
						});
				}
				//ミッション受け取り時、完了アラートを出す.
				else if (mTutorialState == TutorialState.ReceiveRewardButtonWait)
				{
					// In the tutorial, confirming this alert starts the next demo text and moves
					// to ToBackKeyMessageShowing, which Update then watches.
					CommonAlert.Show(LocalizedString.Get("textMissionReceived"), CommonAlert.CA_YES, () =>
					{
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.MISSION, Tutorial.DEMO_NAVI_NAME_NO.MISSION_02);
						mTutorialState = TutorialState.ToBackKeyMessageShowing;
					});
				}
				else
				{
					CommonAlert.Show(LocalizedString.Get("textMissionReceived"), CommonAlert.CA_YES);
				}
				
				//受け取り後は実績更新.
				InitializeView(MissionViewType.Achievement);
			}
		}
	}

	/// <summary>
	/// ホームに戻る.
	/// </summary>
	private void ToHome()
	{
		// 現画面を閉じる
		OnClose();
	}

	/// <summary>
	/// Values come from a mission detail's DestinationView; a number not listed here falls to the
	/// default case and only closes the screen.
	/// </summary>
	private enum MissionDestType
	{
		Non = 0,				//なし.
		Merge = 1,				//マージ画面.
		Evolution = 2,			//進化画面.
		Pvp = 3,				//対人戦.
		Quest = 4,				//クエストID指定.
		EpisodeLatest = 5,		//ストーリー最新話.
		Friend = 6,				//フレンド画面.
		Invite = 7,				//友達を招待.
		TakeOver = 8,			//プレイヤー連携.
		Library = 9,			//パーティー図鑑.
		
	}

	/// <summary>
	/// 移動先の画面を開く.
	/// </summary>
	/// <param name="selectedMission">Selected mission.</param>
	private void OpenDestView(MissionClassBase selectedMission)
	{
		// Stays 0 (Non) when the mission is none of the three known classes, so the switch opens
		// nothing.
		int dest = 0;
		int target = 0;
		if (selectedMission is MissionNormalClass)
		{
			MissionNormalDetail targetDetail = ((MissionNormalClass)selectedMission).Detail;
			dest = (int)targetDetail.DestinationView;
			target = targetDetail.TargetNo;
		}
		else if(selectedMission is MissionDailyClass)
		{
			MissionDailyDetail targetDetail=  ((MissionDailyClass)selectedMission).Detail;
			dest = (int)targetDetail.DestinationView;
			target = targetDetail.TargetNo;
		}
		else if (selectedMission is MissionEventClass)
		{
			MissionEventDetail targetDetail = ((MissionEventClass)selectedMission).Detail;
			dest = (int)targetDetail.DestinationView;
			target = targetDetail.TargetNo;
		}

		switch ((MissionDestType)dest)
		{
			//進化.
			case MissionDestType.Evolution:
				//進化画面.
				PFSceneManager.Instance.LoadSceneAdditive("Evolution");
				break;
			//マージ.
			case MissionDestType.Merge:
				//マージ画面.
				PFSceneManager.Instance.LoadSceneAdditive("Merge");
				break;
			//対人戦.
			case MissionDestType.Pvp:
				//対人戦フロアを開く.
				if (QuestCache.IsOpenPvPQuestNo())
				{
					// PvP opens only when QuestCache reports it open; otherwise nothing loads but
					// the screen still closes.
					PFSceneManager.Instance.LoadSceneAdditive("PvpTop");
				}
				break;
			//クエストID指定.
			case MissionDestType.Quest:
				MoveToOpenQuest(target);
				break;
			//エピソードの最新話.
			case MissionDestType.EpisodeLatest:
				// The newest quest number for target is looked up and opened the same way as a
				// quest number.
				MoveToOpenQuest(QuestCache.GetNewestQuestNo(target));
				break;
			//フレンド画面を開く.
			case MissionDestType.Friend:
				//フレンドページ.
				FindFriend.Show();
				break;
			case MissionDestType.Invite:
				//招待ページ.
				PFSceneManager.Instance.LoadSceneAdditive("InviteFriend");
				break;
			case MissionDestType.TakeOver:
				//プレイヤー連携ページ
				PlayerParameter.OnInheritance();
				PFSceneManager.Instance.LoadSceneAdditive("PlayerParameter");
				break;
			case MissionDestType.Library:
				// Library also hides the menu back button before its scene loads.
				Menu.SetBackVisilbe(false);
				PFSceneManager.Instance.LoadSceneAdditive("Library");
				break;
			default:
				break;
		}

		// Every destination, including none, ends by closing this screen after the new scene is
		// requested.
		OnClose();
	}

	/// <summary>
	///  選択したミッションの報酬を受け取る.
	/// </summary>
	/// <param name="selectedMission">Selected mission.</param>
	private void ReceiveItem(MissionClassBase selectedMission)
	{
		if (!isButtonActive)    //連打防止用.
		{
			return;
		}
		isButtonActive = false;

		// Reset first so only the selected mission's count applies to the popup check.
		mExpectReceiveChara = 0;

		if (selectedMission is MissionNormalClass)
		{
			bool isCorrectItem = false; 
			int itemNo = 0;
			// When GetItemNo reports isCorrectItem as false, the mission's EmissionItemCnt becomes
			// the expected character count.
			MissionCache.GetItemNo(selectedMission, ref isCorrectItem, ref itemNo);
			if( isCorrectItem == false )
			{
				mExpectReceiveChara = ((MissionNormalClass)selectedMission).Detail.EmissionItemCnt;
			}

			// All three lists are replaced so the request carries only this mission and a retry in
			// missionDelegate resends exactly it.
			resultListNormal = new List<int>() { selectedMission.MissionNo };
			resultListDaily = new List<Hashtable>();
			resultListEvent = new List<int>();
			GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
		}
		else if (selectedMission is MissionDailyClass)
		{
			MissionDailyClass Mission = selectedMission as MissionDailyClass;
			
			bool isCorrectItem = false; 
			int itemNo = 0;
			MissionCache.GetItemNo(selectedMission, ref isCorrectItem, ref itemNo);
			if( isCorrectItem == false )
			{
				mExpectReceiveChara = ((MissionDailyClass)selectedMission).Detail.EmissionItemCnt;
			}
			
			resultListNormal = new List<int>();
			// Daily missions are sent as a request table rather than as a mission number.
			resultListDaily = new List<Hashtable>() { Mission.GetRequestDictionary() };
			resultListEvent = new List<int>();
			GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
		}
		else if (selectedMission is MissionEventClass)
		{
			bool isCorrectItem = false; 
			int itemNo = 0;
			MissionCache.GetItemNo(selectedMission, ref isCorrectItem, ref itemNo);
			if( isCorrectItem == false )
			{
				mExpectReceiveChara = ((MissionEventClass)selectedMission).Detail.EmissionItemCnt;
			}
			
			resultListNormal = new List<int>();
			resultListDaily = new List<Hashtable>();
			resultListEvent = new List<int>() { selectedMission.MissionNo };
			GameRequest.Mission.SetMissionReward(resultListNormal, resultListDaily, resultListEvent, missionDelegate, false);
		}
	}

	/// <summary>
	/// クエストを開く.
	/// </summary>
	/// <param name="targetNo">Target no.</param>
	private void MoveToOpenQuest(int targetNo)
	{
		//クエストが開放されていなかったら戻る.
		if (!QuestCache.IsOpenQuest(targetNo))
		{
			return;
		}

		// The quest's location number comes from master data; a value of 0 or less skips the map
		// move.
		QuestLocationDetail locationData = Master.Instance.FindEntity<QuestLocationEntity>().Find(targetNo);
		int moveLocationNo = locationData.LocationNo;
		GameObject fieldMapScene = PFSceneManager.Instance.GetScene("FieldMap");
		// Without a loaded FieldMap scene no move happens, but the menu icon is still changed
		// below.
		if (fieldMapScene != null && moveLocationNo > 0)
		{
			FieldMap field = fieldMapScene.GetComponent<FieldMap>();

			LocationDetail locationDetail = Master.Instance.FindEntity<LocationEntity>().Find(moveLocationNo);
			if (locationDetail == null)
			{
				return;
			}

			int areaNo = locationDetail.AreaNo;
			// Once the map move completes, the episode list scene is loaded and opened at this
			// location and quest.
			field.MoveRequest(areaNo, moveLocationNo, targetNo, (FieldMapCharaBase charaBase, FieldMapCharaBase.Request request) =>
				{
					PFSceneManager.Instance.LoadSceneAdditive("EpisodeList");
					EpisodeList.StartQuestSelect(moveLocationNo, targetNo);
				});
		}

		// ドロップリストのアイコンを×ボタンに変える
		Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
	}

	/// <summary>
	/// リストアイテムをプールから取得する.
	/// </summary>
	private GameObject GetListItemFromPool(int index)
	{
		// Grows the pool by one when index is past its end; callers in this class ask in order
		// from 0, so one add is enough. Example: a pool of 3 asked for index 3 adds a fourth.
		if (mObjPool.Count < (index + 1))
		{
			// Copies the template at TestParent/MissionItem; copies are kept and reused across tab
			// changes, never destroyed in this class.
			mObjPool.Add(Instantiate(transform.FindChild("TestParent/MissionItem").gameObject) as GameObject);
		}

		return mObjPool[index];
	}
	
	/// <summary>
	/// Tutorial steps in order: demo text for receiving, waiting for the receive tap, demo text for
	/// going back, waiting for the back tap; Non means no tutorial.
	/// </summary>
	private enum TutorialState
	{
		Non,
		ReceiveRewardMessageShowing,
		ReceiveRewardButtonWait,
		ToBackKeyMessageShowing,
		ToBackKeyButtonWait,
	}
}
