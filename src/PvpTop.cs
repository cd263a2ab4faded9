/*
 * Runs the PvP top screen: it blocks map touches, adds a back button and requests PvP data from
 * the server, then combines the response with master tables to give each event a grade, a score
 * and its next reward for the selection screen. Five child screens (event selection, rival
 * selection, rival decision, ranking, event ranking) are switched by hiding all of them and
 * showing one. Each switch rewires the shared back button so that it steps to the previous screen
 * or closes. Starting a battle finds the chosen rival by friend code and sends a start request
 * with the selected event, the selected team and at most one campaign. On success it builds the
 * enemy and player parameters and hands them to a BattleController scene loaded alongside. OnClose
 * undoes the map-touch block and the resources that Awake and Start set up under the same tag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

/// <summary>
/// The sub-screens are plain GameObjects toggled with SetActive; their components (PvpSelect,
/// PvpRivalDecide) are fetched from them whenever data or animations are needed.
/// </summary>
public class PvpTop : PFScene {

	/// <summary>
	/// Key shared by MapTouchAgent Invalid/Valid and by ResourceManager Load/Unload, and used as
	/// the scene name in Start; OnClose unloads the literal "PvpTop", which equals this value.
	/// </summary>
	public const string resourceTag = "PvpTop";

	/// <summary>
	/// Awake hides these five screens, and the PvP data callback shows the selection screen first;
	/// the ChangeScene methods keep one of them visible at a time.
	/// </summary>
	public GameObject ScenePvpSelect;
	public GameObject ScenePvpRivalSelect;
	public GameObject ScenePvpRivalDecide;
	public GameObject ScenePvpRanking;
	public GameObject ScenePvpEventRanking;

	/// <summary>
	/// Disabled while a start request is out and re-enabled in startPvpDelegate; every use is
	/// null-checked, so it may be left unassigned.
	/// </summary>
	public Button BattleDecideBtn;

	/// <summary>
	/// Friend code of the rival, captured when a battle start is sent; retryStartPvp resends it
	/// without searching rivalList again.
	/// </summary>
	private string friendCode = string.Empty;

	/// <summary>
	/// Set when the team editor opens; Update polls it every frame and restores the rival decision
	/// screen once the "SetTeam" scene is gone.
	/// </summary>
	private bool isPlaySetTeam;
	/// <summary>
	/// Holds the back button instance created in Start, not an asset; it is static so that the
	/// static OnClose can destroy it.
	/// </summary>
	private static GameObject ButtonBackPrefab;
	/// <summary>
	/// Filled from outside through RivalList; each entry is read as a string-keyed dictionary that
	/// carries a "friendCode" value.
	/// </summary>
	private IList rivalList;
	/// <summary>
	/// Friend code of the chosen rival, compared against the rivalList entries when the battle
	/// starts.
	/// </summary>
	private string rivalCode;
	/// <summary>
	/// True from the moment a start request is sent until its callback runs, and set again once a
	/// battle is launched, so later presses of the start button are ignored.
	/// </summary>
	private bool isCallingApi;

	public IList RivalList
	{
		get { return rivalList; }
		set { rivalList = value; }
	}

	public string RivalCode
	{
		get { return rivalCode; }
		set { rivalCode = value; }
	}

	public void Awake()
	{
		// 背景を黒くする
		GameObject obj = gameObject.transform.Find("BackBlackAll").gameObject;
		if (null != obj) {
			obj.SetActive (true);
		}

		// 一旦非アクティブにする（バックボタンを押した時にアクティブにする）
		if (null != ScenePvpSelect) {
			ScenePvpSelect.SetActive (false);
		}
		if (null != ScenePvpRivalSelect) {
			ScenePvpRivalSelect.SetActive (false);
		}
		if (null != ScenePvpRivalDecide) {
			ScenePvpRivalDecide.SetActive (false);
		}
		if (null != ScenePvpRanking) {
			ScenePvpRanking.SetActive (false);
		}
		if (null != ScenePvpEventRanking) {
			ScenePvpEventRanking.SetActive (false);
		}
		// Map touches behind this screen are blocked under resourceTag; the over-limit branch in
		// Start and OnClose both call Valid with the same tag to release the block.
		MapTouchAgent map = PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance;
		if (map) {
			map.Invalid( resourceTag );
		}
	}

	// Use this for initialization
	public void Start() {
		// 保持できる限界数を超えている場合は戻す
		if (CardCache.Count() > PlayerParameterCache.GetCharaMax()) {
			// When more cards are held than allowed, the screen never opens: the block taken in
			// Awake is released and the scene unloads before any back button or request exists.
			CharaMaxPopup.Show();
			if (SingletonBehaviour<MapTouchAgent>.Instance)
			{
				SingletonBehaviour<MapTouchAgent>.Instance.Valid(resourceTag);
			}
			PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
			return;
		}

		// ボタンを用意する
		GameObject Canvas = GameObject.Find("Canvas");
		// The button comes from a resource loaded under resourceTag, so ResourceManager.Unload in
		// OnClose releases it along with the rest of this screen.
		ButtonBackPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), resourceTag)) as GameObject;
		ButtonBackPrefab.transform.SetParent(Canvas.transform);
		Vector3 pos = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
		// Subtracting the anchored position (x, y) and then adding (40, 40) shifts the local
		// position by (40 - x, 40 - y); an anchored position of (100, 60) moves the button by
		// (-60, -20).
		ButtonBackPrefab.transform.localPosition -= pos;
		ButtonBackPrefab.transform.localPosition += new Vector3(40, 40, 0);
		ButtonBackPrefab.name = "ButtonBack";
		ButtonBackPrefab.GetComponent<Button>().interactable = true;

		// This first listener closes the whole screen; the ChangeScene methods later replace it to
		// suit each sub-screen.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			OnClose();
		});

		// PVPデータ取得
		GameRequest.Pvp.GetPvpData(getPvpDataDelegate);
		// The menu touch lock set here is lifted at the top of getPvpDataDelegate, before any
		// branch, so neither a failure nor a forced move leaves it on.
		Menu.SetInvalidTouch(true);

		// 通信中は戻れないようにする
		ButtonBackPrefab.GetComponent<Button>().interactable = false;

		// チュートリアル初回のみ
		Tutorial tutorial = PRIROVEL.Engine.SingletonBehaviour<Tutorial>.Instance;
		tutorial.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.PVP, Tutorial.FIRST_EXPLAIN.PVP);
	}
	
	// PVPデータ取得
	private void getPvpDataDelegate(RequestParameter _parameter) {

		// Unlocking comes before the outcome checks so that the retry dialog, the error path and
		// the success path all start from a usable screen.
		ButtonBackPrefab.GetComponent<Button>().interactable = true;
		Menu.SetInvalidTouch(false);

		// 強制遷移
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter)) {
			OnClose();
			return;
		}
		if (_parameter.IsFailed) {
			Debug.Log(_parameter.Error);
			if (_parameter.EnableRetry) {
				string message = LocalizedString.Get("errorMessageRetry");
				message = String.Format(message, _parameter.UserError);
				// Answering yes runs retryGetPvpData, which sends the same request and locks the
				// screen again, so this callback runs anew.
				CommonAlert.Show(message, CommonAlert.CA_YESNO, retryGetPvpData);
			} else {
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES);
				// Without a retry option the screen closes right after the alert is shown.
				OnClose();
			}
		} else {
			// データを取得する
			Hashtable response = _parameter.Response;
			// A response without a dictionary under "result" falls through silently, and the
			// selection screen stays inactive.
			if (response.ContainsKey("result") && (response["result"] is IDictionary)) {
				Hashtable fields = new Hashtable((IDictionary)response["result"]);
				IList pvpList = null;
				// Each of the three sections is optional in the response and stays null when it is
				// absent.
				if (fields.Contains("pvpList")) {
					pvpList = fields["pvpList"] as IList;
				}
				IList pvpEventList = null;
				if (fields.Contains("pvpEvent")) {
					pvpEventList = fields["pvpEvent"] as IList;
				}
				IDictionary pvpUser = null;
				if (fields.Contains("pvpUser")) {
					pvpUser = fields["pvpUser"] as IDictionary;
				}

				// 画面を有効にする
				ScenePvpSelect.SetActive(true);

				// PVPの情報を取得
				List<PvpSelect.PvpInfo> pvpInfoList = new List<PvpSelect.PvpInfo>();
				// Each entry of pvpList becomes one PvpInfo. The local is declared without new and
				// filled field by field, so PvpInfo is a value type and each Add stores a separate
				// copy.
				foreach (Dictionary<string, object> pvp in pvpList) {
					// Event number 1 takes its grade and score from pvpUser and then overwrites
					// next with the top-level nextStar, so getItem supplies only the item and its
					// count. Other event numbers take rank and eventPt from the matching pvpEvent
					// entry.
					PvpSelect.PvpInfo pvpInfo;
					// PVPナンバー
					pvpInfo.eventNo = JsonUtil.getIntValue(pvp, "eventNo");
					// 種別
					pvpInfo.type = JsonUtil.getIntValue(pvp, "typeNo");
					// ランキングナンバー
					pvpInfo.rankingEmissionNo = JsonUtil.getIntValue(pvp, "rankingEmissionNo");
					// 段位
					pvpInfo.grade = 0;
					// PVPスコア
					pvpInfo.score = 0;
					// 次の獲得アイテムに必要なスコア
					pvpInfo.next = 0;
					// 獲得アイテム
					pvpInfo.rewardItem = 0;
					// 獲得アイテム数
					pvpInfo.rewardItemNum = 0;

					// 既存のPVPの場合
					if (pvpInfo.eventNo == 1) {
						// 段位
						pvpInfo.grade = int.Parse(pvpUser["gradeNo"].ToString());
						// スコア
						pvpInfo.score = int.Parse(pvpUser["starPt"].ToString());
						// 獲得アイテム、獲得個数
						getItem(ref pvpInfo.rewardItem, ref pvpInfo.rewardItemNum, ref pvpInfo.next, pvpInfo.eventNo, pvpInfo.score);

						// 次の獲得アイテムに必要なスコアを更新
						pvpInfo.next = int.Parse(fields["nextStar"].ToString());
					} else {
						// イベントの場合
						bool find = false;
						// Event entries are matched on eventNo; null entries are skipped and the
						// first match wins.
						if (pvpEventList != null) {
							foreach (Dictionary<string, object> pvpEvent in pvpEventList) {
								// 空判定
								if (pvpEvent == null) {
									continue;
								}
								// タブのPVPナンバーとイベントのPVPナンバーが一致する場合
								if (pvpInfo.eventNo == JsonUtil.getIntValue(pvpEvent, "eventNo")) {
									find = true;
									// 段位
									pvpInfo.grade = JsonUtil.getIntValue(pvpEvent, "rank");

									// スコア
									pvpInfo.score = JsonUtil.getIntValue(pvpEvent, "eventPt");

									// 獲得アイテム、獲得個数
									getItem(ref pvpInfo.rewardItem, ref pvpInfo.rewardItemNum, ref pvpInfo.next, pvpInfo.eventNo, pvpInfo.score);
									break;
								}
							}
						}
						// イベントが見つからなかった場合は初期値をマスター取得に行く
						if (!find) {
							// With no matching event entry the score is still 0, so getItem
							// returns the reward and the remaining distance for a score of 0.
							getItem(ref pvpInfo.rewardItem, ref pvpInfo.rewardItemNum, ref pvpInfo.next, pvpInfo.eventNo, pvpInfo.score);
						}
					}

					// リストに追加
					pvpInfoList.Add(pvpInfo);
				}

				// 初期化する
				ScenePvpSelect.GetComponent<PvpSelect>().SetParam(pvpInfoList);
			}
		}
	}

	private void retryGetPvpData()
	{
		// PVPデータ取得
		GameRequest.Pvp.GetPvpData(getPvpDataDelegate);
		Menu.SetInvalidTouch(true);

		// 通信中は戻れないようにする
		ButtonBackPrefab.GetComponent<Button>().interactable = false;
	}

	/// <summary>
	/// Fills the three ref outputs from master data for an event and a score. A lookup that finds
	/// nothing leaves the remaining outputs as the caller set them, which is zero in
	/// getPvpDataDelegate.
	/// </summary>
	private void getItem(ref int itemNo, ref int itemNum, ref int next, int eventNo, int score) {

		// PVPマスター取得
		PvpAsyncEntity pvpEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEntity>();

		// view_pvpをもとに、以下のことかを行っていく
		// 現在のスコア
		PvpAsyncDetail pvpDetail = pvpEntity.Find(eventNo);
		if (pvpDetail != null) {
			// 獲得率マスター取得
			PvpAsyncEmissionEntity emissionEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEmissionEntity>();

			// 現在獲得できるアイテムのgroupNo
			List<PvpAsyncEmissionDetail> emissionList = emissionEntity.FindCollection("emissionGroupNo == " + pvpDetail.EmissionGroupNo);
			// Entries are scanned in the order FindCollection returns them, and the first whose
			// Point exceeds score is taken. With points 100, 200 and 300 and a score of 150, the
			// 200 entry is chosen and next becomes 50.
			if (emissionList != null) {
				// If no entry exceeds the score, groupNo stays 0 and next keeps its incoming
				// value, so the reward lookup below queries group 0.
				int groupNo = 0;
				foreach (PvpAsyncEmissionDetail emissionDetail in emissionList) {
					if (score < emissionDetail.Point) {
						groupNo = emissionDetail.PvpRewardGroupNo;
						next = (int)(emissionDetail.Point - score);
						break;
					}
				}

				// 報酬マスター取得
				PvpRewardEntity rewardEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpRewardEntity>();
				// Only the first reward row of the group is used: its emission item gives the item
				// number, and the row itself gives the count.
				List<PvpRewardDetail> rewardList = rewardEntity.FindCollection("pvpRewardGroupNo == " + groupNo);
				if (rewardList != null) {
					if (1 <= rewardList.Count) {
						// 排出アイテムにして位置を取得する
						EmissionItemEntity itemEntity = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>();
						EmissionItemDetail itemDetail = itemEntity.Find(rewardList[0].EmissionItemNo);
						if (itemDetail != null) {
							// 報酬アイテム
							itemNo = itemDetail.ItemNo;
							// 報酬数
							itemNum = rewardList[0].ItemCnt;
						}
					}
				}
			}
		}
	}

	// 画面を閉じる
	public static void OnClose() {

		// Static so it can run from button listeners and from both request callbacks. It releases
		// the map-touch block, destroys the back button, unloads the resources under resourceTag
		// and finally unloads this scene.
		MapTouchAgent map = PRIROVEL.Engine.SingletonBehaviour<MapTouchAgent>.Instance;
		if (map) {
			map.Valid( resourceTag );
		}
		// The back-step handlers play the same sound id; the forward step and the battle start use
		// other ids.
		SoundManager.Play(278, -1, 100, false, false);
		CameraUtil.Init();
		// 用意したボタンを破棄する
		if (ButtonBackPrefab) {
			Destroy(ButtonBackPrefab);
		}

		Menu.PopupCallback();

		SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);

		// シーンを閉じる
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("PvpTop");
	}
	
	// Update is called once per frame
	public void Update() {
		// The device back action is ignored while the tutorial demo object exists.
		if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject)) {

			// チュートリアルの最中は戻らない
			GameObject tutorial = GameObject.Find("Demo(Clone)");
			if (tutorial == null) {

				// 自分の下にWebViewがあったら先に閉じる必要がある
				GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
				// An open WebView scene is closed first, and that uses up this back press.
				if (obj) {
					WebViewController.OnClose();
				}
				else if (ButtonBackPrefab) {
					// 用意したボタンを仮想的に押す
					Button button = ButtonBackPrefab.GetComponentInParent<Button>();
					// Invoking onClick runs whichever listener the current sub-screen installed,
					// so the device back key and the on-screen button do the same thing.
					if (button) {
						button.onClick.Invoke();
					}
				}
			}
		}

		// フレンド手持ちから帰ってきた時は対戦デッキ選択画面を出す
		if (isPlaySetTeam && SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam") == null) {
			// Runs once after the team editor unloads. It brings back the rival decision screen
			// and the back button hidden in PressedChangeSetTeam, and clears the flag so the block
			// does not repeat.
			ScenePvpRivalDecide.SetActive(true);
			ButtonBackPrefab.SetActive(true);
			isPlaySetTeam = false;
			Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
			ScenePvpRivalDecide.GetComponent<PvpRivalDecide>().StartFromOrganization();
		}
	}

	/// <summary>
	/// Back step from rival selection or from a ranking screen to event selection.
	/// </summary>
	public void PressedBackBtnNextSelect()
	{
		SoundManager.Play(278, -1, 100, false, false);

		ChangeSceneSelect();
	}

	/// <summary>
	/// Forward step into rival selection; PressedBackBtnNextRivalSelect reaches the same screen
	/// going back, with a different sound.
	/// </summary>
	public void PressedBtnNextRivalSelect()
	{
		SoundManager.Play(275, -1, 100, false, false);
		
		changeSceneRivalSelect();
	}
	
	public void PressedBackBtnNextRivalSelect()
	{
		SoundManager.Play(278, -1, 100, false, false);

		changeSceneRivalSelect();
	}

	public void PressedPvpBattleStart()
	{
		// Presses are dropped while a start request is pending or after a battle has been
		// launched.
		if (isCallingApi) {
			return;
		}

		// With no battle points left, a popup is shown instead and nothing is sent.
		int mp = PlayerParameterCache.GetDisplayBattlePnt();
		if (mp <= 0) {
			UmehoshiPopup.ShowPopupPvP();
			return;
		}

		// Tipsを表示
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		Dictionary<string, object> rivalPlayer = null;
		// The rival is the first rivalList entry whose friendCode equals rivalCode; if none
		// matches, the method returns below.
		foreach (Dictionary<string, object> fields in rivalList) {
			// This local shadows the friendCode field, which is set further down only after a
			// match is found.
			string friendCode = JsonUtil.getStringValue(fields, "friendCode");
			if (rivalCode == friendCode) {
				rivalPlayer = fields;
				break;
			}
		}
		if (rivalPlayer == null) {
			return;
		}

		SoundManager.Play(289, -1, 100, false, false);

		// 戦闘が始まったら戻れないようにしたい
		ButtonBackPrefab.SetActive(false);

		// 対戦相手のフレンドコードを取得
		friendCode = JsonUtil.getStringValue(rivalPlayer, "friendCode");

		// PVPナンバーを取得
		int eventsNo = 1;
		// The event number defaults to 1 when the selection screen has no PvpSelect component.
		PvpSelect pvp = ScenePvpSelect.GetComponent<PvpSelect>();
		if (pvp) {
			eventsNo = pvp.SelectEventNo;
		}

		// A campaign is sent only when exactly one PvpMedalUP campaign is running; with none or
		// several, campaignList stays empty and the log line is written.
		List<int> campaignList = new List<int>();
		List<CampaignDetail> campaignDetailList = new List<CampaignDetail>();
		CampaignUtil.IsRunning(CampaignType.PvpMedalUP, ref campaignDetailList);
		if (campaignDetailList.Count == 1) {
			campaignList.Add(campaignDetailList[0].CampaignNo);
		} else {
			Debug.Log("PVPのキャンペーンが複数存在してます");
		}

		// The response arrives in startPvpDelegate, which clears isCallingApi, the touch lock and
		// the disabled start button.
		GameRequest.Pvp.StartPvp(eventsNo, TeamCache.SelectTeamNo, friendCode, campaignList, startPvpDelegate);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;

		if (BattleDecideBtn) {
			BattleDecideBtn.interactable = false;
		}
	}
	
	/// <summary>
	/// Hides every sub-screen and the back button while the team editor scene is loaded on top;
	/// Update brings the rival decision screen back afterwards.
	/// </summary>
	public void PressedChangeSetTeam()
	{
		SoundManager.Play(275, -1, 100, false, false);
		
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpRanking.SetActive(false);
		ScenePvpEventRanking.SetActive(false);

		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("SetTeam");

		ButtonBackPrefab.SetActive(false);

		// 遅らせて呼ぶ
		isPlaySetTeam = true;
	}

	/// <summary>
	/// From event selection, the back button closes the whole PvP top screen.
	/// </summary>
	public void ChangeSceneSelect()
	{
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpRanking.SetActive(false);
		ScenePvpEventRanking.SetActive(false);

		ScenePvpSelect.SetActive(true);
		// RemoveAllListeners drops only listeners added from script, so replacing the listener
		// here keeps one back action per press instead of stacking handlers from earlier switches.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			OnClose();
		});
	}
	
	/// <summary>
	/// From rival selection, the back button returns to event selection.
	/// </summary>
	private void changeSceneRivalSelect()
	{
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpRanking.SetActive(false);
		ScenePvpEventRanking.SetActive(false);

		ScenePvpRivalSelect.SetActive(true);
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			PressedBackBtnNextSelect();
		});
	}
	
	public void ChangeSceneRivalDecide()
	{
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpRanking.SetActive(false);
		ScenePvpEventRanking.SetActive(false);

		ScenePvpRivalDecide.SetActive(true);
		// The intro animation plays on each entry made this way; after a return from the team
		// editor, Update calls StartFromOrganization instead.
		ScenePvpRivalDecide.GetComponent<PvpRivalDecide>().PlayInAnimation();
		// From rival decision, the back button returns to rival selection.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			PressedBackBtnNextRivalSelect();
		});
	}
	
	public void ChangeSceneRanking()
	{
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpEventRanking.SetActive(false);

		ScenePvpRanking.SetActive(true);
		// Like rival selection, the ranking screens step back to event selection.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			PressedBackBtnNextSelect();
		});
	}

	public void ChangeSceneEventRanking(int eventNo)
	{
		// すべて非表示にする
		ScenePvpSelect.SetActive(false);
		ScenePvpRivalSelect.SetActive(false);
		ScenePvpRivalDecide.SetActive(false);
		ScenePvpRanking.SetActive(false);

		ScenePvpEventRanking.SetActive(true);
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			PressedBackBtnNextSelect();
		});
	}
	
	// 対戦開始
	private void startPvpDelegate(RequestParameter _parameter) {

		// The locks are cleared first so that every outcome, the retry dialog included, starts
		// with a usable screen.
		Menu.SetInvalidTouch(false);
		isCallingApi = false;

		if (BattleDecideBtn) {
			BattleDecideBtn.interactable = true;
		}

		// 強制遷移
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter)) {
			OnClose();
			return;
		}
		if (_parameter != null && _parameter.IsFailed) {
			Debug.Log(_parameter.Error);
			if (_parameter.EnableRetry) {
				string message = LocalizedString.Get("errorMessageRetry");
				message = String.Format(message, _parameter.UserError);
				CommonAlert.Show(message, CommonAlert.CA_YESNO, retryStartPvp);
			} else {
				// A final failure undoes what PressedPvpBattleStart set up: the back button is
				// shown again, the Tips scene is unloaded and a "crows" object is destroyed if one
				// exists.
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES);

				// 軍団へのボタンを表示し直す
				ButtonBackPrefab.SetActive(true);

				//Tipsを削除
				SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("Tips");
				//カラスを削除
				GameObject karasu = GameObject.Find("crows");
				if (karasu) Destroy(karasu);
			}
		} else {
			// 対戦開始
			Hashtable response = _parameter.Response;
			if (response.ContainsKey("result") && (response["result"] is IDictionary)) {
				Hashtable fields = new Hashtable((IDictionary)response["result"]);
				// The battle number defaults to 1 when absent and becomes the battle ticket in
				// startPvp.
				int battleNo = 1;
				if (fields.Contains("battleNo")) {
					battleNo = int.Parse(fields["battleNo"].ToString());
				}
				if (fields.Contains("enemyData")) {
					IDictionary enemydata = fields["enemyData"] as IDictionary;
					if (enemydata.Contains("team")) {
						IDictionary enemyTeam = enemydata["team"] as IDictionary;

						int enemyTitleNo = 0;
						if (enemydata.Contains("titleNo")) {
							enemyTitleNo = int.Parse(enemydata["titleNo"].ToString());
						}

						// leaderIndex is the zero-based slot whose card serial equals
						// leaderSerial, so a match on cardSerial3 gives 2. If nothing matches it
						// stays -1, and startPvp then gives the enemy leader card number 0.
						int leaderIndex = -1;
						long leaderSerial = 0;
						if (enemyTeam.Contains("leaderSerial")) {
							leaderSerial = long.Parse(enemyTeam["leaderSerial"].ToString());
						}
						for (int i = 1; i <= 6; ++i) {
							if (!enemyTeam.Contains("cardSerial" + i)) {
								continue;
							}
							long selectCardSerial = long.Parse(enemyTeam["cardSerial" + i].ToString());
							if (leaderSerial == selectCardSerial) {
								leaderIndex = i - 1;
								break;
							}
						}

						string teamName = string.Empty;
						if (enemyTeam.Contains("name")) {
							teamName = enemyTeam["name"].ToString();
						}
						// The battle launches only when cardParam is present. isCallingApi is set
						// back to true after the launch so the start button stays inert.
						if (enemyTeam.Contains("cardParam")) {
							IDictionary teamParam = enemyTeam["cardParam"] as IDictionary;

							string playerName = string.Empty;
							if (enemydata.Contains("playerName")) {
								playerName = enemydata["playerName"].ToString();
							}
							startPvp(battleNo, playerName, teamName, enemyTitleNo, leaderIndex, teamParam);
							isCallingApi = true;
						}

						// 結果画面で使う敵プレイヤー情報をセット
						ResultUIController.PvpEnemyPlayerInfo.TitleNo = enemyTitleNo;

						int enemyPlayerLevel = 1;
						if (enemydata.Contains("level")) {
							enemyPlayerLevel = int.Parse(enemydata["level"].ToString());
						}
						ResultUIController.PvpEnemyPlayerInfo.Rank = enemyPlayerLevel;

						string enemyPlayerComment = string.Empty;
						if (enemydata.Contains("comment")) {
							enemyPlayerComment = enemydata["comment"].ToString();
						}
						ResultUIController.PvpEnemyPlayerInfo.Comment = enemyPlayerComment;

						// cardParam uses the same one-based "cardSerial" keys as the team, so
						// leaderIndex + 1 recovers the leader's key; leaderIndex 2 reads
						// "cardSerial3".
						Hashtable filds = new Hashtable((IDictionary)((IDictionary)enemyTeam["cardParam"])["cardSerial" + (leaderIndex + 1)]);
						ResultUIController.PvpEnemyPlayerInfo.LeaderCardLevel = int.Parse(filds["cardLevel"].ToString());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Resends the request with the stored friendCode and the current event and campaign state,
	/// plus two extra arguments to StartPvp; battle points and the rival list are not checked
	/// again.
	/// </summary>
	private void retryStartPvp()
	{
		// PVPナンバーを取得
		int eventsNo = 1;
		PvpSelect pvp = ScenePvpSelect.GetComponent<PvpSelect>();
		if (pvp) {
			eventsNo = pvp.SelectEventNo;
		}

		List<int> campaignList = new List<int>();
		List<CampaignDetail> campaignDetailList = new List<CampaignDetail>();
		CampaignUtil.IsRunning(CampaignType.PvpMedalUP, ref campaignDetailList);
		if (campaignDetailList.Count == 1) {
			campaignList.Add(campaignDetailList[0].CampaignNo);
		} else {
			Debug.Log("PVPのキャンペーンが複数存在してます");
		}

		GameRequest.Pvp.StartPvp(eventsNo, TeamCache.SelectTeamNo, friendCode, campaignList, startPvpDelegate, null, true);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;

		if (BattleDecideBtn) {
			BattleDecideBtn.interactable = false;
		}
	}

	/// <summary>
	/// Converts the enemy data into an AsyncPVPParam, builds the player's BattleParam and starts
	/// the asynchronous PvP battle on the BattleController scene loaded here.
	/// </summary>
	private void startPvp(int battleNo, string enemyPlayerName, string enemyTeamName, int enemyTitleNo, int enemyLeaderCardIndex, IDictionary enemyTeam) {

		// バックボタンの表示「非表示」「アイコン変更」リクエストを行う
		Menu.OnClose();

		// 背景色など設定
		GameObject mapobj = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("BattleController");

		AsyncPVPParam param = new AsyncPVPParam();
		param.PositionPreset = 0;
		// There are always six enemy slots; a slot missing from the data keeps a fresh
		// PVPEnemyTeam with CardNo 0.
		param.Enemies = new AsyncPVPParam.PVPEnemyTeam[6];
		param.Name = enemyPlayerName;

		Master master = SingletonBehaviour<Master>.Instance;
		if (master == null) {
			Debug.LogError("Master is not found.");
			return;
		}

		for (int i = 0; i < 6; ++i) {
			param.Enemies[i] = new AsyncPVPParam.PVPEnemyTeam();

			// 選択したカード情報を取得
			if (!enemyTeam.Contains("cardSerial" + (i + 1))) {
				param.Enemies[i].CardNo = 0;
			} else {
				Hashtable enemyTeamCard = new Hashtable((IDictionary)enemyTeam["cardSerial" + (i + 1)]);
				int cardItemNo = int.Parse(enemyTeamCard["itemNo"].ToString());
				// If the item number is not in the card master, CardNo and AttackSpTurn keep their
				// defaults, but the stats below are still read.
				CardDetail card = master.FindEntity<CardEntity>().Find(cardItemNo);
				if (card != null) {
					SpecialAttackDetail specialAttackDetail = master.FindEntity<SpecialAttackEntity>().Find(card.SpecialAttackNo);
					param.Enemies[i].CardNo = card.ItemNo;
					// Enemy cards start from the special attack's minimum turn count, while the
					// player's cards use CardCache.GetSpTurn with their special attack level.
					param.Enemies[i].AttackSpTurn = specialAttackDetail.LevelTurnMin;
				}
				param.Enemies[i].Atk = int.Parse(enemyTeamCard["attack"].ToString());
				param.Enemies[i].Recover = int.Parse(enemyTeamCard["recover"].ToString());
				param.Enemies[i].Hp = int.Parse(enemyTeamCard["hp"].ToString());
				param.Enemies[i].Style1No = int.Parse(enemyTeamCard["styleNo1"].ToString());
				param.Enemies[i].Style1Lv = int.Parse(enemyTeamCard["styleLevel1"].ToString());
				param.Enemies[i].Style2No = int.Parse(enemyTeamCard["styleNo2"].ToString());
				param.Enemies[i].Style2Lv = int.Parse(enemyTeamCard["styleLevel2"].ToString());
				// Every enemy card gets the same fixed recover item rate.
				param.Enemies[i].RecoverItemRate = 0.2f;
				param.Enemies[i].DropPoint = int.Parse(enemyTeamCard["dropPoint"].ToString());
			}
		}

		// The turn limit, background and position preset are fixed values and are not taken from
		// the response.
		param.MaxTurn = 20;
		param.Bg = 0;

		param.BattleTicket = battleNo;

		// 自分のチーム
		TitleDetail myTitle = master.FindEntity<TitleEntity>().Find(PlayerParameterCache.GetTitleNo());
		// An unknown title number gives an empty title string instead of failing.
		if (myTitle != null) {
			param.MyTeam.Title = myTitle.Name;
		} else {
			param.MyTeam.Title = string.Empty;
		}
		// 選択したチームをアレする
		TeamClass myTeam = TeamCache.Find(TeamCache.SelectTeamNo);
		param.MyTeam.Name = myTeam.TeamName;
		// The leader card number keeps its default if the leader serial is not in CardCache or its
		// item is not in the card master.
		CardClass leaderCard = CardCache.Find(myTeam.LeaderSerial);
		if (leaderCard != null) {
			CardDetail card = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(leaderCard.ItemNo);
			if (card != null) {
				param.MyTeam.LeaderCardNo = card.ItemNo;
			}
		}

		// 敵チーム
		TitleDetail enemyTitle = master.FindEntity<TitleEntity>().Find(enemyTitleNo);
		if (enemyTitle != null) {
			param.EnemyTeam.Title = enemyTitle.Name;
		} else {
			param.EnemyTeam.Title = string.Empty;
		}
		// The leader index from startPvpDelegate is checked against the six slots, so -1 from a
		// missing leader gives 0.
		param.EnemyTeam.Name = enemyTeamName;
        
		// リーダーカードを取得する
		if (0 <= enemyLeaderCardIndex && enemyLeaderCardIndex < 6) {
			param.EnemyTeam.LeaderCardNo = (int) param.Enemies[enemyLeaderCardIndex].CardNo;
		} else {
			param.EnemyTeam.LeaderCardNo = 0;
		}

		BattleParam myParam = getMyBattleParam();

		BattleController battle = mapobj.GetComponent<BattleController>();
		battle.StartAsyncPVP(myParam, param);
	}

	/// <summary>
	/// Builds the player's side from the currently selected team, using the event number picked on
	/// the selection screen as QuestNo.
	/// </summary>
	private BattleParam getMyBattleParam() {
		BattleParam battleParam = new BattleParam();							// バトルパラメータ

		battleParam.battleMode = BattleParam.BattleMode.AsyncPVP;
		battleParam.QuestNo = ScenePvpSelect.GetComponent<PvpSelect>().SelectEventNo;

		battleParam.players = new BattleParam.PlayerTeam[6];

		// チーム情報の初期化(キャンペーン情報は作らない)
		TeamClass team = TeamCache.Find(TeamCache.SelectTeamNo);
		int teamIndex = 0;
		// Members fill the slots in list order; slots past the end of the member list stay null.
		foreach(TeamMemberClass member in team.MemberList) {

			if(battleParam.players[teamIndex] == null) {
				battleParam.players[teamIndex] = new BattleParam.PlayerTeam();
			}

			// A positive serial is a real card, a negative one becomes a placeholder with serial
			// -1 and card 0, and a serial of 0 leaves a fresh PlayerTeam with nothing set.
			if(member.Serial > 0) {
				// カード情報があれば設定(戦闘開始で反映しない)
				CardClass card = CardCache.Find(member.Serial);
				battleParam.players[teamIndex].CardSerial = member.Serial;
				battleParam.players[teamIndex].CardNo = card.ItemNo;
				// Stats include the limit-break bonus, so Atk 1200 with LimitBreakAtk 150 gives
				// 1350; Hp and Recover are summed the same way.
				battleParam.players[teamIndex].Atk = card.Atk + card.LimitBreakAtk;
				battleParam.players[teamIndex].Hp = card.Hp + card.LimitBreakHp;
				battleParam.players[teamIndex].Recover = card.Recover + card.LimitBreakRecover;
				battleParam.players[teamIndex].Style1No = card.Style1No;
				battleParam.players[teamIndex].Style1Lv = card.Style1Lv;
				battleParam.players[teamIndex].Style2No = card.Style2No;
				battleParam.players[teamIndex].Style2Lv = card.Style2Lv;

				CardDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>()
					.Find(card.ItemNo);
				SpecialAttackDetail specialAttackDetail = SingletonBehaviour<Master>.Instance.FindEntity<SpecialAttackEntity>()
					.Find(detail.SpecialAttackNo);
				// Special attack turns come from the card's special attack level within the
				// master's minimum, maximum and level cap, via CardCache.GetSpTurn.
				int sp = CardCache.GetSpTurn(specialAttackDetail.LevelTurnMin,
					specialAttackDetail.LevelTurnMax, card.SpecialAttackLevel,
					specialAttackDetail.SpecialAttackLevelMax);
				battleParam.players[teamIndex].AttackSpTurn = sp;
			} else if(member.Serial < 0) {
				// ダミーで埋める
				battleParam.players[teamIndex].CardSerial = -1;
				battleParam.players[teamIndex].CardNo = 0;
			}
			teamIndex++;
		}

		return battleParam;
	}
}
