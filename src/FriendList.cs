/*
 * Runs a popup scene that lists helpers from HelperCache under three tabs, one each for friends,
 * pending approvals and claimed requests. Start wires the tabs, the close button and a scroll
 * clamp, then loads the list-item prefab asynchronously. When the prefab arrives, the window
 * animates in and its completion callback calls UpdateView, which rebuilds the list, header texts
 * and friend count for the current tab. Item taps either open a detail view or show a yes/no alert
 * that sends a friend request; the response callback refreshes the list. mIsButtonActive blocks a
 * second item action while one is still pending, and mFriendListState tells Update when to poll
 * for the FriendParameter scene closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class FriendList : PFScene
{
	private GameObject backButton;
	private GameObject m_window;
	private GameObject m_helperListBase;
	private GameObject m_bgBase1;
	/// <summary>
	/// Content object of the scroll view; every list icon is parented here, and controllScroll
	/// moves and clamps its local position.
	/// </summary>
	private GameObject m_panelBase;

	private GameObject buttonFriends;
	private GameObject buttonApprovalPending;
	private GameObject buttonClaimed;

	/// <summary>
	/// Cleared when an item action starts. It is set again right away for actions that need no
	/// confirmation, on the alert's No button, or when the server response arrives.
	/// </summary>
	private bool mIsButtonActive = true;
	/// <summary>
	/// Set to the number of icons built by the most recent resetListView, so it always matches that
	/// call's index.
	/// </summary>
	private int friendListItemCount = 0;

	private static void playSe()
	{
		SoundManager.Play(275);
	}

	private static void playSeBack()
	{
		SoundManager.Play(278);
	}

	/// <summary>
	/// Start while the window animates in, Stay once it is shown, and ShowDetail while the
	/// FriendParameter scene opened from a list item is expected to be open.
	/// </summary>
	private enum FriendListState
	{
		Start,
		Stay,
		ShowDetail,
	}

	public enum FriendListType
	{
		FriendList,
		ApprovalPendingList,
		ClaimedList,
		Non,
	}

	/// <summary>
	/// Chooses which list UpdateView builds; each tab button sets it, and so does the prefab load
	/// callback.
	/// </summary>
	private FriendListType mCurrentFriendListType;
	private FriendListState mFriendListState;


	//リスト項目用のプレファブ参照
	private GameObject mListItem;
	void Start()
	{
		m_window = gameObject.transform.FindChild("Window").gameObject;
		m_bgBase1 = gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
		m_helperListBase = m_bgBase1.transform.FindChild("HelperListBase").gameObject;
		m_panelBase = m_helperListBase.transform.FindChild("ImageScrollView/ScrollRect/PanelBase").gameObject;

		// GameObject.Find searches the whole scene by path rather than under this object's
		// transform. Each tab handler sets the list type first, because UpdateView reads it.
		buttonFriends = GameObject.Find("PlateBase/FriendListButtonBG/Button");
		buttonFriends.GetComponent<Button>().onClick.AddListener(()=> {
			playSe();
			mCurrentFriendListType = FriendListType.FriendList;
			UpdateView();
		});
		buttonApprovalPending = GameObject.Find("PlateBase/ApprovalPendingListButtonBG/Button");
		buttonApprovalPending.GetComponent<Button>().onClick.AddListener(()=> {
			playSe();
			mCurrentFriendListType = FriendListType.ApprovalPendingList;
			UpdateView();
		});
		buttonClaimed = GameObject.Find("PlateBase/ClaimedListButtonBG/Button");
		buttonClaimed.GetComponent<Button>().onClick.AddListener(()=> {
			playSe();
			mCurrentFriendListType = FriendListType.ClaimedList;
			UpdateView();
		});

		backButton = transform.FindChild ("ButtonClose").gameObject;
		backButton.GetComponentInParent<Button>().onClick.AddListener (()=>
		{
			playSeBack();
			OnClose ();
		});

		//-----翻訳文用ラベルテキスト-----
		buttonFriends.transform.FindChild("Text").GetComponent<Text>().text = LocalizedString.Get("buttonShowFriendList");
		buttonApprovalPending.transform.FindChild("Text").GetComponent<Text>().text = LocalizedString.Get("buttonShowApprovalPendingList");
		buttonClaimed.transform.FindChild("Text").GetComponent<Text>().text = LocalizedString.Get("buttonClaimedList");

		//スクロールイベント登録
		m_helperListBase.transform.FindChild ("ImageScrollView/ScrollRect").GetComponent<ScrollRect> ().onValueChanged.AddListener (
			(Vector2 vector2) =>
			{
				controllScroll(vector2);
			});

		// The "FriendList" group name given here is the same one OnClose passes to
		// ResourceManager.Unload.
		ResourceManager.Instance.LoadAsync ("FriendListIcon", typeof(GameObject), "FriendList", LoadEndDelegateListItem);

		Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_FRIENDLIST);
		Tutorial.Instance.StartFirstExplain( Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.FRIEND, Tutorial.FIRST_EXPLAIN.FRIEND );
	}

	//リスト項目のプレファブ読込完了後、ウィンドウを表示し初期表示するリストを選択します
	private void LoadEndDelegateListItem( LoadParameter _parameter )
	{
		// On failure or a null result the window never animates in and no list is built.
		if ( _parameter.IsFailed ) {
			return;
		}
		if ( _parameter.ResultObject == null )
		{
			return;
		}
		mListItem = _parameter.ResultObject as GameObject;


		mFriendListState = FriendListState.Start;
		m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
		// Only this animation's completion moves the state to Stay and builds the first list.
		// UpdateView runs at that point, so it uses whatever mCurrentFriendListType is set to
		// below.
		m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(()=>
			{
				mFriendListState = FriendListState.Stay;
				UpdateView();
			}, 0);

		// The scan stops at the first helper with APPROVALPENDING status. If there is one, the
		// pending tab opens first; otherwise the friend tab does.
		List<HelperClass> helpers = HelperCache.GetAll();
		bool claimedListFlag = false;
		foreach(HelperClass helper in helpers)
		{
			//承認待ちリストの表示ステータスが存在したらフラグをオン
			if( helper.FriendStatus == FRIEND_STATUS.APPROVALPENDING )
			{
				claimedListFlag = true;
				break;
			}
		}
		//承認待ちがある場合は承認待ちリストを初期表示
		mCurrentFriendListType = ( claimedListFlag ? FriendListType.ApprovalPendingList : FriendListType.FriendList );
		SwitchPlateButtons( mCurrentFriendListType );
	}

	/// <summary>
	/// Runs on every ScrollRect value change. It also runs once after each rebuild through
	/// scrollCoroutine, and it keeps the content panel's y within a range worked out from the
	/// panel, viewport and row heights.
	/// </summary>
	private void controllScroll(Vector2 vector2)
	{
		List<GameObject> list = new List<GameObject>();

		// Only active children are counted. resetListView deactivates old rows before destroying
		// them, so rows whose Destroy is still pending in this frame are skipped.
		foreach(Transform child in m_panelBase.transform)
		{
			if(child.gameObject.activeInHierarchy)
			{
				list.Add(child.gameObject);
			}
		}

		if(list.Count == 0)
		{
			m_panelBase.transform.localPosition = Vector3.zero;
			return;
		}

		GameObject node0 = list [0];
		float nodeHeight = node0.GetComponent<RectTransform> ().sizeDelta.y;
		float helperListBaseHeight = m_panelBase.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
		// Lowest allowed y: the panel may move down until only one row's height stays inside the
		// viewport. For example, a viewport of 600 and a row of 150 give -450.
		float lowerCurrent = -helperListBaseHeight + nodeHeight;

		// Highest allowed y is the panel height minus the viewport height. For example, a 900
		// panel in a 600 viewport caps y at 300, so a drag to 400 snaps back to 300 and a drag to
		// -500 snaps to -450.
		float panelBaseHeight = m_panelBase.GetComponent<RectTransform> ().sizeDelta.y;
		Vector3 position = m_panelBase.transform.localPosition;

		//スクロール上限フィックス
		//上方向へのスクロール制御 
		if (position.y > panelBaseHeight - helperListBaseHeight)
		{
			m_panelBase.transform.localPosition = new Vector3(position.x, panelBaseHeight - helperListBaseHeight, 0);
		}
		//下方向へのスクロール制御
		else if(position.y < lowerCurrent)
		{
			// Both clamps keep x and set z to 0.
			m_panelBase.transform.localPosition = new Vector3(position.x, lowerCurrent, 0);
		}
	}

	private IEnumerator scrollCoroutine()
	{		
		// Waits one frame so that rows destroyed in resetListView are removed and new rows are in
		// place before the clamp runs.
		yield return null;
		m_helperListBase.transform.FindChild ("ImageScrollView/ScrollRect").GetComponent<ScrollRect> ().GetComponent<ScrollRect> ().onValueChanged.Invoke (Vector2.zero);
	}

	/// <summary>
	/// Tells friendListCallback which request a response belongs to, which selects the success
	/// message.
	/// </summary>
	public enum APIType
	{
		Remove,
		Accept,
		Deny,
		Cancel,
	}

	public virtual void Update()
	{
		switch (mFriendListState)
		{
			case FriendListState.Start:
				break;
			case FriendListState.Stay:
				break;
			// Polled every frame while a detail scene was requested. When GetScene no longer finds
			// FriendParameter, the list is rebuilt so changes made there show up.
			case FriendListState.ShowDetail:
				GameObject friendParameterScene = PFSceneManager.Instance.GetScene("FriendParameter");
				if (friendParameterScene == null)
				{
					UpdateView();
					mFriendListState = FriendListState.Stay;
				}
				break;
		}

		// The hardware back key behaves like the close button, including its sound, but it is
		// ignored while an object named "Demo(Clone)" exists.
		if (PFSceneManager.Instance.IsBackPressed(gameObject))
		{
			GameObject demo = GameObject.Find ("Demo(Clone)");
			if (demo == null)
			{
	 			backButton.GetComponent<Button>().onClick.Invoke();
			}
		}
	}

	/// <summary>
	/// Static, so it works without an instance. It runs the menu's popup callback, unloads this
	/// scene and its resource group, and closes FriendParameter too if that scene is loaded.
	/// </summary>
	public static void OnClose()
	{
		Menu.PopupCallback();

        PFSceneManager.Instance.UnloadScene("FriendList");
		ResourceManager.Instance.Unload("FriendList");

		GameObject friendParameterScene = PFSceneManager.Instance.GetScene("FriendParameter");
		if (friendParameterScene != null)
		{
			FriendParameter.OnClose();
		}
	}

	private void UpdateView()
	{
		switch (mCurrentFriendListType)
		{
			case FriendListType.FriendList:
				ShowFriendList();
				break;
			case FriendListType.ApprovalPendingList:
				ShowApprovalPendingList();
				break;
			case FriendListType.ClaimedList:
				ShowClaimedList();
				break;
		}

		//スクロールビュー位置初期化
		SetScrollViewPositionZero();

		// Looks up the player-level entry for the current level to show the friend count next to
		// that level's FriendCnt limit in the header status text.
		PlayerLevelDetail levelDetail = Master.Instance.FindEntity<PlayerLevelEntity>().Find(PlayerParameterCache.GetLevel());
		SetStatusText(string.Format(LocalizedString.Get("countFriendList"), HelperCache.GetFriendCnt(), levelDetail.FriendCnt));
	}

	private void ShowFriendList()
	{
		resetListView( FriendListType.FriendList );
		SwitchPlateButtons( FriendListType.FriendList );
		SetTitle(LocalizedString.Get("titleFriendList"));
		m_window.transform.FindChild("HeaderBase/HelperListMarqueeBase/HelperListMarquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendList_FriendList));
	}

	private void ShowApprovalPendingList()
	{
		//Lsit再描画
		resetListView( FriendListType.ApprovalPendingList );
		SwitchPlateButtons( FriendListType.ApprovalPendingList );
		SetTitle(LocalizedString.Get("titleApprovalPendingList"));
		m_window.transform.FindChild("HeaderBase/HelperListMarqueeBase/HelperListMarquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendList_ApprovalPendingList));
	}

	private void ShowClaimedList()
	{
		//Lsit再描画
		resetListView( FriendListType.ClaimedList );
		SwitchPlateButtons( FriendListType.ClaimedList );
		SetTitle(LocalizedString.Get("titleClaimedList"));
		m_window.transform.FindChild("HeaderBase/HelperListMarqueeBase/HelperListMarquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendList_ClaimedList));
	}

	//HeaderBaseのタイトルテキストを変更
	void SetTitle(string text)
	{
		GameObject titleText = m_window.transform.FindChild ("HeaderBase/HeaderBase/TextHeader").gameObject;
		titleText.GetComponent<Text> ().text = text;
	}

	//HeaderBaseのステータステキストを変更
	void SetStatusText(string text)
	{
		GameObject statusText = m_window.transform.FindChild("HeaderBase/StatusBase/Text").gameObject;
		statusText.GetComponent<Text>().text = text;
	}

	/// <summary>
	/// The selected tab's button is made non-interactable so it cannot be pressed again; the other
	/// two are made interactable.
	/// </summary>
	private void SwitchPlateButtons( FriendListType friendListType )
	{
		buttonFriends.GetComponent<PrirovelButton>().GetComponent<Button>().interactable = ( friendListType == FriendListType.FriendList ? false : true );
		buttonApprovalPending.GetComponent<PrirovelButton>().GetComponent<Button>().interactable = ( friendListType == FriendListType.ApprovalPendingList ? false : true );
		buttonClaimed.GetComponent<PrirovelButton>().GetComponent<Button>().interactable = ( friendListType == FriendListType.ClaimedList ? false : true );
	}

	//リストビューとスクロールビューを再描画
	private void resetListView( FriendListType friendListType )
	{
		//リスト用ベースオブジェクトの子供を破棄
		GameObject panelBase = m_panelBase;
		if(panelBase != null)
		{
			foreach(Transform item in panelBase.transform)
			{
				// Destroy only takes effect at the end of the frame. Deactivating first hides the
				// row at once from controllScroll's activeInHierarchy check, and iterating the
				// transform stays valid while rows are marked for destruction.
				item.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}

		List<HelperClass> helpers = HelperCache.GetAll ();

		int index = 0;
		friendListItemCount = 0;
		foreach(HelperClass helper in helpers)
		{
			// Helpers without a LeaderCard are never listed. Each of the other helpers is kept
			// only if its FriendStatus matches the requested tab.
			if(helper.LeaderCard != null)
			{
                if (friendListType == FriendListType.FriendList && helper.FriendStatus != FRIEND_STATUS.FRIEND ) continue;
				if (friendListType == FriendListType.ApprovalPendingList && helper.FriendStatus != FRIEND_STATUS.APPROVALPENDING) continue;
				if (friendListType == FriendListType.ClaimedList && helper.FriendStatus != FRIEND_STATUS.CLAIMED ) continue;

				CreateFriendListIcon(index, helper, friendListType);
				++index;
				++friendListItemCount;
			}
		}

		//0件の場合は専用のメッセージテキストを表示
		string message = string.Empty;
		// The empty-list message is picked by mCurrentFriendListType. When there are rows, the
		// message text is set to an empty string, which clears any earlier message.
		if ( index == 0 ) {
			switch ( mCurrentFriendListType ) {
			case FriendListType.FriendList:
				message = LocalizedString.Get( "textNoFriend" );
				break;
			case FriendListType.ApprovalPendingList:
				message = LocalizedString.Get( "textNoReceive" );
				break;
			case FriendListType.ClaimedList:
				message = LocalizedString.Get( "textNoSend" );
				break;
			}
		}
		GameObject messageTextGO = m_bgBase1.transform.FindChild ("HelperListBase/ImageScrollView/Text").gameObject;
		if ( messageTextGO != null ) {
			messageTextGO.GetComponent<Text> ().text = message;
		}

		// Queues the scroll clamp for the next frame, after the new rows exist.
		StartCoroutine (scrollCoroutine());
	}

	//リスト内部の、フレンドリストオブジェクトを作成
	private void CreateFriendListIcon(int index, HelperClass helperClass, FriendListType friendListType)
	{
		//フレンドリストオブジェクトを作成
		GameObject listItem = Instantiate(mListItem) as GameObject;
		// Passes this scene's tap handler so each row's buttons call back into
		// OnFriendListIconsButtonTap with that row's helper.
		listItem.GetComponent<FriendListIcon>().InitUI(index, helperClass, friendListType, OnFriendListIconsButtonTap, "FriendList");
		//フレンドリストオブジェクトをリストビュー内に移動
		listItem.transform.SetParent(m_panelBase.transform);
	}

	//リスト項目のボタンをタップしたときの処理
	private void OnFriendListIconsButtonTap(FriendListIcon.FriendListIconButtonType buttonType, HelperClass helperClass)
	{
		// Ignores taps while an earlier confirm alert or server request is still pending.
		if (mIsButtonActive == false)
			return;
		mIsButtonActive = false;

		switch (buttonType)
		{
			//キャラアイコンをタップした
			case FriendListIcon.FriendListIconButtonType.CharaIcon:
				openDetail(helperClass);
				mIsButtonActive = true;
				break;
            //アクセプト
			case FriendListIcon.FriendListIconButtonType.AcceptButton:
				playSe();
				// Only the Yes callback sends the request. The flag then stays cleared until
				// friendListCallback runs, while No re-enables taps at once.
				CommonAlert.Show(LocalizedString.Get("textAcceptFriendAlert"), CommonAlert.CA_YESNO, () =>
				{
                    GameRequest.Friend.AcceptRequestCmd( helperClass.FriendCode, ( _parameter ) => { this.friendListCallback( APIType.Accept, _parameter ); }, false );
				}, () => 
				{
					mIsButtonActive = true;
				},null , LocalizedString.Get("textAcceptFriendAlertButton") );
				break;
            //ディニエ
			case FriendListIcon.FriendListIconButtonType.DenyButton:
				playSe();
				CommonAlert.Show(LocalizedString.Get("textDenyFriendAlert"), CommonAlert.CA_YESNO, () =>
				{
                    GameRequest.Friend.DenyRequestCmd( helperClass.FriendCode, ( _parameter ) => { this.friendListCallback( APIType.Deny, _parameter ); }, false );
				}, () =>
				{
					mIsButtonActive = true;
				},null , LocalizedString.Get("textDenyFriendAlertButton"));
				break;
			case FriendListIcon.FriendListIconButtonType.RemoveButton:
				playSe();
				CommonAlert.Show(LocalizedString.Get("textRemoveFriendAlert"), CommonAlert.CA_YESNO, () =>
				{
				   	GameRequest.Friend.RemoveCmd( helperClass.FriendCode, ( _parameter ) => { this.friendListCallback( APIType.Remove, _parameter ); }, false );
				}, () => 
				{
					mIsButtonActive = true;
				},null , LocalizedString.Get("textRemoveFriendAlertButton") );
				break;
			case FriendListIcon.FriendListIconButtonType.CancelButton:
				playSe();
				CommonAlert.Show(LocalizedString.Get("textCancelFriendAlert"), CommonAlert.CA_YESNO, () =>
				{
                    GameRequest.Friend.CancelCmd( helperClass.FriendCode, ( _parameter ) => { this.friendListCallback( APIType.Cancel, _parameter ); }, false );
				}, () => 
				{
					mIsButtonActive = true;
				}, null, LocalizedString.Get("textCancelFriendAlertButton"));
				break;
				//ボディをタップした
			case FriendListIcon.FriendListIconButtonType.Body:
				playSe();
				// The state is set before the detail scene loads so that Update starts polling for
				// it to close; the friend code is stored first so FriendParameter can read it.
				mFriendListState = FriendListState.ShowDetail;
				FriendParameter.SetFriendCode(helperClass.FriendCode);
                PFSceneManager.Instance.LoadSceneAdditive("FriendParameter");
				mIsButtonActive = true;
				break;
		}
	}

    private void friendListCallback(APIType _APIType, RequestParameter _parameter)
	{
		// Re-enabled first, so taps work again even when the response leads to a forced move or an
		// error alert.
		mIsButtonActive = true;

        //強制遷移中=処理中断
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, this.ToHome)) return;

        // On a failed request, the server's UserError message is shown and no refresh happens.
        if (_parameter != null && _parameter.IsFailed) {
            CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, null);
			return;
		}
		switch (_APIType)
		{
			case APIType.Accept:
				CommonAlert.Show(LocalizedString.Get("textAcceptFriend"), CommonAlert.CA_YES, () =>
				{
					GameObject list = PFSceneManager.Instance.GetScene("FriendList");
					// The refresh runs only if the FriendList scene is still loaded when the alert
					// is confirmed, because it may have been closed in the meantime.
					if (list != null)
					{
						UpdateView();
					}
				},()=>{});
				break;
			case APIType.Deny:
				CommonAlert.Show(LocalizedString.Get("textDenyFriend"), CommonAlert.CA_YES, () =>
				{
					GameObject list = PFSceneManager.Instance.GetScene("FriendList");
					if (list != null)
					{
						UpdateView();
					}
				},()=>{});
				break;
			case APIType.Remove:
				CommonAlert.Show(LocalizedString.Get("textRemoveFriend"), CommonAlert.CA_YES, () =>
				{
					GameObject list = PFSceneManager.Instance.GetScene("FriendList");
					if (list != null)
					{
						UpdateView();
					}
				},()=>{});
				break;
			case APIType.Cancel:
				CommonAlert.Show(LocalizedString.Get("textCancelFriend"), CommonAlert.CA_YES, () =>
				{
					GameObject list = PFSceneManager.Instance.GetScene("FriendList");
					if (list != null)
					{
						UpdateView();
					}
				},()=>{});
				break;
		}
	}

	//HOMEへ戻る(フレンドリストを終了する)
	private void ToHome()
	{
		//もっぺんHOMEに戻る
		OnClose();
	}

	//ユーザー情報詳細画面を開く
	private void openDetail (HelperClass helperClass)
	{
		// Passes the leader card's level, style and limit-break stats one by one to the character
		// detail dialog.
		HelperClass basic = helperClass;
		LeaderCardClass card = basic.LeaderCard;
		
		int itemNo = card.ItemNo;
		int cardLevel = card.CardLevel;
		int specialAttackLevel = card.SpecialAttackLevel;
		int style1No = card.Style1No;
		int style1Lv = card.Style1Lv;
		int style2No = card.Style2No;
		int style2Lv = card.Style2Lv;
		int hp = card.Hp;
		int	attack = card.Attack;
		int	recover = card.Recover;
		int limitbreakHp = card.LimitbreakHp;
		int limitbreakAttack = card.LimitbreakAttack;
		int limitbreakRecover = card.LimitbreakRecover;
		
		PRIROVEL.CharaDetail.CharaDetail.OpenDialog(itemNo, cardLevel, specialAttackLevel, style1No, 
			style1Lv, style2No, style2Lv, hp, attack, recover, 
			limitbreakHp, limitbreakAttack, limitbreakRecover, true, false, true, null, true);
	}
	
	//スクロールバーの位置を設定(0が一番上 1が一番下)
	private void SetScrollBarPosition(float pos)
	{
		GameObject panel = m_bgBase1.transform.FindChild("HelperListBase/ImageScrollView/Scrollbar").gameObject;
		
		Scrollbar scroll = panel.GetComponent<Scrollbar> ();
		
		scroll.value = 1.0f;
	}

	//スクロールビューの位置を初期化(一番上まで戻す)
	private void SetScrollViewPositionZero()
	{
		GameObject panelBase = m_panelBase;

		// Zero local position puts the content panel at the top of the list.
		panelBase.transform.localPosition = Vector3.zero;

		GameObject helperListBase = m_helperListBase;
		// Stops any scroll velocity still in progress so the ScrollRect cannot carry the panel
		// away from the top after the reset.
		helperListBase.transform.FindChild("ImageScrollView/ScrollRect").GetComponent<ScrollRect>().StopMovement();
	}
}
