/*
 * Runs the episode and quest selection screen as a per-frame state machine. The static entry
 * points (SetLocationNo, StartQuestSelect, StartEpisode, StartShortCut) record how the screen is
 * to open. Start then builds the main and special episode lists from master data and caches, and
 * creates the slot icons. Update moves m_step through the episode carousel, quest strip, helper
 * choice, team choice and the quest start request. TouchFunc turns touches into drag offsets and
 * taps for Update to consume. startQuestDelegate converts the server response into battle
 * parameters, onNext launches the battle, and onClose tears the scene down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using PRIROVEL.CharaDetail;
using Text = UnityEngine.UI.Text;

public partial class EpisodeList : PFScene
{
	/// エピソード画面起動時に取得するキー
	public static string SaveChacheKey = "QuestMode";

	// エピソード遷移方法
	private static EPISODE_MODE m_Mode = EPISODE_MODE.MODE_LOCATION;

	/// ロケーションモードに指定します.
	/// @param location : ロケーションの番号を指定します.
	public static void SetLocationNo(int location)
	{
		// Location entry. It leaves m_QuestNo and m_EpisodeNo untouched; Start lists every
		// available episode with a cached quest at this location.
		m_LocationNo = location;
		m_Mode = EPISODE_MODE.MODE_LOCATION;
	}

	/// クエスト
	/// @param location	ロケーションの番号
	/// @param quest	クエストの番号
	public static void StartQuestSelect(int location, int quest)
	{
		// Opens at a location with a quest preselected. EPISODE_SELECT_INIT jumps straight to that
		// quest's list and switches the mode to MODE_LOCATION, so going back behaves like a normal
		// location visit.
		m_LocationNo = location;
		m_QuestNo = quest;
		m_Mode = EPISODE_MODE.MODE_QUEST;
	}

	/// クエストのみ
	/// @param quest : クエストの番号
	public static void StartQuestSelect(int quest)
	{
		// Single-quest entry. Neither list-building branch in Start runs for this mode. questReset
		// lists the quest only when its location record's number equals m_LocationNo, which is set
		// to 0 here.
		m_QuestNo = quest;
		m_LocationNo = 0;
		m_Mode = EPISODE_MODE.MODE_QUEST_ONLY;
	}

	/// エピソード開始
	/// @param episodeNo	エピソードの番号
	public static void StartEpisode(int episodeNo)
	{
		// Episode entry in location mode. Start appends this episode to the main or special list
		// by its kind, then clears m_EpisodeNo so the request applies to one open only.
		m_LocationNo = 0;
		m_QuestNo = 0;
		m_EpisodeNo = episodeNo;
		m_Mode = EPISODE_MODE.MODE_LOCATION;
	}

	/// クエスト画面から直接遷移
	/// @param location	ロケーションの番号
	/// @param quest	クエストの番号
	/// @param helperFriendCode	ヘルパーのフレンドコード
	/// @param mode	戻る時の方法
	/// @param selectTeam	所属チーム選択
	public static void StartQuestSelect(int location, int quest, string helperFriendCode, EPISODE_MODE mode, int selectTeam)
	{
		// Takes the same values that EpisodeList passes to SetTeam.OpenFromQuest. With
		// m_startTeamSelect set, EPISODE_SELECT_INIT restores the helper from the friend code and
		// goes through helper selection straight to team selection, with the episode panel hidden.
		m_LocationNo = location;
		m_QuestNo = quest;
		m_HelperFriendCode = helperFriendCode;
		m_startTeamSelect = true;
		m_Mode = mode;
		m_QuestSelectTeam = selectTeam;
	}

	/// ショートカット
	/// @param questNo	クエストの番号
	public static void StartShortCut(int questNo = 0)
	{
		// Shortcut entry. Start lists every main-kind episode that has a cached quest. A positive
		// quest number selects MODE_SHORT_CUT_QUEST, which opens that quest's episode and list.
		// Zero selects MODE_SHORT_CUT, which opens on the last listed episode.
		m_QuestNo = questNo;
		m_LocationNo = 0;
		m_EpisodeNo = 0;
		
		if (questNo > 0) {
			m_Mode = EPISODE_MODE.MODE_SHORT_CUT_QUEST;
		} else {
			m_Mode = EPISODE_MODE.MODE_SHORT_CUT;
		}
	}

	/// 表示前の位置を覚えておく
	/// @param firstPos この位置を記録
	public static void SetFirstPos(Vector3 firstPos)
	{
		// Where the open animation starts. The scale-in steps move the panel from here to (0, -78)
		// and then reset this value to zero.
		m_firstPos = firstPos;
	}

	/// フラグ閉じる
	public static void OnClose()
	{
		// Static flag polled at the top of Update, which then calls onClose(true). onClose clears
		// it again.
		m_CloseFlg = true;
	}

	/// <summary>
	/// Unity start. It resets per-instance state, caches the prefab's child objects, builds the
	/// episode lists for the current mode and creates the top and bottom slot icons. It unloads the
	/// scene and returns early if the card limit is exceeded or no episode is found.
	/// </summary>
	void Start()
	{
		// The load counters must start equal, or Update would keep the close button disabled.
		m_loadCntMax = 0;
		m_loadCnt = 0;

		m_IsBack = false;

		// If the player holds more cards than the limit allows, the limit popup opens instead and
		// the scene unloads itself before any UI is built.
		if (CardCache.Count() > PlayerParameterCache.GetCharaMax()) {
			CharaMaxPopup.Show();
			PFSceneManager.Instance.UnloadScene("EpisodeList");
			return ;
		}

		// m_isTutorial is decided once here. It then gates touches, the close button, finger hints
		// and tap handling for the whole scene.
		if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) 
		|| Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE)) {
			m_isTutorial = true;
		}

		m_Canvas = GameObject.Find("Canvas");

		// Reset to 0 on every open. Only a quest started in EPISODE_DEMO_PRE_INIT from a shortcut
		// mode stores 1 under this key.
		LocalCache.Instance.Add(SaveChacheKey, 0);

		// ステートを、初期化に変更
		m_step = EPISODE_STEP.EPISODE_SELECT_INIT;
		// 拡大率は、0
		m_scale = 0;

		// エピソードのIDリスト
		m_episodeDetailList = new List<int>();
		// m_episodePosDataList gets one record per listed episode. Because savePosition and
		// loadPosiiton look records up by episode number, every selectable episode needs one.
		m_subEpisodeDetailList = new List<int>();
		// エピソードアイコンオブジェクトのリスト
		m_episodeObjectList = new List<GameObject>();
		// クエストアイコンオブジェクトのリスト
		m_questObjectList = new List<questObject>();
		// エピソードの位置保存リスト
		m_episodePosDataList = new List<episodePosData>();

		// The Battle scene is preloaded so it is ready when onNext starts the battle. onClose
		// cancels this preload unless it is called with false, which only onNext does.
		PFSceneManager.Instance.PreloadScene("Battle", null);

		m_isEpisodeIconMini = false;
		m_isHelperSelectCreate = false;
		m_isInitEpList = false;
		m_isTeamSelectCreate = false;
		m_isReady = false;
		m_beganX = 0;
		m_moveEndX = 0;
		m_selectTeamNo = 0;
		m_errorMessage = string.Empty;
		m_epAddX = 0;
		m_selectEpisodeObjectIndex = 0;
		m_isEpMove = false;
		m_moveLocationNo = 0;
		m_episodeIconPosIndex =  EPISODE_ICON_POS.ICON_MAIN;

		// Map touches are disabled while this scene is open and re-enabled in onClose under the
		// same key.
		MapTouchAgent mapTA = SingletonBehaviour<MapTouchAgent>.Instance;

		if (mapTA) {
			mapTA.Invalid("EpisodeList");
		}

		m_touch = new TouchHandler();
		m_touch.Init();

		// タッチ範囲、とりあえずスクリーン全体
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		// One rectangle covers the whole screen, so every touch reaches TouchFunc. TouchFunc then
		// decides by the step and by TouchImage hit tests.
		m_touch.AddRect(ref rect, TouchFunc);

		m_imageEpisodeObj = gameObject.transform.FindChild("ImageEpisode").gameObject;
		m_questObject = m_imageEpisodeObj.transform.FindChild("QuestObject").gameObject;
		m_questObject.SetActive(false);

		m_questListImage = m_questObject.transform.FindChild("QuestListImage").gameObject;
		
		m_mainEpImage = m_imageEpisodeObj.transform.FindChild("MiddleEpImage").gameObject;
		m_questInfoImage = m_imageEpisodeObj.transform.FindChild("QuestInfoImage").gameObject;
		m_questInfoImage.SetActive(false);
		m_questTouchImage = m_questObject.transform.FindChild("QuestTouchImage").gameObject;
		m_episodeIconBase = m_imageEpisodeObj.transform.FindChild("EpisodeIconBase").gameObject;
		m_episodeIconBaseSub = m_imageEpisodeObj.transform.FindChild("EpisodeIconBaseSub").gameObject;
		//クエストアイコンの格納
		GameObject questIconBase = m_imageEpisodeObj.transform.FindChild("QuestObject/QuestListImage/QuestIconObject").gameObject;
		m_questIconObject = questIconBase;
		m_foucusImage = m_questObject.transform.FindChild("QuestListImage/FoucusImage").gameObject;

		m_EXChangeBase = m_imageEpisodeObj.transform.FindChild("EXChangeBase").gameObject;
		m_EXChangeBase.SetActive(false);
		m_EXChangeTouchImage = m_EXChangeBase.transform.FindChild("TouchImage").gameObject;

		GameObject m_questInfoBack = gameObject.transform.FindChild("QuestInfoBlack").gameObject;
		m_questInfoBack.SetActive(false);

		//ヒロイン
		m_questCharaShadowImage  = m_imageEpisodeObj.transform.FindChild("EpisodeViewMaskImage/QuestCharaShadowImage").gameObject;
		//エピソードヒロイン初期位置
		Vector2 charaPos = m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition;
		// The heroine's resting y. LoadEndDelegateChara drops the image one image height below it,
		// and updateChara raises it back.
		m_charaY = charaPos.y;
		//吹き出し(LEFT/RIGHT)
		m_serifBaseImageLeft  = m_imageEpisodeObj.transform.FindChild("SerifBaseImageLeft").gameObject;
		m_serifBaseImageLeft.SetActive(false);
		m_serifBaseImageRight  = m_imageEpisodeObj.transform.FindChild("SerifBaseImageRight").gameObject;
		m_serifBaseImageRight.SetActive(false);

		// クエスト詳細情報画面を表示しておく
		m_questDetailImage = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("QuestDetailImage", typeof(GameObject), "Quest")) as GameObject;
		// The quest detail panel is parented to the Canvas, not to this scene, so onClose destroys
		// it explicitly. Its left and right offsets are set to zero.
		m_questDetailImage.transform.SetParent(m_Canvas.transform);
		RectTransform rectTr = m_questDetailImage.GetComponent<RectTransform>();
		Vector2 offsetMax = rectTr.offsetMax;
		offsetMax.x = 0f;
		rectTr.offsetMax = offsetMax;

		Vector2 offsetMin = rectTr.offsetMin;
		offsetMin.x = 0f;
		rectTr.offsetMin = offsetMin;

		m_questDetailImage.SetActive(false);

		//背景画像
		m_locationBGImage = m_imageEpisodeObj.transform.FindChild("EpisodeViewMaskImage/LocationBGImage").gameObject;
		m_locationBGImage.SetActive(false);
		//エピソードドラッグ用
		m_epTouchImage  = m_imageEpisodeObj.transform.FindChild("EpTouchImage").gameObject;

		//暗幕
		m_backBlack  = gameObject.transform.FindChild("BackBlack").gameObject;
		m_backBlack.SetActive(true);
		m_backBlackAll = gameObject.transform.FindChild("BackBlackAll").gameObject;
		m_backBlackAll.SetActive(false);

		m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
		m_isEX = false;
		m_isUEX = false;
	
		//表示優先度の調整
		resetPriority();

		GameObject episodePartsArrowTop = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowTop").gameObject;
		GameObject episodePartsArrowBottom = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowBottom").gameObject;
		
		RectTransform episodeObj = gameObject.GetComponent<RectTransform>();
		// Width of this scene's rect. EPISODE_SELECT_INIT reads it again to place the neighbour
		// icons, and the episode swipe threshold is a fifth of it.
		m_screenWidth = episodeObj.rect.width;

		// マーキー
		var locationMarquee = m_imageEpisodeObj.transform.FindChild("ImageMarquee/LocationMarquee").gameObject;
		locationMarquee.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Quest_QuestSelect));

		// 位置をＯＭＯＩの上にずらす
		Vector2 pos2 = m_imageEpisodeObj.GetComponent<RectTransform>().anchoredPosition;
		// The panel's anchored y is fixed at 156 and the panel stays inactive. EPISODE_SELECT_INIT
		// shows it at m_firstPos, and the scale-in step animates it to (0, -78).
		pos2.y = 156;
		m_imageEpisodeObj.GetComponent<RectTransform>().anchoredPosition = pos2;

		m_imageEpisodeObj.SetActive(false);

		GameObject close = m_imageEpisodeObj.transform.FindChild("ButtonClose").gameObject;
		m_buttonClose = close;
		close.GetComponent<Button>().interactable = false;
		// The close button only raises m_IsBack; whichever step is active consumes it on the next
		// Update. The sound is skipped while a back press is already pending, so repeated clicks
		// play it once.
		close.GetComponent<Button>().onClick.AddListener(() =>
        {
			if (!m_IsBack) {
				SoundManager.Play(278, -1, 100, false, false);
			}

            m_IsBack = true;
        });

		if (m_isTutorial) {
			Menu.SetInvalidTouchBlack(true);
		}

		// 開始時は、0
		Vector3 vLocalScale = m_imageEpisodeObj.GetComponent<RectTransform>().localScale;
		// The panel starts at scale 0. EPISODE_SELECT_SCALE grows it by 8 per second to 1, which
		// takes about an eighth of a second.
		vLocalScale.x = m_scale;
		vLocalScale.y = m_scale;
		var m_rect = m_imageEpisodeObj.GetComponent<RectTransform>();
		m_rect.localScale = vLocalScale;

		int episodeIndex = 0;

		// Location modes. First the quests placed at this location that have a cache record are
		// collected. Then each one's episode goes once into the main list (kind 0 or 1) or the
		// special list, and gets a fresh position record.
		if(m_Mode == EPISODE_MODE.MODE_LOCATION || m_Mode == EPISODE_MODE.MODE_QUEST){

			// 地域番号
			int locationNo = m_LocationNo;
			List<int> questNoList = new List<int>();
			// 地域に応じたエピソードデータを取得
			string cond = "locationNo == " + locationNo.ToString();
			// FindCollection takes a condition string, with the location number inserted as text.
			List<QuestLocationDetail> questLocationList = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().FindCollection(cond);
		
			// 地域に応じたエピソードのIDリストを作成
			if(questLocationList.Count > 0){
				foreach(QuestLocationDetail d in questLocationList){
					QuestClass data = QuestCache.Find(d.QuestNo);
					if (data == null) {
						continue;
					}
					questNoList.Add(d.QuestNo);
					episodeIndex++;
				}

				foreach (int questNo in questNoList) {
					QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(questNo);
					int episodeNo = questDetail.EpisodeNo;
					// Skips an episode already in either list, so an episode with several quests
					// at the location appears only once.
					bool isFind = false;
				
					if(m_episodeDetailList.Count > 0){
						isFind = m_episodeDetailList.Exists(x => x == episodeNo);
					}

					if(m_subEpisodeDetailList.Count > 0 && !isFind){
						isFind = m_subEpisodeDetailList.Exists(x => x == episodeNo);
					}
					if (!isFind) {
						// Episodes that QuestCache reports as unavailable are left out of both
						// lists and get no position record.
						if (!QuestCache.IsAvailableEpisode(episodeNo)) {
							continue;
						}
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(episodeNo);
						if (episodeDetail.EpisodeKind <= 1){
							m_episodeDetailList.Add(episodeNo);
							episodePosData pos = new episodePosData();
							pos.EpisodeNo = episodeNo;
							pos.SelectQuestNo = 0;
							pos.SelectQuestEXNo = 0;
							pos.SelectQuestUEXNo = 0;
							pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
							m_episodePosDataList.Add(pos);
						}else if (episodeDetail.EpisodeKind == 2){
							// Kind 2 episodes are added only when QuestCache has special data for
							// them. Kinds above 2 go into the special list unconditionally.
							SpecialDetail specialDetail = QuestCache.GetSpecialDetail(episodeNo);
							if (specialDetail != null)
							{
								m_subEpisodeDetailList.Add(episodeNo);
								episodePosData pos = new episodePosData();
								pos.EpisodeNo = episodeNo;
								pos.SelectQuestNo = 0;
								pos.SelectQuestEXNo = 0;
								pos.SelectQuestUEXNo = 0;
								pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
								m_episodePosDataList.Add(pos);
							}
						}else{
							m_subEpisodeDetailList.Add(episodeNo);
							episodePosData pos = new episodePosData();
							pos.EpisodeNo = episodeNo;
							pos.SelectQuestNo = 0;
							pos.SelectQuestEXNo = 0;
							pos.SelectQuestUEXNo = 0;
							pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
							m_episodePosDataList.Add(pos);
						}
					}
				}
			}
			// 表示させたいエピソードがあれば、表示する
			if(m_EpisodeNo > 0){
				// The episode requested by StartEpisode is appended to the list for its kind. Here
				// any kind above 1 goes to the special list, with no duplicate or special-data
				// check.
				int showEpisodeNo = m_EpisodeNo;

				EpisodeDetail showEpisodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(showEpisodeNo);
				if (showEpisodeDetail.EpisodeKind <= 1){
					m_episodeDetailList.Add(showEpisodeNo);
					episodePosData pos = new episodePosData();
					pos.EpisodeNo = showEpisodeNo;
					pos.SelectQuestNo = 0;
					pos.SelectQuestEXNo = 0;
					pos.SelectQuestUEXNo = 0;
					pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
					m_episodePosDataList.Add(pos);
				}else{
					m_subEpisodeDetailList.Add(showEpisodeNo);
					episodePosData pos = new episodePosData();
					pos.EpisodeNo = showEpisodeNo;
					pos.SelectQuestNo = 0;
					pos.SelectQuestEXNo = 0;
					pos.SelectQuestUEXNo = 0;
					pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
					m_episodePosDataList.Add(pos);
				}
				// エピソード番号削除（一度表示させた場合は不要になるため）
				m_EpisodeNo = 0;
			}

			// m_isMain, m_isSpecial and m_isOption record which of the three slots have content.
			// They decide the mini layout, the slot labels and every later slot switch.
			if(m_episodeDetailList.Count > 0){
				m_isMain = true;
			}

			// アイコン位置
			int optionNo = 0;
			// The location's EpisodeOption number, or 0 with no location, chooses which scene the
			// option slot opens (see the switch in EPISODE_SELECT_UPDATE).
			if (locationNo > 0) {
				LocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(locationNo);
				optionNo = location.EpisodeOption;
			}
			
			//下の場所
			GameObject bottom = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EpisodeIconBase", typeof(GameObject), "Quest")) as GameObject;
			EpisodeIcon iconEpisode = bottom.GetComponent<EpisodeIcon>();
			iconEpisode.Create(null, m_episodeIconBaseSub);
			iconEpisode.SetLocationOption(optionNo);
			iconEpisode.SetIconColor("red");
			iconEpisode.SetShadow(true);
			bottom.transform.localScale = new Vector3(0.6f, 0.6f, 1);
			bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(episodeIconBottomPosX, episodeIconBottomPosY);
			iconEpisode.IsBottomIcon = true;
			m_episodeBottomObject = bottom;
			
			if(optionNo > 0){
				m_optionNo = optionNo;
		
				// 拠点機能の場合はエピソードの数をを１に
				if (m_episodeDetailList.Count <= 0) {
					// With an option but no main episodes, a 0 entry is added so the main list is
					// not empty when setEpisodeIconPos and the carousel index into it. m_isMain
					// stays false, because it was decided above.
					m_episodeDetailList.Add(0);
				}
				m_isOption = true;

			}else{
				m_optionNo = 0;
				m_episodeBottomObject.SetActive(false);
			}


			//上の場所
			GameObject head = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EpisodeIconBase", typeof(GameObject), "Quest")) as GameObject;
			// The top icon holds the special episode while main is centred. It is hidden when
			// there are no special episodes.
			var iconEpisodeTop = head.GetComponent<EpisodeIcon>();
			iconEpisodeTop.Create(null, m_episodeIconBaseSub);
			iconEpisodeTop.SetShadow(true);
			head.transform.localScale = new Vector3(0.6f, 0.6f, 1);
			head.GetComponent<RectTransform>().anchoredPosition = new Vector2(episodeIconTopPosX, episodeIconTopPosY);
			iconEpisodeTop.IsTopIcon = true;
			iconEpisodeTop.SetIconColor("yellow");
			m_episodeTopObject = head;


			if (m_subEpisodeDetailList.Count > 0) {
				m_isSpecial = true;
			
			} else {
				m_episodeTopObject.SetActive(false);
			}

			// エピソードもなければ
			if (m_episodeDetailList.Count <= 0 && m_subEpisodeDetailList.Count <= 0)
			{
				// 消す
				onClose();
				// Start stops here because onClose has already begun unloading and the layout
				// below needs at least one list entry.
				return;
			}

			GameObject priObj = m_imageEpisodeObj.transform.FindChild("MiddleEpImage").gameObject;
			GameObject secObj = m_imageEpisodeObj.transform.FindChild("TopEpImage").gameObject;
			GameObject thirdObj = m_imageEpisodeObj.transform.FindChild("BottomEpImage").gameObject;

			// エピソードの種類が２つ以上の場合は小さく
			int epCnt = 0;
			if(m_isMain){epCnt++;}
			if(m_isOption){epCnt++;}
			if(m_isSpecial){epCnt++;}

			// Two or more populated slots switch to the mini layout: icons at 0.8 scale,
			// neighbours 150 units in from the edge instead of 70, and visible up/down arrows.
			if(epCnt > 1){
				m_isEpisodeIconMini = true;
			}

			// MiddleEpImage labels the centre slot, TopEpImage the upper and BottomEpImage the
			// lower. The upper label shows only when both main and special exist.
			if (m_isMain) {
				priObj.SetActive(true);
			}
			else{
				//スペシャルアイコンが残っていた場合
				if (m_isSpecial) {
					m_episodeTopObject.SetActive(false);
				}
				priObj.SetActive(false);
			}

			if (m_isOption) {
				thirdObj.SetActive(true);
			}else{
				thirdObj.SetActive(false);
			}

			if(m_isSpecial && m_isMain){
				secObj.SetActive(true);
			}else{
				secObj.SetActive(false);
			}

			// メインもスペシャルもなく、オプションのみ残っていた場合
			if (m_isSpecial == false && m_isMain == false && m_isOption == true) {
				// With only an option, setEpisodeIconPos puts the option in the centre slot, so
				// the lower label and icon are hidden here.
				thirdObj.SetActive(false);
				m_episodeBottomObject.SetActive(false);
			}

			//エピソードアイコンが小さい場合は矢印をみえるように
			if(m_isEpisodeIconMini){
				episodePartsArrowTop.SetActive(true);
				episodePartsArrowBottom.SetActive(true);
			}else{
				episodePartsArrowTop.SetActive(false);
				episodePartsArrowBottom.SetActive(false);
			}

		}else if(m_Mode == EPISODE_MODE.MODE_SHORT_CUT || m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST){

			// Shortcut modes list every main-kind episode that has at least one cached quest, in
			// master quest order. No location or availability check applies.
			List<QuestDetail> allList = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("questNo > 0");
			foreach (QuestDetail d in allList) {
				int questNo = d.QuestNo;
				int episodeNo = d.EpisodeNo;
				QuestClass data = QuestCache.Find(questNo);
				int addNum = 0;
	
				// エピソードクリアしているか
				if (data != null) {
			
					bool isFind = m_episodeDetailList.Exists(x => x == episodeNo);
					if (isFind == false) {
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(episodeNo);
						if (episodeDetail.EpisodeKind <= 1){
							m_episodeDetailList.Add(episodeNo);
							episodePosData pos = new episodePosData();
							pos.EpisodeNo = episodeNo;
							pos.SelectQuestNo = 0;
							pos.SelectQuestEXNo = 0;
							pos.SelectQuestUEXNo = 0;
							pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
							m_episodePosDataList.Add(pos);
						}
					}

					addNum++;
				}
			}

			int mainNo = 0;
			bool isMainAllClear = QuestCache.IsMainAllClear(ref mainNo);
			// The index points at the last listed episode and is taken before the 0 entry below is
			// appended, so the notice icon is not selected first.
			m_selectEpIndex = m_episodeDetailList.Count - 1;
			m_isMain = true;

			// メインクエストクリアしていたらEDを追加
			if (isMainAllClear) {
				// エピソードNo0で登録
				m_episodeDetailList.Add(0);
				// The 0 entry appears as the notice icon. Tapping it in EPISODE_SELECT_UPDATE
				// opens the next-episode alert.
				episodePosData pos = new episodePosData();
				pos.EpisodeNo = 0;
				pos.SelectQuestNo = 0;
				pos.SelectQuestEXNo = 0;
				pos.SelectQuestUEXNo = 0;
				pos.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
				m_episodePosDataList.Add(pos);
			}

		}

		// When returning to team selection, the episode panel and dimmer start hidden.
		// EPISODE_HELPER_SELECT_INIT hides them again after EPISODE_SELECT_INIT has shown the
		// panel.
		if (m_startTeamSelect) {
			m_backBlack.SetActive(false);
			m_imageEpisodeObj.SetActive(false);
		}
				
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync("HelperIcon", typeof(GameObject), "Quest", null, null);
	}

	/// クエストのリセット
	private void questReset()
	{
		// Rebuilds the quest strip for m_selectEpNo in the current EX tier. The selection saved
		// for that episode and tier becomes m_selectQuestNo if it is positive. Otherwise setQuest
		// falls back to the last icon in the list.
		m_selectQuestNo = 0;

		int selectQuestNo = 0;
		if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL) {
			// loadPosiiton returns null when m_selectEpNo has no record, so every episode that can
			// be selected here must have been registered in Start.
			selectQuestNo = loadPosiiton(m_selectEpNo).SelectQuestNo;
		} else if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
			selectQuestNo = loadPosiiton(m_selectEpNo).SelectQuestEXNo;
		} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
			selectQuestNo = loadPosiiton(m_selectEpNo).SelectQuestUEXNo;
		}
		if (selectQuestNo > 0) {
			m_selectQuestNo = selectQuestNo;
		}

		GameObject questIconBase = m_imageEpisodeObj.transform.FindChild("QuestObject/QuestListImage/QuestIconObject").gameObject;
		// クエストアイコンの破棄
		if (questIconBase != null) {
			// Old icons are deactivated as well as destroyed, because Destroy only takes effect at
			// the end of the frame. This keeps them from showing or being found until then.
			foreach (Transform child in questIconBase.transform) {
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}
		m_questObjectList.Clear();

		// Shortcut modes. A first pass counts the quests of the tier that have a cache record. A
		// second pass creates those that also have a location record, and lays them out right to
		// left using that count.
		if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT || m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
			string cond = "episodeNo == " + m_selectEpNo.ToString();
			List<QuestDetail> questList = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection(cond);
			int addX = 0;
			int questCnt = 0;
			foreach (QuestDetail d in questList) {
				QuestClass data = QuestCache.Find(d.QuestNo);
				QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(d.QuestNo);
				// Tier filter: NORMAL keeps NORMAL and INFINITE, EX keeps EX and INFINITE_EX, UEX
				// keeps UEX and INFINITE_UEX. The same filter appears in every branch below.
				if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.NORMAL
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE) {
						continue ;
					}
				} else if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.EX
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_EX) {
						continue ;
					}
				} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.UEX
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_UEX) {
						continue ;
					}
				}

				if (data != null) {
					questCnt++;
				}
			}
			foreach (QuestDetail d in questList) {
				// This pass also requires a location record for the quest.
				QuestLocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(d.QuestNo);
				if (location == null) {
					continue;
				}
				QuestClass data = QuestCache.Find(location.QuestNo);
				QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(location.QuestNo);
				
				if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.NORMAL
					&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE) {
						continue ;
					}
				} else if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.EX
					&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_EX) {
						continue ;
					}
				} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
					if (detail.QuestKind != (int)QuestCache.QuestKind.UEX
					&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_UEX) {
						continue ;
					}
				}

				if (data != null) {
					questObject q = new questObject();
					q.Create(d, questIconBase, addX);
					// The n-th created icon goes to x = (count - n) × -140, so the first quest
					// sits farthest left and the last at 0. Example: 3 quests give -280, -140 and
					// 0.
					Vector2 pos = new Vector2((questCnt - (m_questObjectList.Count + 1)) * FIRST_EP_ICON_X_1, 0);
					q.SetPosition(pos);
					m_questObjectList.Add(q);
					addX++;
				}
			}
			// The requested quest is selected, then its tier becomes the current EX mode, and
			// m_QuestNo is cleared so the request applies once.
			if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
				setQuest(m_QuestNo);
				m_QuestNo = 0;

				QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_selectQuestNo);
				if (detail.QuestKind == (int)QuestCache.QuestKind.NORMAL
					|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE) {
					m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
				} else if (detail.QuestKind == (int)QuestCache.QuestKind.EX
					|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_EX) {
					m_questEXMode = QUES_EX_MODE.MODE_EX;
				} else if (detail.QuestKind == (int)QuestCache.QuestKind.UEX
					|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_UEX) {
					m_questEXMode = QUES_EX_MODE.MODE_UEX;
				}

				m_addX = 0;
			}

			// With nothing selected, the last icon in the list (x 0) is selected. This indexes the
			// list, so at least one quest must have been created.
			if (m_selectQuestNo == 0) {
				int selectQuestObjectIndex = m_questObjectList[m_questObjectList.Count - 1].QuestDetail.QuestNo;
				setQuest(selectQuestObjectIndex);
			} else {
				setQuest(m_selectQuestNo);
			}
		} else {

			if (m_Mode == EPISODE_MODE.MODE_LOCATION) {
				// A pending quest number sets the EX tier before the list is built, so the strip
				// shows that quest's tier.
				if (m_QuestNo > 0) {
					QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_QuestNo);
					if (detail.QuestKind == (int)QuestCache.QuestKind.NORMAL
						|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE) {
						m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
					} else if (detail.QuestKind == (int)QuestCache.QuestKind.EX
						|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_EX) {
						m_questEXMode = QUES_EX_MODE.MODE_EX;
					} else if (detail.QuestKind == (int)QuestCache.QuestKind.UEX
						|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_UEX) {
						m_questEXMode = QUES_EX_MODE.MODE_UEX;
					}
				}

				string cond = "episodeNo == " + m_selectEpNo.ToString();
				List<QuestDetail> questList = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection(cond);
				int questCnt = 0;
				foreach (QuestDetail d in questList) {
					QuestLocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(d.QuestNo);
					// A missing location record skips the quest only when a location is set;
					// without one, the quest can still be listed.
					if (location == null && m_LocationNo > 0) {
						continue;
					}

					QuestClass data = QuestCache.Find(d.QuestNo);
					QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(d.QuestNo);
					if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL) {
						if (detail.QuestKind != (int)QuestCache.QuestKind.NORMAL
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE) {
							continue ;
						}
					} else if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
						if (detail.QuestKind != (int)QuestCache.QuestKind.EX
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_EX) {
							continue ;
						}
					} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
						if (detail.QuestKind != (int)QuestCache.QuestKind.UEX
						&& detail.QuestKind != (int)QuestCache.QuestKind.INFINITE_UEX) {
							continue ;
						}
					}

					// Without a location, every quest of the episode in the tier is listed, even
					// without a cache record. With a location, only quests placed there that have
					// a record are listed.
					if (m_LocationNo == 0) {
						questObject q = new questObject();
						q.Create(d, questIconBase, questCnt);
						m_questObjectList.Add(q);
						questCnt++;
					} else {
						// 地域が一致したら
						if (location.LocationNo == m_LocationNo) {
							if (data != null) {
								questObject q = new questObject();
								q.Create(d, questIconBase, questCnt);
								m_questObjectList.Add(q);
								questCnt++;
							}
						}
					}
				}

				// Positions are set once the list is complete and the count is known: index i goes
				// to (count - 1 - i) × -140, so the last quest sits at 0.
				questCnt = 0;
				foreach (questObject q in m_questObjectList) {
					Vector2 pos = new Vector2((m_questObjectList.Count - (questCnt + 1)) * FIRST_EP_ICON_X_1, 0);
					q.SetPosition(pos);
                    questCnt++;
				}

				if (m_QuestNo > 0) {
					setQuest(m_QuestNo);
					m_QuestNo = 0;
				}
				
				if (m_selectQuestNo == 0) {
					int selectQuestObjectIndex = m_questObjectList[m_questObjectList.Count - 1].QuestDetail.QuestNo;
					setQuest(selectQuestObjectIndex);
				} else {
					setQuest(m_selectQuestNo);
				}
			} else if (m_Mode == EPISODE_MODE.MODE_QUEST_ONLY) {
				int questCnt = 0;
				int questNo = m_QuestNo;
				QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(questNo);
				// Quest-only mode shows one quest at x 0. It is added only when its location
				// record's number equals m_LocationNo.
				QuestLocationDetail questLocation = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(questNo);
				// 地域が一致したら
				if (questLocation.LocationNo == m_LocationNo) {
					questObject q = new questObject();
					q.Create(questDetail, questIconBase, questCnt);
					Vector2 pos = new Vector2(0, 0);
					q.SetPosition(pos);
					m_questObjectList.Add(q);
				}
				
				questCnt++;
				setQuest(questNo);
			}
		}
		// The strip starts off-screen at (-500, -150). EPISODE_SELECT_QUESTINFO_SCALE slides it to
		// (0, -190).
		Vector2 questListPos = m_questListImage.GetComponent<RectTransform>().anchoredPosition;
		questListPos.x = -500f;
		questListPos.y = -150f;
		m_questListImage.GetComponent<RectTransform>().anchoredPosition = questListPos;
	}

	/// キャラ出現
	private void updateChara()
	{
		//大きさ
		Vector2 toPos = m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition;
		// Per-frame heroine animation. The image rises at 2500 units per second to m_charaY while
		// it is below that height or before its sprite has loaded (m_isSerifStart), and the speech
		// bubbles are held at scale 0 meanwhile. After that the bubbles grow by 5 per second up to
		// 1.
		if(toPos.y < m_charaY || m_isSerifStart == false )
		{
			toPos.y += Time.deltaTime * 2500;
			if(toPos.y > m_charaY)
			{
				toPos.y = m_charaY;
			}
			m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition = toPos;
			m_serifBaseImageLeft.transform.localScale = new Vector3(0f, 0f, 1);
			m_serifBaseImageRight.transform.localScale = new Vector3(0f, 0f, 1);
		}
		else
		{
			float imageScale = m_serifBaseImageLeft.transform.localScale.x;
			if(imageScale < 1.0f){
				imageScale += Time.deltaTime * 5;
				if(imageScale > 1.0f){
					imageScale = 1.0f;
				}
			}
			m_serifBaseImageLeft.transform.localScale = new Vector3(imageScale, imageScale, 1);
			m_serifBaseImageRight.transform.localScale = new Vector3(imageScale, imageScale, 1);

			
		}

		//背景の大きさの部分
		Vector2 bgPos = m_locationBGImage.GetComponent<RectTransform>().anchoredPosition;
		// The background slides left at 2000 units per second until it reaches m_bgX.
		// LoadEndDelegateBG places it one image width to the right of m_bgX.
		if(bgPos.x > m_bgX)
		{
			bgPos.x -= Time.deltaTime * 2000;
			if(bgPos.x < m_bgX)
			{
				bgPos.x = m_bgX;
			}
			m_locationBGImage.GetComponent<RectTransform>().anchoredPosition = bgPos;
		}



	}

	/// <summary>
	/// Async callback. It puts the loaded sprite on the Image of the object passed as load data and
	/// activates that object. A failed load or missing data changes nothing.
	/// </summary>
	private void LoadSprite(LoadParameter p) {
		 if(!(p.IsFailed)) {
			Sprite spr=p.ResultObject as Sprite;
			
			GameObject go = p.Data as GameObject;
			if (go == null) {
				return ;
			}
			
			go.GetComponent<Image>().sprite = spr;
			go.SetActive(true);
		 }
	}

	/// <summary>
	/// Banner callback. Like LoadSprite, but it also sizes the rect: a sprite wider than the rect
	/// is scaled down to the rect width with its aspect ratio kept, and otherwise the sprite's own
	/// size is used. Example: a 600×200 sprite in a 300-wide rect becomes 300×100.
	/// </summary>
	private void LoadLocationSprite(LoadParameter p) {
		if(!(p.IsFailed)) {
			Sprite spr=p.ResultObject as Sprite;
			
			GameObject go = p.Data as GameObject;
			if (go == null) {
				return ;
			}
			
			go.GetComponent<Image>().sprite = spr;
			go.SetActive(true);

			RectTransform rt = go.GetComponent<RectTransform>();
			float rtWidth = rt.sizeDelta.x;
			float sprWidth = spr.rect.size.x;
			float sprHeight = spr.rect.size.y;

			// The sprWidth > 0 test keeps the division below from dividing by zero.
			if (sprWidth > rtWidth && sprWidth > 0)
			{
				float per = rtWidth / sprWidth;
				sprHeight *= per;
				sprWidth = rtWidth;
			}

			rt.sizeDelta = new Vector2(sprWidth, sprHeight);
		}
	}

	/// <summary>
	/// Per-frame driver. It advances the focus timer and the touch handler, handles a pending
	/// external close and runs the current step. It then shows only the selected pooled icon
	/// outside the carousel steps, locks the close button during loads, updates the icons, eases
	/// the quest strip, clamps it while dragging, and checks the device back button.
	/// </summary>
	void Update()
	{
		// Grows by 10 per second and drives the pulse of the focus frame in
		// EPISODE_SELECT_QUESTINFO_UPDATE.
		m_questIconTimer += Time.deltaTime * speed;
		m_touch.Update();

		//閉じるフラグが立っていたらReturn
		if(m_CloseFlg){
			// OnClose has set the static flag. Closing here skips all step logic for this frame.
			onClose(true);
			return;
		}
		switch (m_step) {
                case EPISODE_STEP.EPISODE_SELECT_INIT:
				{
					// For a shortcut quest, m_selectEpIndex is pointed at the requested quest's
					// episode in the main list. If that episode is not in the list, the index is
					// left as it was.
					if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
						QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_QuestNo);
						int episodeIndex = 0;
						foreach (int episodeNo in m_episodeDetailList) {
							if (episodeNo == questDetail.EpisodeNo) {
								m_selectEpIndex = episodeIndex;
								break ;
							}
							episodeIndex++;
						}
					}
					RectTransform episodeObj = gameObject.GetComponent<RectTransform>();
					m_screenWidth = episodeObj.rect.width;
					// Neighbour icons sit one screen width minus 70 to each side, or minus 150 in
					// the mini layout. Example: width 720 gives ±650, or ±570 in the mini layout.
					if(!m_isEpisodeIconMini){
						m_episodeIconRightX = m_screenWidth - 70;
						m_episodeIconLeftX = -m_screenWidth + 70;
					}else{
						m_episodeIconRightX = m_screenWidth - 150;
						m_episodeIconLeftX = -m_screenWidth + 150;
					}

					// Clears any map-move wait left from an earlier pass, so EPISODE_SELECT_WAIT
					// starts clean.
					m_isMoveWait = false;
					// For a positive location, setLocation also starts the background load, which
					// m_loadCntMax counts.
					setLocation(m_LocationNo);

					//初回の時にとりあえず初期化
					if(m_isInitEpList == false){
						// Runs only on the first pass. It creates the three pooled episode icons,
						// all showing the same starting episode: icon 0 centred, icon 1 one
						// neighbour width to the right, icon 2 at its prefab position. Swipes
						// reassign them later.
						m_imageEpisodeObj.SetActive(true);

						m_imageEpisodeObj.transform.localPosition = new Vector3(m_firstPos.x,m_firstPos.y,m_imageEpisodeObj.transform.localPosition.z);

						List<int> list = m_episodeDetailList;
						int index = m_selectEpIndex;
						// With no main episodes, the special list and its index supply the
						// starting episode.
						if(list.Count <= 0){
							list = m_subEpisodeDetailList;
							index = m_selectSubEpIndex;
						}

						//エピソードの格納
						int episodeMax = 3;
						if(episodeMax > 0){

							for(int i = 0; i < episodeMax; i++){
								GameObject episode = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EpisodeIconBase", typeof(GameObject), "Quest")) as GameObject;
								var iconEpisode = episode.GetComponent<EpisodeIcon>();
								
								// エピソードの情報を渡す
								EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(list[index]);
								iconEpisode.Create(episodeDetail, m_episodeIconBase);

								//配置場所指定
								if(i == 0){
									iconEpisode.SetPosition(episodeIconPosX, episodeIconPosY);
									if(!m_isEpisodeIconMini){
										episode.transform.localScale = Vector3.one;
									}else{
										episode.transform.localScale = new Vector3(0.8f,0.8f, 1.0f);
									}
								}
								else if(i == 1){
									iconEpisode.SetPosition(episodeIconPosX + m_episodeIconRightX, episodeIconPosY);
									if(!m_isEpisodeIconMini){
										episode.transform.localScale = Vector3.one;
									}else{
										episode.transform.localScale = new Vector3(0.8f,0.8f, 1.0f);
									}
								}

								m_episodeObjectList.Add(episode);
							}
							//エピソードNoを情報に持っていく
							if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT) {
								// MODE_SHORT_CUT selects the last positive episode number in the
								// list, so a trailing 0 notice entry is skipped.
								int targetNo = 0;
								foreach (int episodeNo in list) {
									if (episodeNo > 0) {
										targetNo = episodeNo;
									}
								}
								setEpisode(targetNo);
							}else if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
								setEpisode(list[index]);
							}
						}
						m_isInitEpList = true;
					}
				
					// With a location, the building banner, the location name and the panel dimmer
					// are used. Without one, the banner, title, marquee, background and side
					// decorations are hidden and the full-screen dimmer is used instead.
					if (m_LocationNo > 0) {
						// バナーを設定
						string cond = "locationNo == " + m_LocationNo.ToString();
						List<LocationBldgDetail> list = SingletonBehaviour<Master>.Instance.FindEntity<LocationBldgEntity>().FindCollection(cond);
						if (list.Count > 0) {
							LocationBldgDetail bldgData = list[0];
							GameObject ob = m_imageEpisodeObj.transform.FindChild("LocationImage").gameObject;
							ob.SetActive(false);
							// The banner stays hidden until LoadLocationSprite sets its sprite and
							// activates it.
							SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("map_bldg_unique_atlas", bldgData.BldgTextureName, typeof(Sprite), "Quest", LoadLocationSprite, ob);
						}
						// タイトルの再設定（ロケーション画面から直接飛んできた時）
						LocationDetail locationData = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(m_LocationNo);
						GameObject textObj = m_imageEpisodeObj.transform.FindChild("TitleImage/Text").gameObject;
						textObj.GetComponent<Text>().text = locationData.Name;

						// Dimmers are left alone on the return-to-team path, so they stay hidden
						// there.
						if (m_startTeamSelect == false) {
							m_backBlack.SetActive(true);
							m_backBlackAll.SetActive(false);
						}
					}else{
						//地域画像
						GameObject progress = m_imageEpisodeObj.transform.FindChild("LocationImage").gameObject;
						progress.SetActive(false);

						//タイトル
						GameObject title = m_imageEpisodeObj.transform.FindChild("TitleImage").gameObject;
						title.SetActive(false);

						// マーキー
						GameObject marqueeImageObj = m_imageEpisodeObj.transform.FindChild("ImageMarquee").gameObject;
						marqueeImageObj.SetActive(false);

						GameObject marqueeBackImage = m_imageEpisodeObj.transform.FindChild("MarqueeBackImage").gameObject;
						marqueeBackImage.SetActive(false);

						//背景画像
						GameObject bgImage = m_imageEpisodeObj.transform.FindChild("EpisodeViewMaskImage/LocationBGImage").gameObject;
						bgImage.SetActive(false);

						// Run again because resetPriority brings the header forward only when
						// m_LocationNo is 0 or below.
						resetPriority();

						if (m_startTeamSelect == false) {
							m_backBlack.SetActive(false);
							m_backBlackAll.SetActive(true);
						}

						//女の子のシャドー
						GameObject shadowLeft = m_imageEpisodeObj.transform.FindChild("EpisodePartsImage1").gameObject;
						shadowLeft.SetActive(false);
						GameObject shadowRight = m_imageEpisodeObj.transform.FindChild("EpisodePartsImage2").gameObject;
						shadowRight.SetActive(false);
					}
				
					// Scale-in is the default next step. The checks below can override it, and the
					// later assignment wins.
					m_step = EPISODE_STEP.EPISODE_SELECT_SCALE;

					// Quest entry modes skip the episode carousel. The requested quest's tier,
					// episode and selection are applied, and the step goes straight to the quest
					// list. MODE_QUEST becomes MODE_LOCATION so that going back from the list
					// returns to the carousel.
					if (m_Mode == EPISODE_MODE.MODE_QUEST 
					|| m_Mode == EPISODE_MODE.MODE_QUEST_ONLY
					|| m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
						if (m_Mode == EPISODE_MODE.MODE_QUEST) {
							m_Mode = EPISODE_MODE.MODE_LOCATION;
						}
						if (m_QuestNo > 0) {
							QuestDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_QuestNo);
							if (detail.QuestKind == (int)QuestCache.QuestKind.NORMAL
							|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE) {
								m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
							} else if (detail.QuestKind == (int)QuestCache.QuestKind.EX
							|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_EX) {
								m_questEXMode = QUES_EX_MODE.MODE_EX;
							} else if (detail.QuestKind == (int)QuestCache.QuestKind.UEX
							|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_UEX) {
								m_questEXMode = QUES_EX_MODE.MODE_UEX;
							}
							setEpisode(detail.EpisodeNo);
							setQuest(m_QuestNo);
						}
						m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_INIT;
					}

					// Return from team setup. The helper is restored by friend code, the quest is
					// selected again, the panel is placed at its final position, and the step goes
					// to helper selection, which forwards to team selection.
					if (m_startTeamSelect) {
						string tmpStr = m_HelperFriendCode;
						// An empty friend code, or one HelperCache does not know, leaves
						// m_selectHelperData as it was.
						if (tmpStr.Length > 0) {

							HelperClass helper;
							helper = HelperCache.Find(tmpStr);

							if (helper != null) {
								m_selectHelperData = helper;
							}
						}
					
						setQuest(m_QuestNo);
						Vector3 pos = new Vector3(0,-78,0);
						m_imageEpisodeObj.transform.localPosition = new Vector3(pos.x,pos.y,m_imageEpisodeObj.transform.localPosition.z);
						m_step = EPISODE_STEP.EPISODE_HELPER_SELECT_INIT;
					}

					//開始時にアイコンポジション初期化
					if(m_Mode == EPISODE_MODE.MODE_LOCATION){
						// Location mode arranges the three slots. Other modes hide the upper and
						// lower slot labels.
						setEpisodeIconPos();
					}else{
						GameObject secObj = m_imageEpisodeObj.transform.FindChild("TopEpImage").gameObject;
						secObj.SetActive(false);
						GameObject thirdObj = m_imageEpisodeObj.transform.FindChild("BottomEpImage").gameObject;
						thirdObj.SetActive(false);
					}
					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_SCALE:
				{
					// Scale-in of the episode view. Each part below clears isEnd while it is still
					// moving. Only when every part has reached its target do the arrows settle,
					// the tutorial navigation start and the close button unlock, and the step
					// moves on to EPISODE_SELECT_UPDATE.
					bool isEnd = true;
										
					// 拡大率の調整
					float endScale = 1.0f; 
					float scaleSpeed = 8.0f;
					float moveSpeed = speed;
					float imageMoveSpeed = speed;
										
					// Scale grows by 8 per second and clamps at 1. The dimmer is given the same
					// scale as the panel so the two stay in step.
					if (m_scale < endScale) {
						m_scale += scaleSpeed * Time.deltaTime;
					}
					if (m_scale >= endScale) {
						m_scale = endScale;
					} else {
						isEnd = false;
					}
					Vector3 vScale = m_imageEpisodeObj.GetComponent<RectTransform>().localScale;
					//大きさ調節
					vScale.x = m_scale;
					vScale.y = m_scale;
					m_imageEpisodeObj.GetComponent<RectTransform>().localScale = vScale;
					m_backBlack.GetComponent<RectTransform>().localScale = vScale;
				
					//位置の調整（表示前の位置から開始位置に移動）
					Vector3 moveSize = m_imageEpisodeObj.transform.localPosition;
					Vector3 startPos3 = new Vector3(m_firstPos.x, m_firstPos.y, 0);
					Vector3 endPos = new Vector3(0, -78, 0);

					// The panel moves along the vector from m_firstPos to (0, -78) at 10 times
					// that vector per second, which takes about 0.1 s. Each axis accepts overshoot
					// in the direction of travel, then the panel snaps to the target.
					Vector3 lenPos = endPos - startPos3;
					moveSize += lenPos * moveSpeed * Time.deltaTime;
					if ((lenPos.x >= 0 && moveSize.x >= endPos.x) || (lenPos.x <= 0 && moveSize.x <= endPos.x)) {
						if ((lenPos.y >= 0 && moveSize.y >= endPos.y) || (lenPos.y <= 0 && moveSize.y <= endPos.y)) {
							m_imageEpisodeObj.transform.localPosition = new Vector3(endPos.x, endPos.y ,m_imageEpisodeObj.transform.localPosition.z);
							// Zeroing m_firstPos means a later scale-in, such as coming back from
							// the quest list, starts from the origin.
							m_firstPos = Vector3.zero;
						} else {
							m_imageEpisodeObj.transform.localPosition = new Vector3(moveSize.x, moveSize.y,m_imageEpisodeObj.transform.localPosition.z);
							isEnd = false;
						}
					} else {
						m_imageEpisodeObj.transform.localPosition = new Vector3(moveSize.x, moveSize.y,m_imageEpisodeObj.transform.localPosition.z);
						isEnd = false;
					}

					float iconScale = 1.0f;
					if(m_isEpisodeIconMini){
						iconScale = 0.8f;
					}

					//エピソードアイコンの位置
					Vector2 endEpisodePos = new Vector2(-90,-260);
					// The centred icon returns from the quest list corner (-90, -260) toward (0,
					// -210) at 10 times the offset per second. Reaching either coordinate snaps it
					// and shows the quest arrows.
					Vector2 startEpisodePos = new Vector2(episodeIconPosX, episodeIconPosY);
					Vector2 lenEpisodePos = startEpisodePos - endEpisodePos;

					//エピソードアイコン
					GameObject epObject = m_episodeObjectList[m_selectEpisodeObjectIndex];
					Vector2 epPos = epObject.GetComponent<RectTransform>().anchoredPosition;
					epPos += lenEpisodePos * imageMoveSpeed * Time.deltaTime;
					if(epPos.x >= startEpisodePos.x || epPos.y >= startEpisodePos.y){
						epPos.x = startEpisodePos.x;
						epPos.y = startEpisodePos.y;

						//クエストの矢印の表示
						GameObject leftArrow = m_questObject.transform.FindChild("QuestArrowRight").gameObject;
						leftArrow.SetActive(true);

						//クエストの矢印の表示
						GameObject rightArrow = m_questObject.transform.FindChild("QuestArrowLeft").gameObject;
						rightArrow.SetActive(true);
					}else{
						isEnd = false;
					}

					// Icon scale grows by 2 per second up to 1, or 0.8 in the mini layout. A scale
					// already above the target is left alone.
					Vector3 epScale = epObject.transform.localScale;
					if(epScale.x <= iconScale){
						epScale.x += Time.deltaTime * 2;	//調整
						if(epScale.x >= iconScale){
							epScale.x = iconScale;
						}else{
							isEnd = false;
						}
						epScale.y = epScale.x;
					}
					
					epObject.transform.localScale = epScale;
					epObject.GetComponent<RectTransform>().anchoredPosition = epPos;

					//上下のエピソードアイコン
					float endEpiPosX = FIRST_EP_ICON_X_1;
					if(m_isEpisodeIconMini){
						endEpiPosX = FIRST_EP_ICON_X_2;
					}
					Vector2 startEpiPos = new Vector2(END_EP_ICON_X, END_EP_ICON_Y);
					Vector2 endEpiPos = new Vector2(endEpiPosX, FIRST_EP_ICON_Y);
					Vector2 lenEpiPos = endEpiPos - startEpiPos;
				
					GameObject epNowObject = m_mainEpImage;
					Vector2 epNowPos = epNowObject.GetComponent<RectTransform>().anchoredPosition;
					epNowPos += lenEpiPos * imageMoveSpeed * Time.deltaTime;

					bool isEpIconMoveEnd = false;
					if(m_isEpisodeIconMini){
						if(epNowPos.x <= endEpiPos.x){
							isEpIconMoveEnd = true;
						}
					}else{
						if(epNowPos.x >= endEpiPos.x){
							isEpIconMoveEnd = true;
						}
					}

					if(isEpIconMoveEnd || epNowPos.y >= endEpiPos.y){
						epNowPos.x = endEpiPos.x;
						epNowPos.y = endEpiPos.y;

						GameObject renObject = m_questObject.transform.FindChild("QuestArrowRight").gameObject;
						renObject.SetActive(true);

						GameObject lenObject = m_questObject.transform.FindChild("QuestArrowLeft").gameObject;
						lenObject.SetActive(true);
					}else{
						isEnd = false;
					}
					epNowObject.GetComponent<RectTransform>().anchoredPosition = epNowPos;
					
					// Done. The up/down arrows follow the layout, the tutorial navigation for this
					// step starts, and outside tutorials the close button becomes usable.
					if (isEnd) {
						GameObject epPartsTopArrow = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowTop").gameObject;
						GameObject epPartsBottomArrow = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowBottom").gameObject;
						if(m_isEpisodeIconMini){
							epPartsTopArrow.SetActive(true);
							epPartsBottomArrow.SetActive(true);
						}else{
							epPartsTopArrow.SetActive(false);
							epPartsBottomArrow.SetActive(false);
						}

						if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE)) {
							Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_01);
						}else if(Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE)){
							Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.QUEST_03_01);
						}
						if (m_isTutorial) {
							Tutorial.Instance.DeleteFingerAnime();
						}

						if (m_isTutorial == false) {
							GameObject close = m_imageEpisodeObj.transform.FindChild("ButtonClose").gameObject;
							close.GetComponent<Button>().interactable = true;
						}
						m_step = EPISODE_STEP.EPISODE_SELECT_UPDATE;
					}
					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_UPDATE:
				{
					// In a tutorial, once the demo has ended and no finger hint is showing, the
					// hint points at the pooled icon at m_selectEpIndex.
					if (m_isTutorial && Tutorial.Instance.IsEndDemo() && Tutorial.Instance.IsFingerAnime() == false) {
						GameObject epObject = m_episodeObjectList[m_selectEpIndex];
						Tutorial.Instance.SetTapFingerAnime(epObject, new Vector3(0, -30, -1), "Quest", 0, 0, "Default");
					}

					// list and index are the main or special list and the position in it,
					// depending on the centred slot. The option slot uses the main list.
					List<int> list = m_episodeDetailList;
					int index = m_selectEpIndex;
					if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
						list = m_subEpisodeDetailList;
						index = m_selectSubEpIndex;
					}

					//OMOIに戻る
					bool isBack = m_IsBack;
					// In the episode view, a back request closes the whole scene.
					if (isBack) {
						m_IsBack = false;
						onClose();
						return;
					}
					else {
						// まだタッチしたまま移動してなかったら
						if (m_isEpMove == false) {
							// 判定開始の距離
							if (m_epAddX > speed || m_epAddX < -10) {
								// A drag of more than 10 units either way marks a move. The
								// episode tap check below then ignores the tap.
								m_isEpMove = true;
							}
						}

						// エピソードが２つ以上あれば
						if (m_episodeObjectList.Count > 1) {
							// 一番最後のエピソードまで移動したら、移動しないようにする
							if (m_epAddX < 0 && index >= list.Count - 1) {
								// A left drag at the last episode or a right drag at the first is
								// cancelled, so the carousel cannot move past either end.
								m_epAddX = 0;
							}
							else if (m_epAddX > 0 && index <= 0) {
								m_epAddX = 0;
							}

							// The other pooled icon of the pair, which receives the incoming
							// neighbour: 0 gives 1 and 1 gives 0.
							int episodeObjectIndex = m_selectEpisodeObjectIndex + 1;
							if (m_selectEpisodeObjectIndex == 1) {
								episodeObjectIndex = 0;
							}

							bool isSetEpisode = false;

							// Released within a fifth of the screen width, the icon springs back
							// toward centre at 1000 units per second. Example: width 720 gives a
							// threshold of 144, so a drag of 100 returns in 0.1 s.
							if (m_isTouchBegan == false && m_epAddX < m_screenWidth / 5 && m_epAddX > -m_screenWidth / 5) {
								if (m_epAddX > 0) {
									m_epAddX -= Time.deltaTime * 1000;
									if (m_epAddX < 0) {
										m_epAddX = 0;
									}
								} else if (m_epAddX < 0) {
									m_epAddX += Time.deltaTime * 1000;
									if (m_epAddX > 0) {
										m_epAddX = 0;
									}
								}
							} else if (m_epAddX > m_screenWidth / 5 || m_epAddX < -m_screenWidth / 5) {
								// Past the threshold the slide continues even while the finger is
								// down, at 1500 units per second. At the screen edge the old icon
								// parks off-screen on its side, the pair swap roles, and the
								// episode of the new centred icon is selected. Swapping first
								// means setEpisode sees the new icon.
								m_isTouchBegan = false;

								int oldMoveIndex = m_selectEpisodeObjectIndex;
								if (m_epAddX > 0) {
									m_epAddX += Time.deltaTime * 1500;
									if (m_epAddX >= m_episodeIconRightX) {
										m_epAddX = m_episodeIconRightX;

										Vector2 epObj = m_episodeObjectList[oldMoveIndex].GetComponent<RectTransform>().anchoredPosition;
										if(epObj.x >= 0){
											epObj.x = m_episodeIconRightX;
										}else{	
											epObj.x = m_episodeIconLeftX;
										}
										m_episodeObjectList[oldMoveIndex].GetComponent<RectTransform>().anchoredPosition = epObj;

										m_selectEpisodeObjectIndex = episodeObjectIndex;
										EpisodeDetail data = m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
										if (data != null) {
											setEpisode(data.EpisodeNo);
											isSetEpisode = true;
										} else {
											// An icon without an episode detail (notice or option)
											// selects episode 0.
											setEpisode(0);
											isSetEpisode = true;
										}
										m_epAddX = 0;
									}
								} else if (m_epAddX < 0) {
									m_epAddX -= Time.deltaTime * 1500;
									if (m_epAddX <= m_episodeIconLeftX) {
										m_epAddX = m_episodeIconLeftX;

										Vector2 epObj = m_episodeObjectList[oldMoveIndex].GetComponent<RectTransform>().anchoredPosition;
										if(epObj.x >= 0){
											epObj.x = m_episodeIconRightX;
										}else{	
											epObj.x = m_episodeIconLeftX;
										}
										m_episodeObjectList[oldMoveIndex].GetComponent<RectTransform>().anchoredPosition = epObj;

										m_selectEpisodeObjectIndex = episodeObjectIndex;
										EpisodeDetail data = m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
										if (data != null) {
											setEpisode(data.EpisodeNo);
											isSetEpisode = true;
										} else {
											setEpisode(0);
											isSetEpisode = true;
										}
										m_epAddX = 0;
									}
								}
							}
							// The centred icon follows the drag offset every frame.
							m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().SetPosition(episodeIconPosX + m_epAddX, episodeIconPosY);


							//次に表示してくるエピソードアイコンのIDを変更
							int nextIndex = 0;

							// 現在画面に表示している以外のアイコンの名称をセットする
							nextIndex = index;
							// During a drag, the neighbour icon is placed one neighbour width away
							// on the side being revealed and given the adjacent episode, wrapping
							// around at the list ends. A right drag reveals the previous episode
							// on the left, and a left drag reveals the next one on the right.
							if(m_epAddX != 0){

								Vector3 moveStep = m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().GetPosition();

								//マイナスからIDをGET
								if(m_epAddX > 0){
									moveStep.x += m_episodeIconLeftX;
									nextIndex--;
									if(nextIndex < 0){
										nextIndex = list.Count - 1;
									}
								
								}
								//プラスからIDをGET
								else if(m_epAddX < 0){
									moveStep.x += m_episodeIconRightX;
									nextIndex++;
									if(nextIndex >= list.Count){
										nextIndex = 0;
									}
								}

								//次の場所にアイコンを生成
								m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetPosition(moveStep.x, moveStep.y);
							
								//エピソードNo0は通知アイコン
								if ( list[nextIndex] == 0 && m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().IsNotice == false) {
									// A 0 entry becomes the notice icon. SetNotice is called only
									// if the icon is not a notice already.
									m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetNotice();
								}
								else {
									EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(list[nextIndex]);
									EpisodeDetail nextDetail = m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
									if (nextDetail == null) {
										m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
									} else if (m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
										m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
									}
									// Colour marks the list: silver for main, yellow for special.
									if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN){
										m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetIconColor("silver");
									}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
										m_episodeObjectList[episodeObjectIndex].GetComponent<EpisodeIcon>().SetIconColor("yellow");
									}
								}
							}
						
							//エピソードアイコンの指定
							int moveIndex = (m_selectEpisodeObjectIndex + 1);
							if (m_selectEpisodeObjectIndex == 1)
							{
								moveIndex = 0;
							}

							// エピソードのアイコンを取得
							GameObject episodeObject0 = m_episodeObjectList[moveIndex];
							// Pooled icon 2 is the far neighbour in this layout pass and takes the
							// mini scale when that layout is on.
							GameObject episodeObject1 = m_episodeObjectList[2];
							if(m_isEpisodeIconMini){
								episodeObject1.transform.localScale = new Vector3(0.8f,0.8f,1.0f);
							}
							// After a swap in this frame, the neighbour layout waits for the next
							// Update so it works from the new selection.
							if (isSetEpisode) {
								return;
							}

							// アイコンオブジェクトの表示
							episodeObject0.SetActive(true);
							episodeObject1.SetActive(true);

							// アイコンの位置を取得
							Vector2 moveObjPos = episodeObject0.GetComponent<RectTransform>().anchoredPosition;
							float setPosX = moveObjPos.x;

							// 位置から、どっちが右なのかを決める
							if (setPosX >= 0.0f) {
								// If the near neighbour is on the right, the far icon goes two
								// neighbour widths to the left with the previous episode, and the
								// near one gets the next episode. The mirror image applies
								// otherwise. An icon with no episode on its side is hidden.
								setPosX += m_episodeIconLeftX * 2;
								int befoIndex = index - 1;
								if (befoIndex >= 0) {
									setEpisodeIcon(befoIndex, episodeObject1);
								}else{
									episodeObject1.SetActive(false);
								}

								int nexIndex = index + 1;
								if (nexIndex <= list.Count - 1) {
									setEpisodeIcon(nexIndex, episodeObject0);
								}else{
									episodeObject0.SetActive(false);
								}
							} else {
								setPosX += m_episodeIconRightX * 2;
								int nexIndex = index + 1;
								if (nexIndex <= list.Count - 1) {
									setEpisodeIcon(nexIndex, episodeObject1);
								}else{
									episodeObject1.SetActive(false);
								}

								int befoIndex = index - 1;
								if (befoIndex >= 0) {
									setEpisodeIcon(befoIndex, episodeObject0);
								}else{
									episodeObject0.SetActive(false);
								}
							}
						
							// 表示オブジェクトの移動
							Vector2 movePos1 = episodeObject1.GetComponent<RectTransform>().anchoredPosition;
							movePos1.x = setPosX;
							movePos1.y = moveObjPos.y;
							episodeObject1.GetComponent<RectTransform>().anchoredPosition = movePos1;

							//エピソードのIDが最大値なら移動しない
							if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
								list = m_subEpisodeDetailList;
								index = m_selectSubEpIndex;
							}
							// At the last or first episode, the icon on the side beyond the end is
							// hidden.
							if (index >= list.Count - 1) {
								if (moveObjPos.x >= 0) {
									episodeObject0.SetActive(false);
								} else {
									episodeObject1.SetActive(false);
								}
							}

							//エピソードのIDが0なら移動しない
							if (index <= 0) {
								if (moveObjPos.x < 0) {
									episodeObject0.SetActive(false);
								} else {
									episodeObject1.SetActive(false);
								}
							}
						}

						//エピソードのアイコンを見たときの操作
						foreach(GameObject episodeObj in m_episodeObjectList){
							// Tapping an episode icon counts only when the icon is near centre (x
							// from -10 to 10), no drag move happened, and any tutorial demo has
							// ended. The IsTouch flag is cleared either way.
							if(episodeObj.GetComponent<EpisodeIcon>().IsTouch)
							{
								//エピソードを直接押下にはかけずコミュニケーションボードのみに。
								episodeObj.GetComponent<EpisodeIcon>().IsTouch = false;
								if(episodeObj.GetComponent<EpisodeIcon>().GetPosition().x > speed || episodeObj.GetComponent<EpisodeIcon>().GetPosition().x < -10)
								{
									break;
								}
								m_selectQuestNo = 0;
								//エピソードで移動終わってない時と押せない時は不可
								if(m_isEpMove){
									return;
								}
								if(m_isTutorial && Tutorial.Instance.IsEndDemo() == false){
									return ;
								}
								SoundManager.Play(275, -1, 100, false, false);

								m_epAddX = 0;

								// スペシャルエピソードボタンを押したときの通知
								if (episodeObj.GetComponent<EpisodeIcon>().IsNotice && episodeObj.GetComponent<EpisodeIcon>().EpsodeDetail == null) {
									// Tapping the notice icon (no episode detail) opens the
									// next-episode alert and waits in EPISODE_NEXT_EPISODE until
									// its Yes sets m_IsNext.
									CommonAlert.Show(string.Empty, CommonAlert.CA_YES, onPopupYes, null, null, CommonAlert.SELECT_DEFAULT_POPUP_YES);
									
									CommonAlert.SetNextEpisode();

									m_step = EPISODE_STEP.EPISODE_NEXT_EPISODE;
									return ;
								}
							
								// タッチされたエピソードアイコンを真ん中に移動する
								m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().SetPosition(episodeIconPosX , episodeIconPosY);

								//拠点機能がJUMPの場合例外あり
								if(m_episodeIconPosIndex != EPISODE_ICON_POS.ICON_OPTION){

									//エピソードの番号を取得
									if(episodeObj.GetComponent<EpisodeIcon>().EpsodeDetail == null){
										// Outside the option slot, an icon without an episode
										// detail ignores the tap.
										return ;
									}
									setEpisode(episodeObj.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo);

									// An episode has been chosen. EPISODE_SELECT_QUESTINFO_INIT
									// builds its quest strip.
									m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_INIT;

								}else{

									//拠点機能のシーンへ移動

									string moveStr = "Gacha";

									// Maps the location's option number to a scene loaded on top
									// of this one. Any other number keeps the first name as the
									// default.
									switch (m_optionNo) {
									case 1: // ガシャ
										moveStr = "Gacha";
										break;
									case 2: // PvP
										moveStr = "PvpTop";
										break;
									case 5: // 梅星
										moveStr = "Umehoshi";
										break;
									case 3: // 図書館
										moveStr = "Library";
										break;
									case 4: // ミッション
										moveStr = "Mission";
										break;
									case 6: // 梅星ポップアップ
										moveStr = "UmehoshiPopup";
										break;
									default:
										break;
									}
									m_optionName = moveStr;
									SoundManager.Play(275, -1, 100, false, false);

									PFSceneManager.Instance.LoadSceneAdditive(m_optionName);

									// Option 6 additionally opens its popup once its scene is
									// loaded.
									if (m_optionNo == 6){
										UmehoshiPopup.ShowPopupCharaMax();
									}

									//拠点表示から戻ってきて閉じて再度開く方法非表示
									m_scale = 0;
									// The panel shrinks to scale 0 while the option scene is open.
									// EPISODE_OPTION_OPTION restarts from EPISODE_SELECT_INIT once
									// that scene is gone.
									RectTransform rect = m_imageEpisodeObj.GetComponent<RectTransform>();
									Vector3 scale = rect.localScale;
									scale.x = m_scale;
									scale.y = m_scale;
									rect.localScale = scale;

									m_step = EPISODE_STEP.EPISODE_OPTION_OPTION;
								}
								return ;
							}
						}
						// updateChara runs only in frames where no back or tap was handled.
						updateChara();
					}
					break;
				}
				case EPISODE_STEP.EPISODE_NEXT_EPISODE:
				{
					// Waits for the notice alert's Yes (onPopupYes), then returns to the carousel.
					if(m_IsNext){
						m_IsNext = false;
						m_step = EPISODE_STEP.EPISODE_SELECT_UPDATE;
					}
					break;
				}
				case EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON:
				{
					//ボタンが押されたら
					if (m_IsBack) {
						m_IsBack = false;
						onClose();
						return;
					}
					// 上下移動の場合
					float waitTime;

					// Slot switch animation. The centred icon moves at 300 units per second toward
					// y -210 and at 600 toward x 0; once it reaches y -210 the END step snaps
					// everything home. The upper and lower icons move toward their own home
					// positions, at twice the speed on some axes when all three slots are in use.
					Vector2 nowEpisodePos = m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().GetPosition();

					if(nowEpisodePos.y > episodeIconPosY){
						nowEpisodePos.y -= Time.deltaTime * 300;
						if(nowEpisodePos.y <= episodeIconPosY){
							m_step = EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON_END;
							return;
						}
					}else if(nowEpisodePos.y < episodeIconPosY){
						nowEpisodePos.y += Time.deltaTime * 300;
						if(nowEpisodePos.y >= episodeIconPosY){
							m_step = EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON_END;
							return;
						}
					}

					if(nowEpisodePos.x > 0){
						waitTime = Time.deltaTime * 600;
						if(waitTime < 0){
							waitTime = 0.1f;
						}

						nowEpisodePos.x -= waitTime;
						if(nowEpisodePos.x <= 0){
							nowEpisodePos.x = 0;
						}
					}else if(nowEpisodePos.x < 0){
						waitTime = Time.deltaTime * 600;
						if(waitTime < 0){
							waitTime = 0.1f;
						}

						nowEpisodePos.x += waitTime;
						if(nowEpisodePos.x >= 0){
							nowEpisodePos.x = 0;
						}

					}
					m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().SetPosition(nowEpisodePos.x , nowEpisodePos.y);

					//オプションボタンを有効化してる場合
					if(m_isOption){

						//下のエピ
						Vector2 nowBottomPos = m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition;
						if(nowBottomPos.y > episodeIconBottomPosY){
							nowBottomPos.y -= Time.deltaTime * 300;
							if(m_isSpecial && m_isMain){
								nowBottomPos.y -= Time.deltaTime * 300;
							}
							if(nowBottomPos.y <= episodeIconBottomPosY){
								nowBottomPos.y = episodeIconBottomPosY;
							}
						}else if(nowBottomPos.y < episodeIconBottomPosY){
							nowBottomPos.y += Time.deltaTime * 300;
							if(nowBottomPos.y >= episodeIconBottomPosY){
								nowBottomPos.y = episodeIconBottomPosY;
							}
						}

						if(nowBottomPos.x > episodeIconBottomPosX){
							nowBottomPos.x -= Time.deltaTime * 600;
							if(m_isSpecial && m_isMain){
								nowBottomPos.x -= Time.deltaTime * 600;
							}
							if(nowBottomPos.x <= episodeIconBottomPosX){
								nowBottomPos.x = episodeIconBottomPosX;
							}
						}else if(nowBottomPos.x < episodeIconBottomPosX){
							nowBottomPos.x += Time.deltaTime * 600;
							if(nowBottomPos.x >= episodeIconBottomPosX){
								nowBottomPos.x = episodeIconBottomPosX;
							}
						}
						m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition = nowBottomPos;
					}

					//上のエピソードアイコンはメインとスペシャルがある場合のみ
					if(m_isMain && m_isSpecial){
						Vector2 nowTopPos = m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition;
						if(nowTopPos.y > episodeIconTopPosY){
							nowTopPos.y -= Time.deltaTime * 300;
							if(nowTopPos.y <= episodeIconTopPosY){
								nowTopPos.y = episodeIconTopPosY;
							}
						}else if(nowTopPos.y < episodeIconTopPosY){
							nowTopPos.y += Time.deltaTime * 300;
							if(m_isOption){
								nowTopPos.y += Time.deltaTime * 300;
							}
							if(nowTopPos.y >= episodeIconTopPosY){
								nowTopPos.y = episodeIconTopPosY;
							}
						}

						if(nowTopPos.x > episodeIconTopPosX){
							nowTopPos.x -= Time.deltaTime * 600;
							if(nowTopPos.x <= episodeIconTopPosX){
								nowTopPos.x = episodeIconTopPosX;
							}
						}else if(nowTopPos.x < episodeIconTopPosX){
							nowTopPos.x += Time.deltaTime * 600;
							if(m_isOption){
								nowTopPos.x += Time.deltaTime * 600;
							}
							if(nowTopPos.x >= episodeIconTopPosX){
								nowTopPos.x = episodeIconTopPosX;
							}
						}
						m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition = nowTopPos;
					}


					break;
				}
				case EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON_END:
				{
					// Snaps the centred, upper and lower icons to their home positions and clears
					// any taps registered during the move, so none of them fires when selection
					// resumes.
					m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().SetPosition(episodeIconPosX , episodeIconPosY);

					foreach(GameObject episodeObj in m_episodeObjectList){
						episodeObj.GetComponent<EpisodeIcon>().IsTopIcon = false;
						episodeObj.GetComponent<EpisodeIcon>().IsTouch = false;
					}

					if(m_isOption){
						m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(episodeIconBottomPosX, episodeIconBottomPosY);
					}
					if(m_isMain && m_isSpecial){
						m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(episodeIconTopPosX, episodeIconTopPosY);
					}

					m_step = EPISODE_STEP.EPISODE_SELECT_UPDATE;
					
					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_WAIT:
				{
					// Waits for the field map move started by moveQuest. Its callback clears
					// m_isMoveWait.
					if (m_isMoveWait == false) {
						m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
						return;
					}
					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_QUESTINFO_INIT:
				{
					// Entry to the quest list. It hides the slot labels and side icons, then
					// checks whether the episode has cached EX or UEX quests at this location. If
					// the current tier has none it drops back to NORMAL, then it rebuilds the
					// strip and prepares the slide-in.
					GameObject secObj = m_imageEpisodeObj.transform.FindChild("TopEpImage").gameObject;
					GameObject thirdObj = m_imageEpisodeObj.transform.FindChild("BottomEpImage").gameObject;
					secObj.SetActive(false);
					thirdObj.SetActive(false);
					if(m_isOption){
						m_episodeBottomObject.SetActive(false);
					}
					if(m_isSpecial){
						m_episodeTopObject.SetActive(false);
					}

					m_isEX = false;
					m_isUEX = false;

					string cond = "episodeNo == " + m_selectEpNo.ToString();
					List<QuestDetail> questList = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection(cond);
					foreach (QuestDetail d in questList) {
						QuestLocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(d.QuestNo);
						if (location == null) {
							continue ;
						}
						// With a location set, only quests placed at that location count toward
						// the EX and UEX flags.
						if (m_LocationNo > 0 && m_LocationNo != location.LocationNo) {
							continue ;
						}
						QuestClass data = QuestCache.Find(d.QuestNo);
						if (data != null) {
							if (d.QuestKind == (int)QuestCache.QuestKind.EX
							|| d.QuestKind == (int)QuestCache.QuestKind.INFINITE_EX) {
								m_isEX = true;
							}
							else if (d.QuestKind == (int)QuestCache.QuestKind.UEX
							|| d.QuestKind == (int)QuestCache.QuestKind.INFINITE_UEX) {
								m_isUEX = true;
							}
						}
					}
					// Example: in EX mode, opening an episode with no EX quests switches to NORMAL
					// before questReset filters the list.
					if (m_isEX == false && m_questEXMode == QUES_EX_MODE.MODE_EX) {
						m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
					}
					if (m_isUEX == false && m_questEXMode == QUES_EX_MODE.MODE_UEX) {
						m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
					}
					
						
					questReset();

					// Location visits use the panel dimmer, and other modes the full-screen one.
					if (m_LocationNo > 0) {
						m_backBlack.SetActive(true);
					} else {
						m_backBlackAll.SetActive(true);
					}
					Menu.SetBackVisilbe(false);
					m_beganX = 0;
					m_imageEpisodeObj.SetActive(true);
					m_questObject.SetActive(true);

					GameObject RightArrow2 = m_questObject.transform.FindChild("QuestArrowRight").gameObject;
					RightArrow2.SetActive(false);
					GameObject LeftArrow2 = m_questObject.transform.FindChild("QuestArrowLeft").gameObject;
					LeftArrow2.SetActive(false);
					GameObject RightArrow3 = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowRight").gameObject;
					RightArrow3.SetActive(false);
					GameObject LeftArrow3 = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowLeft").gameObject;
					LeftArrow3.SetActive(false);

					m_questInfoImage.SetActive(true);
					Vector2 pos = m_questInfoImage.GetComponent<RectTransform>().anchoredPosition;
					// The info panel starts at x 600 and slides to 0 in
					// EPISODE_SELECT_QUESTINFO_SCALE.
					pos.x = 600;
					m_questInfoImage.GetComponent<RectTransform>().anchoredPosition = pos;

					GameObject shadowImage = m_questObject.transform.FindChild("QuestListImage/ShadowImage").gameObject;
					
					Vector3 questArrowLocalPos = new Vector3(266f, -207f, 0f);

					// EX用の矢印表示
					if (m_isEX || m_isUEX) {
							
						// ひとまず座標固定値
						questArrowLocalPos.x += -157f;
						// When a tier switch is available, the quest arrow base moves by (-157,
						// 11) from (266, -207) and the EX switch shows the current tier. Otherwise
						// the switch is reset to NORMAL and hidden along with the shadow.
						questArrowLocalPos.y += 11f;
						RightArrow2.GetComponent<PrirovelArrowMerker>().SetBasePosition(questArrowLocalPos);
						m_EXChangeBase.SetActive(true);
						EXChange.MODE exMode = EXChange.MODE.MODE_NORMAL;
						if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
							exMode = EXChange.MODE.MODE_EX;
						}else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
							exMode = EXChange.MODE.MODE_UEX;
						}

						m_EXChangeBase.GetComponent<EXChange>().SetParam(m_isUEX, exMode);
						shadowImage.SetActive(true);
					} else {
						RightArrow2.GetComponent<PrirovelArrowMerker>().SetBasePosition(questArrowLocalPos);
						m_EXChangeBase.GetComponent<EXChange>().SetParam(m_isUEX, EXChange.MODE.MODE_NORMAL);
						m_EXChangeBase.SetActive(false);
						shadowImage.SetActive(false);
					}

					GameObject epPartsTopArrow = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowTop").gameObject;
					GameObject epPartsBottomArrow = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowBottom").gameObject;
					epPartsTopArrow.SetActive(false);
					epPartsBottomArrow.SetActive(false);

					if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE)) {
						// チュートリアルのタップの矢印を削除
						if (m_isTutorial) {
							Tutorial.Instance.DeleteFingerAnime();
						}
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_02);
					}else if (Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE)) {
						// チュートリアルのタップの矢印を削除
						if (m_isTutorial) {
							Tutorial.Instance.DeleteFingerAnime();
						}
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.QUEST_03_02);
					}

					if (m_isTutorial == false) {
						GameObject close = m_imageEpisodeObj.transform.FindChild("ButtonClose").gameObject;
						close.GetComponent<Button>().interactable = true;
					}
					// Coming from the carousel, m_scale is already 1 and only the slides animate.
					// Coming straight from EPISODE_SELECT_INIT, m_scale is still 0 and grows by 10
					// per second.
					m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
						

					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE:
				{
					// Slide-in of the quest list. Scale goes to 1 at 10 per second, the panel
					// moves to (0, -78), the info panel from x 600 to 0, the strip from (-500,
					// -150) to (0, -190), and the centred icon to (-90, -260) at 0.8 scale. The
					// slot label goes to (-180, -205). The step ends only when every part has
					// arrived.
					bool isQuestScaleEnd = true;
					
					// 拡大率の調整
					float questEndScale = 1.0f; 
					float questScaleSpeed = speed;
					float questMoveSpeed = speed;
					float questImageMoveSpeed = speed;
					
					if (m_scale < questEndScale) {
						m_scale += questScaleSpeed * Time.deltaTime;
					}
					if (m_scale >= questEndScale) {
						m_scale = questEndScale;
					} else {
						isQuestScaleEnd = false;
					}
					Vector3 vScale = m_imageEpisodeObj.GetComponent<RectTransform>().localScale;
					//大きさ調節
					vScale.x = m_scale;
					vScale.y = m_scale;
					m_imageEpisodeObj.GetComponent<RectTransform>().localScale = vScale;
					m_backBlack.GetComponent<RectTransform>().localScale = vScale;
					
					//位置の調整（表示前の位置から開始位置に移動）
					Vector3 vPos = m_imageEpisodeObj.transform.localPosition;
					Vector3 startPos3 = new Vector3(m_firstPos.x, m_firstPos.y, 0);
					Vector3 endPos = new Vector3(0, -78, 0);

					Vector3 lenPos = endPos - startPos3;
					vPos += lenPos * questMoveSpeed * Time.deltaTime;
					//チームダイアログ表示の場合
					if(m_startTeamSelect){
						// On the return-to-team path the panel jumps to its final position instead
						// of sliding.
						m_imageEpisodeObj.transform.localPosition = new Vector3(endPos.x, endPos.y ,m_imageEpisodeObj.transform.localPosition.z);
					}
					if ((lenPos.x >= 0 && vPos.x >= endPos.x) || (lenPos.x <= 0 && vPos.x <= endPos.x)) {
						if ((lenPos.y >= 0 && vPos.y >= endPos.y) || (lenPos.y <= 0 && vPos.y <= endPos.y)) {
							m_imageEpisodeObj.transform.localPosition = new Vector3(endPos.x, endPos.y ,m_imageEpisodeObj.transform.localPosition.z);
							m_firstPos = Vector3.zero;
						} else {
							m_imageEpisodeObj.transform.localPosition = new Vector3(vPos.x, vPos.y,m_imageEpisodeObj.transform.localPosition.z);
							isQuestScaleEnd = false;
						}
					} else {
						m_imageEpisodeObj.transform.localPosition = new Vector3(vPos.x, vPos.y,m_imageEpisodeObj.transform.localPosition.z);
						isQuestScaleEnd = false;
					}

					//クエスト情報
					Vector2 startQuestListPos = new Vector2(600, 80);
					Vector2 endQuestListPos = new Vector2(0, 80);
					Vector2 lenQuestListPos = endQuestListPos - startQuestListPos;

					Vector2 questListPos = m_questInfoImage.GetComponent<RectTransform>().anchoredPosition;
					// Moves at 5 times the offset per second, about 0.2 s. Once x reaches 0 both
					// coordinates snap.
					questListPos += lenQuestListPos * 5f * Time.deltaTime;		// 調整
					if(questListPos.x <= endQuestListPos.x){
						questListPos.x = endQuestListPos.x;
						questListPos.y = endQuestListPos.y;
					}else{
						isQuestScaleEnd = false;
					}
					m_questInfoImage.GetComponent<RectTransform>().anchoredPosition = questListPos;

					//画面下左側のリスト
					Vector2 startGreidPos = new Vector2(-500,-150);
					Vector2 endGreidPos = new Vector2(0, -190);
					Vector2 lenGreidPos = endGreidPos - startGreidPos;

					Vector2 greidPos = m_questListImage.GetComponent<RectTransform>().anchoredPosition;
					greidPos += lenGreidPos * 5f * Time.deltaTime;						// 調整
					if(greidPos.x >= endGreidPos.x || greidPos.y <= endGreidPos.y){
						greidPos.x = endGreidPos.x;
						greidPos.y = endGreidPos.y;
						//ほかのクエストがあれば
						GameObject renObject = m_questObject.transform.FindChild("QuestArrowRight").gameObject;
						GameObject lenObject = m_questObject.transform.FindChild("QuestArrowLeft").gameObject;
						// Quest arrows show only when there is more than one quest to scroll to.
						if(m_questObjectList.Count>1){
							renObject.SetActive(true);
							lenObject.SetActive(true);
						}else{
							renObject.SetActive(false);
							lenObject.SetActive(false);
						}
					}else{
						isQuestScaleEnd = false;
					}
					m_questListImage.GetComponent<RectTransform>().anchoredPosition = greidPos;

					//エピソードアイコンを左下へ
					Vector2 startEpisodePos = new Vector2(episodeIconPosX, episodeIconPosY);
					Vector2 endEpisodePos = new Vector2(-90,-260);
					Vector2 lenEpisodePos = endEpisodePos - startEpisodePos;
				
					GameObject moveEpisodeObject = m_episodeObjectList[m_selectEpisodeObjectIndex];
					Vector2 episodePos = moveEpisodeObject.GetComponent<RectTransform>().anchoredPosition;
					episodePos += lenEpisodePos * questImageMoveSpeed * Time.deltaTime;
					if(episodePos.x <= endEpisodePos.x || episodePos.y <= endEpisodePos.y){
						episodePos.x = endEpisodePos.x;
						episodePos.y = endEpisodePos.y;
					}else{
						isQuestScaleEnd = false;
					}

					Vector3 episodeScale = moveEpisodeObject.transform.localScale;
					// The icon shrinks by 2 per second to 0.8. An icon already below 0.8 is left
					// as it is.
					if(episodeScale.x >= 0.8f){
						episodeScale.x -= Time.deltaTime * 2;	// 調整
						if(episodeScale.x <= 0.8f){
							episodeScale.x = 0.8f;
						}else{
							isQuestScaleEnd = false;
						}
						episodeScale.y = episodeScale.x;
					}
					moveEpisodeObject.transform.localScale = episodeScale;
					moveEpisodeObject.GetComponent<RectTransform>().anchoredPosition = episodePos;

					//上下のエピソードアイコン
					float startEpiPosX = FIRST_EP_ICON_X_1;
					if(m_isEpisodeIconMini){
						startEpiPosX = FIRST_EP_ICON_X_2;
					}
					Vector2 startEpiPos = new Vector2(startEpiPosX, FIRST_EP_ICON_Y);
					Vector2 endEpiPos = new Vector2(END_EP_ICON_X, END_EP_ICON_Y);
					Vector2 lenEpiPos = endEpiPos - startEpiPos;
				
					GameObject epNowObject = m_mainEpImage;
					Vector2 epNowPos = epNowObject.GetComponent<RectTransform>().anchoredPosition;
					epNowPos += lenEpiPos * questImageMoveSpeed * Time.deltaTime;

					bool isEpiScaleEnd = false;
					if(m_isEpisodeIconMini){
						if(epNowPos.x >= endEpiPos.x){
							isEpiScaleEnd = true;
						}
					}else{
						if(epNowPos.x <= endEpiPos.x){
							isEpiScaleEnd = true;
						}
					}

					if(isEpiScaleEnd || epNowPos.y <= endEpiPos.y){
						epNowPos.x = endEpiPos.x;
						epNowPos.y = endEpiPos.y;
					}else{
						isQuestScaleEnd = false;
					}
					epNowObject.GetComponent<RectTransform>().anchoredPosition = epNowPos;
					if (isQuestScaleEnd) {
						m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE;
					}
					break;
				}
                case EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE:
				{
					// チュートリアルのデモが終了してたら
					if (m_isTutorial && Tutorial.Instance.IsEndDemo() && Tutorial.Instance.IsFingerAnime() == false) {
						// 選択中のクエストに指アニメーションを表示
						foreach (questObject q in m_questObjectList) {
							int tmpQuestNo = q.QuestDetail.QuestNo;
							if (m_selectQuestNo == tmpQuestNo) {
								GameObject tmpObj = q.QuestIcon;
								Tutorial.Instance.SetTapFingerAnime(tmpObj, new Vector3(0, -10, -1), "Quest", 0, 0, "Default");
							}
						}
					}

					//次へボタン押したときの処理
					if(m_questInfoImage.GetComponent<QuestInfo>().IsNext()){
						// The info panel's next button goes straight to helper selection and
						// clears any pending back. During an unfinished tutorial demo the press is
						// consumed with no effect.
						m_IsBack = false;
						m_questInfoImage.GetComponent<QuestInfo>().SetNext(false);
						if(m_isTutorial && Tutorial.Instance.IsEndDemo() == false){
							return ;
						}
						Menu.SetBackVisilbe(true);
						m_step = EPISODE_STEP.EPISODE_HELPER_SELECT_INIT;
						return ;
					}else{
						
						// Outside tutorials, tapping the small episode icon in the corner acts as
						// back.
						if(m_episodeObjectList.Count > 0 && m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().IsTouch){
							m_episodeObjectList[m_selectEpisodeObjectIndex].GetComponent<EpisodeIcon>().IsTouch = false;
							if(m_isTutorial == false){
								m_IsBack = true;
							}
						}

						//OMOIに戻る
						if (m_IsBack) {
							m_questInfoImage.GetComponent<QuestInfo>().SetNext(false);
							// Quest-only mode has no episode lists to return to, so back closes
							// the scene. Otherwise the side slots come back, the tier switch
							// hides, and the carousel scales in again.
							if (m_Mode == EPISODE_MODE.MODE_QUEST_ONLY) {
								m_IsBack = false;
								onClose();
								return ;
							} else {
								m_IsBack = false;

								m_questObject.SetActive(false);
								m_questInfoImage.SetActive(false);
								GameObject priObj = m_imageEpisodeObj.transform.FindChild("TopEpImage").gameObject;
								GameObject secObj = m_imageEpisodeObj.transform.FindChild("BottomEpImage").gameObject;
								if(m_isOption){
									secObj.SetActive(true);
									m_episodeBottomObject.SetActive(true);
								}
								if(m_isSpecial && m_isMain){
									priObj.SetActive(true);
									m_episodeTopObject.SetActive(true);
								}
									
								m_EXChangeBase.SetActive(false);

								// The episode number is unchanged, so setEpisode only refreshes
								// the arrows and bookkeeping, without reloading the heroine.
								setEpisode(m_selectEpNo);
								m_questInfoImage.GetComponent<QuestInfo>().SetNext(false);
								m_step = EPISODE_STEP.EPISODE_SELECT_SCALE;
								return ;
							}
						}
						else {
							// Quest taps wait while a common alert is open.
							if (CommonAlert.CheckEnable()) {
								return ;
							}

							// クエスト一覧内にある、指定のクエストを押下判定を調べる
							int indexQ = 0;
							foreach (questObject q in m_questObjectList) {
								if (q.IsTouch) {

									int touchQuestNo = q.QuestDetail.QuestNo;
									q.IsTouch = false;
									if (m_isTutorial && Tutorial.Instance.IsEndDemo() == false) {
										return ;
									}
									//アイコン押下した場合
									if (m_selectQuestNo == touchQuestNo) {
										// Tapping the quest already selected starts it. For an
										// item cost, the stock is checked first: item 2000001
										// against PlayerParameterCache.GetZeni(), other items
										// against the ItemCache count. A shortfall shows an alert
										// and stops here. Item 2000003 skips this check and is
										// handled in team selection.
										QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_selectQuestNo);
										//消費アイテムがあるなら
										if(questDetail.ConsumeItemNo > 0){
											//消費アイテム
											int consumeItemNo = questDetail.ConsumeItemNo;
											EmissionItemDetail emissionItemDetail = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(consumeItemNo);
											if (emissionItemDetail != null){
												int itemNo = emissionItemDetail.ItemNo;
												ItemDetail itemDetail = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(itemNo);

												//アイテムが存在する場合は
												if(itemDetail != null && itemNo != 2000003){
													if( itemNo == 2000001 )
													{
														if(questDetail.ConsumeItemCnt > PlayerParameterCache.GetZeni())
														{
															string text = LocalizedString.Get("noStartNoItem");
															text = string.Format(text, itemDetail.Name);
															CommonAlert.Show( text, CommonAlert.CA_YES, null, null, null, "O K");
															return ;
														}
													}
													else if( itemNo != 2000001 )
													{
														//アイテム
														ItemClass item = ItemCache.Find(itemNo);

														bool result = false;
														if( item != null && item.ItemCnt >= questDetail.ConsumeItemCnt )
														{
															result = true;
														}

														if(!result)
														{
															string text = LocalizedString.Get("noStartNoItem");
															text = string.Format(text, itemDetail.Name);
															CommonAlert.Show( text, CommonAlert.CA_YES, null, null, null, "O K");
															return ;
														}
													}
												}
											}
										}

										m_questInfoImage.GetComponent<QuestInfo>().SetNext(false);
										Menu.SetBackVisilbe(true);
										m_step = EPISODE_STEP.EPISODE_HELPER_SELECT_INIT;
										return ;
									}
								
									// Tutorials allow only tapping the selected quest.
									if (m_isTutorial) {
										return ;
									}
								
									//違うアイコンの場合
									int moveIndex = (m_questObjectList.Count - 1) - indexQ;
									int endQuestX = (int)(moveIndex * questLength);
									m_moveEndX = endQuestX;
									setQuest(touchQuestNo);
									m_questInfoImage.GetComponent<QuestInfo>().SetQuestNo(touchQuestNo);
									foreach (questObject obj in m_questObjectList) {
										if (obj.QuestDetail.QuestNo == m_selectQuestNo) {
											obj.QuestIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
										} else {
											obj.QuestIcon.transform.localScale = Vector3.one;
										}
									}
									m_isTouchBegan = false;
									m_addX = 0;
									return ;
								}
								indexQ++;
							}

							//EX変更アイコン押下
							if (m_EXChangeBase.GetComponent<EXChange>().IsTouch()) {
								// While the tier switch is being touched, the focus pulse, heroine
								// animation and tier check below wait.
								return ;
							}
							
							// The focus frame pulses between 1.0 and 1.1 following (cos t + 1) /
							// 2, with t growing by 10 per second, about 1.6 pulses per second. It
							// stays at 1 while the strip is being dragged.
							if (m_isTouchBegan && m_addX != 0) {
								m_foucusImage.transform.localScale = Vector3.one;
							}else{
								double sin = m_questIconTimer;
								var rate = ((float)Math.Cos(sin) + 1) * 0.5f;
								float scale = 1.0f + rate * 0.1f;
								m_foucusImage.transform.localScale = new Vector3(scale, scale, 1.0f);
							}

							updateChara();

							bool isUpdate = false;

							// A change in the switch's mode sets the new tier and runs the
							// slide-in again. The strip is rebuilt with that tier's saved quest,
							// or the last one, and m_isNoTimeMoveQuest makes the strip jump to it
							// instead of easing.
							if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_EX) {
								m_questEXMode = QUES_EX_MODE.MODE_EX;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							} else if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_UEX) {
								m_questEXMode = QUES_EX_MODE.MODE_UEX;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							} else if (m_questEXMode == QUES_EX_MODE.MODE_EX && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_UEX) {
								m_questEXMode = QUES_EX_MODE.MODE_UEX;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_EX) {
								m_questEXMode = QUES_EX_MODE.MODE_EX;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							} else if (m_questEXMode == QUES_EX_MODE.MODE_EX && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_NORMAL) {
								m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX && m_EXChangeBase.GetComponent<EXChange>().getMode() == EXChange.MODE.MODE_NORMAL) {
								m_questEXMode = QUES_EX_MODE.MODE_NORMAL;
								isUpdate = true;
								m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_SCALE;
							}

							if (isUpdate) {
								m_selectQuestNo = 0;
								questReset();
								setQuest(m_selectQuestNo);
								m_isNoTimeMoveQuest = true;
							}
						}
					}
					break;
				}
                case EPISODE_STEP.EPISODE_HELPER_SELECT_INIT:
				{
					Menu.SetBackVisilbe(true);
					// The helper list is created once, parented to the Canvas and reused on later
					// visits. onClose destroys it.
					if (m_isHelperSelectCreate == false) {
						m_helperListObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("HelperList", typeof(GameObject), "Quest")) as GameObject;
						m_isHelperSelectCreate = true;
						m_helperListObj.transform.SetParent(m_Canvas.transform);
						resetPriority();
					}
					m_imageEpisodeObj.SetActive(false);

					Vector3 helperLocalScale = m_helperListObj.GetComponent<RectTransform>().localScale;
					helperLocalScale.x = 0;
					helperLocalScale.y = 0;
					m_helperListObj.GetComponent<HelperList>().SetStart();
					m_helperListObj.SetActive(true);

					// とりあえずクエスト情報をセットしておく
					m_helperListObj.GetComponent<HelperList>().SetQuestNo(m_selectQuestNo);

					//暗幕を消す
					m_backBlack.SetActive(false);
					m_backBlackAll.SetActive(false);
					m_step = EPISODE_STEP.EPISODE_HELPER_SELECT_UPDATE;
					
					// The return-to-team path skips helper choice, because EPISODE_SELECT_INIT
					// already restored the helper.
					if (m_startTeamSelect) {
						m_helperListObj.SetActive(false);
						m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_INIT;
					}
					if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE)) {
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_03);
					}else if (Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE)) {
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.QUEST_03_03);
				
					}
					if (m_isTutorial) {
						Tutorial.Instance.DeleteFingerAnime();
					}
					break;
				}
				case EPISODE_STEP.EPISODE_HELPER_SELECT_UPDATE:
				{
					//戻る判定
					if (m_helperListObj.GetComponent<HelperList>().IsBack()) {
						m_helperListObj.GetComponent<HelperList>().SetBack(false);
						m_helperListObj.SetActive(false);
						m_step = EPISODE_STEP.EPISODE_SELECT_QUESTINFO_INIT;
						m_IsBack = false;
						return ;
					}

					//ヘルパー選択
					string friendCode = m_helperListObj.GetComponent<HelperList>().GetSelectFriendCode();
					if (friendCode != string.Empty) {
						m_helperListObj.GetComponent<HelperList>().SetSelectFriendCode(string.Empty);
						HelperClass helper = HelperCache.Find(friendCode);
						if (helper != null) {
							m_selectHelperData = helper;
							m_helperListObj.SetActive(false);
							m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_INIT;
							return ;
						}
					}

					break;
				}
				case EPISODE_STEP.EPISODE_TEAM_SELECT_INIT:
				{
					// The team screen is created once. Its starting team is m_QuestSelectTeam when
					// that is positive, otherwise the team saved in TeamCache.
					if (m_isTeamSelectCreate == false) {
						m_teamSelectObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("TeamSelect", typeof(GameObject), "Quest")) as GameObject;
						m_teamSelectObj.transform.SetParent(m_Canvas.transform);
						m_isTeamSelectCreate = true;
						if(m_QuestSelectTeam <= 0){
							m_selectTeamNo = TeamCache.SelectTeamNo;
						}else{
							m_selectTeamNo = m_QuestSelectTeam;
						}
						resetPriority();
					}

					// SetStart receives the current helper, quest and team on every entry,
					// including after returning from a popup.
					m_teamSelectObj.GetComponent<TeamSelect>().SetStart(m_selectHelperData, m_selectQuestNo, m_selectTeamNo);
					m_teamSelectObj.SetActive(true);

					m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE;
					if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE)) {
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_04);
					}else if (Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE)) {
						Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.QUEST_03_04);
				
					}
					if (m_isTutorial) {
						Tutorial.Instance.DeleteFingerAnime();
					}

					break;
				}
				case EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE:
				{
					// The return-to-team flag is used up once the team screen is running.
					if (m_startTeamSelect) {
						m_startTeamSelect = false;
					}
					// The chosen team number is read every frame so it is current when decide or
					// team setup is pressed.
					m_selectTeamNo = m_teamSelectObj.GetComponent<TeamSelect>().GetSelectTeamNo();

					//戻る判定
					if (m_teamSelectObj.GetComponent<TeamSelect>().IsBack()) {
						m_teamSelectObj.GetComponent<TeamSelect>().SetBack(false);
						m_teamSelectObj.SetActive(false);
						m_step = EPISODE_STEP.EPISODE_HELPER_SELECT_INIT;
						return ;
					}
					//決定が押下された
					if (m_teamSelectObj.GetComponent<TeamSelect>().IsDecide()) {
						// Decide. For an item cost, items 2000003 and 2000001 open a confirmation
						// popup whose Yes passes through EPISODE_START_UPDATE, and other items
						// start directly if enough are held. For stamina, the campaign-adjusted
						// cost is checked first against StaminaMax, then against the displayed
						// stamina.
						m_teamSelectObj.GetComponent<TeamSelect>().SetDecide(false);
						PlayerParameterClass player = PlayerParameterCache.GetAll();
						QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(m_selectQuestNo);
						int vit = questDetail.Vit;

						// スタミナ軽減
						List<CampaignDetail> campaignList = new List<CampaignDetail>();
						if (CampaignUtil.IsRunning(CampaignType.QuestStaminaDOWN, ref campaignList)) {
							foreach (CampaignDetail d in campaignList) {
								if (d.EpisodeNo == m_selectEpNo) {
									// Same rounding up as the quest icon. Example: Vit 15 × 0.5
									// gives 8.
									vit = (int)Math.Ceiling(vit * d.CampaignValue);
									break;
								}
							}
						}
						//消費アイテムの確認
						if(questDetail.ConsumeItemNo > 0){
							//消費アイテム
							int consumeItemNo = questDetail.ConsumeItemNo;
							EmissionItemDetail emissionItemDetail = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(consumeItemNo);
							if (emissionItemDetail != null){
								int itemNo = emissionItemDetail.ItemNo;
								if( itemNo == 2000003 )
								{
									SoundManager.Play(289, -1, 100, false, false);
									StartSpecialQuestPopup.ShowStartQuestGem( onPopupYes, onPopupNo, questDetail.ConsumeItemCnt );
									m_step = EPISODE_STEP.EPISODE_START_UPDATE;
								}
								else if( itemNo == 2000001 )
								{
									if(player.Zeni >= questDetail.ConsumeItemCnt ){
										SoundManager.Play(289, -1, 100, false, false);
										StartSpecialQuestPopup.ShowStartQuestZeni( onPopupYes, onPopupNo, questDetail.ConsumeItemCnt );
										m_step = EPISODE_STEP.EPISODE_START_UPDATE;
									}
								}
								else
								{
									//アイテム
									ItemClass item = ItemCache.Find(itemNo);
									if( item != null ){
										if(item.ItemCnt >= questDetail.ConsumeItemCnt ){
											Menu.SetInvalidTouchBlack(true);
											m_step = EPISODE_STEP.EPISODE_DEMO_PRE_INIT;
										}
									}
								}
							}
						}else if (vit > player.StaminaMax) {
							// 消費スタミナMAX超えポップアップ
							m_step = EPISODE_STEP.EPISODE_NO_STAMINA_INIT2;
						} else if (PlayerParameterCache.GetDisplayStamina() >= vit) {
							// Enough stamina. Input is blocked and the start request is sent as a
							// first attempt, with m_isRetry false.
							Menu.SetInvalidTouchBlack(true);

							m_isRetry = false;

							m_step = EPISODE_STEP.EPISODE_DEMO_PRE_INIT;
						} else {
							// スタミナが足りないポップアップにおくる
							m_step = EPISODE_STEP.EPISODE_NO_STAMINA_INIT;
						}
						return ;
					}
					// The team setup button passes the location, quest, helper friend code, mode
					// and team to SetTeam.OpenFromQuest, then closes this scene.
					if (m_teamSelectObj.GetComponent<TeamSelect>().IsMoveSetTeam()) {
						m_teamSelectObj.GetComponent<TeamSelect>().SetMoveSetTeam(false);

						PFSceneManager.Instance.LoadSceneAdditive("SetTeam");

						// ヘルパーのフレンドコード取得
						string friendCode = string.Empty;
						// m_selectHelperData must be set at this point. Helper selection or the
						// return path in EPISODE_SELECT_INIT sets it.
						friendCode = m_selectHelperData.FriendCode;

						int teamNo = m_teamSelectObj.GetComponent<TeamSelect>().GetSelectTeamNo();
						SetTeam.OpenFromQuest(m_LocationNo, m_selectQuestNo, friendCode, m_Mode, teamNo);
						onClose();
						return ;
					} else {
						if (m_isTutorial && Tutorial.Instance.IsEndDemo() && Tutorial.Instance.IsFingerAnime() == false) {
							GameObject tmpObj = m_teamSelectObj;
							Tutorial.Instance.SetTapFingerAnime(tmpObj, new Vector3(0, -340, -1), "Quest", 0, 0, "Default");
						}
					}
					break;
				}
				case EPISODE_STEP.EPISODE_START_UPDATE:
				{
					// Waits on the cost confirmation popup. Yes starts the quest, and No returns
					// to team selection.
					if(m_IsNext)
					{
						m_IsNext = false;
						Menu.SetInvalidTouchBlack(true);
						m_isRetry = false;
						m_step = EPISODE_STEP.EPISODE_DEMO_PRE_INIT;
					}
					else if(m_IsBack)
					{
						m_IsBack = false;
						m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE;
					}
					break;
				}
				case EPISODE_STEP.EPISODE_DEMO_PRE_INIT:
				{
					// Blocks menu input, makes sure the Tips scene is loaded and told the quest,
					// and stores under SaveChacheKey whether a shortcut mode was used. It then
					// sends the start request and waits in EPISODE_LOAD_UPDATE for
					// startQuestDelegate.
					Menu.SetInvalidTouch(true);
					SoundManager.Play(289, -1, 100, false, false);
					if (m_isTutorial) {
						Tutorial.Instance.OnCloseDemo();
						Tutorial.Instance.DeleteFingerAnime();
					}
					
					if (!PFSceneManager.Instance.GetScene("Tips")) {
						PFSceneManager.Instance.LoadSceneAdditive("Tips").GetComponent<Tips>();
					}
					Tips tips = PFSceneManager.Instance.GetScene("Tips").GetComponent<Tips>();
					tips.SetQuestCharacter(m_selectQuestNo);

					// ショートカットの場合は1を保存する
					int save = 0;
					if(m_Mode == EPISODE_MODE.MODE_SHORT_CUT || m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST){
						save = 1;
					}
					LocalCache.Instance.Add(SaveChacheKey, save);

					// クエスト開始
					HelperClass helperData = m_selectHelperData;
					LeaderCardClass helperCardData = m_selectHelperData.LeaderCard;
					// The helper's leader card stats go with the request. m_isRetry marks a resend
					// after a failed attempt.
					GameRequest.Quest.StartQuest(
						m_selectQuestNo, 
						m_selectTeamNo, 
						helperData.FriendCode,
						helperCardData.Serial,
						helperCardData.ItemNo,
						helperCardData.RareNo,
						helperCardData.CardLevel,
						helperCardData.Status,
						helperCardData.Attack,
						helperCardData.Hp,
						helperCardData.Recover,
						helperCardData.LimitbreakHp,
						helperCardData.LimitbreakAttack,
						helperCardData.LimitbreakRecover,
						helperCardData.SpecialAttackLevel,
						helperCardData.Style1No,
						helperCardData.Style1Lv,
						helperCardData.Style2No,
						helperCardData.Style2Lv,
						string.Empty,
						startQuestDelegate, null ,m_isRetry);
					LoadIndicator.Instance.Show(true, false);
					m_step = EPISODE_STEP.EPISODE_LOAD_UPDATE;
					break;
				}
				case EPISODE_STEP.EPISODE_DEMO_PRE_UPDATE:
				{
					// Once the demo ends, a battle that is already ready starts at once. Otherwise
					// the load steps wait for the request.
					if (Demo.Demo.IsEndDemo()) {
						Demo.Demo.OnClose();
						if (m_isReady) {
							onNext();
							return;
						} else {
							m_step = EPISODE_STEP.EPISODE_LOAD_INIT;
							return;
						}
					}
					break;
				}
				case EPISODE_STEP.EPISODE_LOAD_INIT:
				{
					LoadIndicator.Instance.Show(false, false);
					m_step = EPISODE_STEP.EPISODE_LOAD_UPDATE;
					break;
				}
				case EPISODE_STEP.EPISODE_LOAD_UPDATE:
				{
					// Polls until startQuestDelegate has built the battle parameters and set
					// m_isReady.
					if (m_isReady) {
						onNext();
						return;
					}
					break;
				}
				case EPISODE_STEP.EPISODE_ERROR_INIT:
				{
					// Shows m_errorMessage with retry and cancel. The answers arrive through
					// onPopupYes and onPopupNo.
					m_IsBack = false;
					m_IsNext = false;
					CommonAlert.Show(m_errorMessage, CommonAlert.CA_YESNO, onPopupYes, onPopupNo, null,
						CommonAlert.SELECT_RETRY_POPUP_YES, CommonAlert.SELECT_RETRY_POPUP_NO);
					m_step = EPISODE_STEP.EPISODE_ERROR_UPDATE;
					break;
				}
                case EPISODE_STEP.EPISODE_ERROR_UPDATE:
				{
					// startQuestDelegate also lands here after a failure. Retry loads Tips again
					// if it was finished and resends the request with m_isRetry set. Cancel
					// returns to team selection.
					if (m_IsNext) {
						m_IsNext = false;
						//もう一回引くを設定するため
						m_isRetry = true;
						if (!PFSceneManager.Instance.GetScene("Tips")) {
							PFSceneManager.Instance.LoadSceneAdditive("Tips").GetComponent<Tips>();
						}
						m_step = EPISODE_STEP.EPISODE_DEMO_PRE_INIT;
					}else if (m_IsBack) {
						m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE;
						m_isRetry = false;
						return ;
					}
					break;
				}
				case EPISODE_STEP.EPISODE_NO_STAMINA_INIT:
				{
					// Opens the stamina popup scene. EPISODE_NO_STAMINA_UPDATE returns to team
					// selection once that scene is gone.
					PFSceneManager.Instance.LoadSceneAdditive("UmehoshiPopup");
					UmehoshiPopup.ShowPopupStamina();
					SoundManager.Play(289, -1, 100, false, false);
					m_step = EPISODE_STEP.EPISODE_NO_STAMINA_UPDATE;
					break;
				}
				case EPISODE_STEP.EPISODE_NO_STAMINA_INIT2:
				{
					// The cost exceeds maximum stamina. The alert's Yes handler,
					// onStaminaPopupYes, sets the step back to team selection, and
					// EPISODE_NO_STAMINA_UPDATE2 only waits for it.
					CommonAlert.Show(string.Format(LocalizedString.Get("noStamina")), CommonAlert.CA_YES, onStaminaPopupYes, null, null, CommonAlert.SELECT_DEFAULT_POPUP_YES);
					m_step = EPISODE_STEP.EPISODE_NO_STAMINA_UPDATE2;
					break;
				}
				case EPISODE_STEP.EPISODE_NO_STAMINA_UPDATE:
				{
					if (!PFSceneManager.Instance.GetScene("UmehoshiPopup")) {
						m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE;
						return;
					}
					break;
				}
				case EPISODE_STEP.EPISODE_NO_STAMINA_UPDATE2:
				{
					break;
				}
				case EPISODE_STEP.EPISODE_OPTION_OPTION:
				{
					//エピソード画面に戻ったら再度起動
					GameObject epiObj = PFSceneManager.Instance.GetScene(m_optionName);
					if(epiObj == null){
						m_imageEpisodeObj.SetActive(true);

						//エピソード画面にもどる時
						m_scale = 0f;
						Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);

						m_step = EPISODE_STEP.EPISODE_SELECT_INIT;
					}else{
						m_backBlack.SetActive(false);
						m_backBlackAll.SetActive(false);
						m_imageEpisodeObj.SetActive(false);
					}
					break;
				}
                }

                // エピソードを表示非表示レベルで管理
				if (m_step < EPISODE_STEP.EPISODE_SELECT_UPDATE 
				|| m_step > EPISODE_STEP.EPISODE_SELECT_WAIT ) {

					// Outside the carousel steps (EPISODE_SELECT_UPDATE through
					// EPISODE_SELECT_WAIT), only the selected pooled icon is visible. The carousel
					// steps manage the neighbours themselves.
					int TIndex = 0;
					for (int j = 0; j < m_episodeObjectList.Count; j++) {
						// 表示非表示の操作
						if (TIndex == m_selectEpisodeObjectIndex) {
							m_episodeObjectList[TIndex].SetActive(true);
						} else {
							m_episodeObjectList[TIndex].SetActive(false);
						}
						TIndex++;
					}
				}

				if(m_isTutorial == false){
					// Until every started background and heroine load has called back, the close
					// button and menu stay locked.
					if (m_loadCnt < m_loadCntMax) {
						m_buttonClose.GetComponent<Button>().interactable = false;
						Menu.SetInvalidTouchBlack(true);
					} else {
						m_buttonClose.GetComponent<Button>().interactable = true;
						Menu.SetInvalidTouchBlack(false);
					}
				}

                // 表示状態なら、タッチの判定を取る
				if (m_step >= EPISODE_STEP.EPISODE_DEMO_PRE_INIT) {
					// From the start request onward, no icon updates, strip easing or back
					// handling run.
					return;
                }

				foreach (GameObject episodeObj in m_episodeObjectList) {
					episodeObj.GetComponent<EpisodeIcon>().Update();
                }
				if(m_isSpecial && m_isMain){
					m_episodeTopObject.GetComponent<EpisodeIcon>().Update();
				}
				if(m_isOption){
					m_episodeBottomObject.GetComponent<EpisodeIcon>().Update();
				}
				
                // クエストの内容変化は表示しないようにする
                if (!m_isTouchBegan) {
                    // When the strip is not being dragged, m_beganX moves toward m_moveEndX at
                    // 1000 units per second. m_isNoTimeMoveQuest makes it jump there in one frame
                    // and drops any drag offset.
                    if (m_beganX > m_moveEndX) {
                        if (m_isNoTimeMoveQuest) {
                            m_addX = 0;
                            m_beganX = m_moveEndX;
                            m_isNoTimeMoveQuest = false;
                        }
                        m_beganX -= Time.deltaTime * 1000;
                        if (m_beganX < m_moveEndX) {
                            m_beganX = m_moveEndX;
                        }
                    } else if (m_beganX < m_moveEndX) {
						if (m_isNoTimeMoveQuest) {
							m_addX = 0;
							m_beganX = m_moveEndX;
							m_isNoTimeMoveQuest = false;
						}
						m_beganX += Time.deltaTime * 1000;
                        if (m_beganX > m_moveEndX) {
                            m_beganX = m_moveEndX;
                        }
                    }
                }

                // クエスト情報画面をタッチ中の場合は移動
                if (m_step == EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE) {
                    //x調整
                    //左端で止める　プラス側へいかない
                    float moveX = m_beganX + m_addX;
                    // The strip x is m_beganX plus the live drag, clamped to 0..(count - 1) × 140.
                    // The drag offset is trimmed to match, so a release at the clamp commits the
                    // clamped value. Example: 4 quests allow 0 to 420.
                    float questMaxX = (m_questObjectList.Count - 1) * questLength;
                    float questMinX = 0;

                    if (moveX > questMaxX) {
                        moveX = questMaxX;
                        m_addX = moveX - m_beganX;
                    } else if (moveX < questMinX) {
                        moveX = questMinX;
                        m_addX = moveX - m_beganX;
                    }

                    Vector2 pos = m_questIconObject.GetComponent<RectTransform>().anchoredPosition;
                    Vector2 movePos = new Vector2(moveX, pos.y);
                    m_questIconObject.GetComponent<RectTransform>().anchoredPosition = movePos;
                }

                //バックボタンでも戻る
				if (m_IsBack == false && m_buttonClose.activeSelf && m_buttonClose.GetComponent<Button>().interactable) {
                    // The device back button works like the close button, but only when that
                    // button is usable and no tips, indicator, limit, stamina or demo scene,
                    // character detail or alert is open.
                    if (PFSceneManager.Instance.GetScene("Tips")) {
                        return;
                    }
					if (PFSceneManager.Instance.GetScene("DummyIndicator")) {
						return;
					}
					if (PFSceneManager.Instance.GetScene("CharaMaxPopup")) {
						return;
					}
					if (PFSceneManager.Instance.GetScene("UmehoshiPopup")) {
						return;
					}
					if (PFSceneManager.Instance.GetScene("Demo")) {
						return;
					}
					if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable()) {
						return;
					}
					if (CommonAlert.CheckEnable()) {
						return;
					}

					var sceneManager = PFSceneManager.Instance;

					bool result = sceneManager.IsBackPressed(gameObject);
					if (result) {
						SoundManager.Play(278, -1, 100, false, false);
						m_IsBack = true;
					}
				}
            }
		
		//エピソードアイコン配置場所
		private void setEpisodeIcon(int selectEpIndex, GameObject setEpObject)
		{
			// 画面が変わっている場合は、データだけ更新
			List<int> list = m_episodeDetailList;
			// Puts the episode at selectEpIndex of the current list onto a pooled icon, and does
			// nothing if the icon already shows it. A positive number shows the episode, 0 the
			// notice icon, and a negative number hides the icon. The colour follows the centred
			// slot.
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
				list = m_subEpisodeDetailList;
			}
			
	    	int episodeNo = list[selectEpIndex];
			EpisodeDetail epInfo = setEpObject.GetComponent<EpisodeIcon>().EpsodeDetail;

			bool isChangeEpisode = false;
			if (epInfo == null) {
				isChangeEpisode = true;
			} else if (epInfo.EpisodeNo != episodeNo) {
				isChangeEpisode = true;
			}
			if (isChangeEpisode) {
				// エピソードNo0は通知アイコン
				if (episodeNo > 0){
									
					// エピソード番号からEpisodeDetail情報を取得
					EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(episodeNo);
					setEpObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
					setEpObject.SetActive(true);
				}else if (episodeNo == 0){
					setEpObject.GetComponent<EpisodeIcon>().SetNotice();
					setEpObject.SetActive(true);
				}else{
					setEpObject.SetActive(false);
				}

				if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN){
					setEpObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
				}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
					setEpObject.GetComponent<EpisodeIcon>().SetIconColor("yellow");
				}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_OPTION){
					setEpObject.GetComponent<EpisodeIcon>().SetIconColor("red");
				}
			}
		}

		//エピソードごとのクエスト選択位置を保存しておく
		private void savePosition(int episodeNo, int questNo)
		{
			// Stores questNo as the current tier's selection in the episode's position record.
			// With episode 0 and a positive quest, the quest's own episode is selected first and
			// used instead. The record must exist, because List.Find returns null otherwise.
			if (episodeNo == 0 && questNo > 0) {
				QuestDetail questDetail = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(questNo);
				episodeNo = questDetail.EpisodeNo;
				setEpisode(episodeNo);
			}

			//エピソード情報を取得
			episodePosData findData = m_episodePosDataList.Find(x => x.EpisodeNo == episodeNo);
			if (m_questEXMode == QUES_EX_MODE.MODE_EX) {
				findData.SelectEXMode = QUES_EX_MODE.MODE_EX;
				findData.SelectQuestEXNo = questNo;
			} else if (m_questEXMode == QUES_EX_MODE.MODE_UEX) {
				findData.SelectEXMode = QUES_EX_MODE.MODE_UEX;
				findData.SelectQuestUEXNo = questNo;
			} else if (m_questEXMode == QUES_EX_MODE.MODE_NORMAL) {
				findData.SelectEXMode = QUES_EX_MODE.MODE_NORMAL;
				findData.SelectQuestNo = questNo;
			}
		}

		//エピソードごとのクエスト選択位置を返す
		private episodePosData loadPosiiton(int episodeNo)
		{
			//エピソード情報を取得
			episodePosData saveData = m_episodePosDataList.Find(x => x.EpisodeNo == episodeNo);
			// Null when the episode has no record. Callers read its fields directly.
			return saveData;
		}

		//エラーポップアップ「いいえ」
		private void onPopupNo()
		{
			// Shared No and cancel callback. It raises m_IsBack, which the waiting error or
			// confirmation step consumes.
			m_IsBack = true;
		}

		//エラーポップアップ「はい」
		private void onPopupYes()
		{
			// Shared Yes callback for the notice alert, the cost confirmation and the retry alert.
			// The waiting step consumes m_IsNext.
			m_IsNext = true;
		}

		// スタミナ不足ポップアップで不足する場合
		private void onStaminaPopupYes()
		{
			// Returns to team selection, leaving EPISODE_NO_STAMINA_UPDATE2.
			m_step = EPISODE_STEP.EPISODE_TEAM_SELECT_UPDATE;
		}

		//バトルに飛ぶ
		private void onNext()
		{
			// Starts the battle with the parameters startQuestDelegate built, then closes this
			// scene with false so the Battle preload is kept.
			Menu.OnClose();
			GameObject controller = PFSceneManager.Instance.LoadSceneAdditive("BattleController");
			
			controller.GetComponent<BattleController>().StartBattle(m_battleParam, m_enemyParam);
			onClose(false);
		}

		//アプリ強制にもどる「はい」
		private void yesCall() {
			// Passed to the forced-move check in startQuestDelegate. It closes the scene when
			// called.
			onClose();
		}

		// クエスト開始リクエストの結果
		private void startQuestDelegate(RequestParameter _parameter)
		{
			// If the request handler reports a forced move, only the indicator is hidden here and
			// yesCall is left to act.
			if(GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall)) {
				LoadIndicator.Instance.Hide(false);
				return ;
			}

			//リクエスト失敗
			if (_parameter != null && _parameter.IsFailed) {
				// Failure. The indicator and Tips are removed, touch is unblocked, and the step
				// waits in EPISODE_ERROR_UPDATE. A retryable error offers retry or cancel.
				// Otherwise a single button maps to cancel through onPopupNo.
				LoadIndicator.Instance.Hide(false);

				//Tipsシーンを削除
				GameObject manual = PFSceneManager.Instance.GetScene("Tips");
				if(manual != null)
				{
					manual.GetComponent<Tips>().Finish(false);
				}

				Menu.SetInvalidTouchBlack(false);

				m_step = EPISODE_STEP.EPISODE_ERROR_UPDATE;
				//リクエスト失敗（リトライ有り）
				if (_parameter.EnableRetry) {
					string errText = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
					m_IsBack = false;
					m_IsNext = false;
					CommonAlert.Show(errText, CommonAlert.CA_YESNO, onPopupYes, onPopupNo, null,
						CommonAlert.SELECT_RETRY_POPUP_YES, CommonAlert.SELECT_RETRY_POPUP_NO);
					Debug.LogWarning(_parameter.Error);
				} else {
					// リトライ無し
					CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, onPopupNo, null, null,
						CommonAlert.SELECT_POPUP_YES);

					m_isRetry = false;
				}
				return;
			}
			//リクエスト成功
			m_isRetry = false;
			// Success. m_isReady lets the load steps call onNext. The team is saved to TeamCache
			// and its leader serial copied into the player parameters.
			m_isReady = true;
			// チームNo保存
			TeamCache.SelectTeamNo = m_selectTeamNo;
			// リーダーシリアル
			int teamNo = TeamCache.SelectTeamNo;
			TeamClass teamData = TeamCache.Find(teamNo);
			long leaderSerial = teamData.LeaderSerial;
			PlayerParameterClass player = PlayerParameterCache.GetAll();
			player.LeaderSerial = leaderSerial;

			EnemyParam enemyParam = new EnemyParam();
			// レスポンス抜き出し
			Hashtable res = _parameter.Response;
			// Parses result.roundData. Each round holds enemy teams, each with an enemy number and
			// an optional dropList. Without a result dictionary, EnemyParam keeps only its
			// defaults.
			if (res["result"] is IDictionary) {
				IDictionary resData = res["result"] as IDictionary;
				IList roundData = resData["roundData"] as IList;
				int battleNo = 0;
				// battleNo becomes the battle ticket. TryParse leaves 0 if the value is not a
				// number.
				Int32.TryParse(resData["battleNo"].ToString(), out battleNo);
				enemyParam.BattleTicket = battleNo;
				int roundNum = roundData.Count;
				enemyParam.Rounds = new EnemyParam.RoundParam[roundNum];
				// ラウンド
				int roundCnt = 0;
				foreach (Dictionary<string, object> round in roundData) {
					EnemyParam.RoundParam roundParam = new EnemyParam.RoundParam();
					IList enemyData = round["enemyData"] as IList;
					int enemyTeamNum = enemyData.Count;
					roundParam.Enemies = new EnemyParam.EnemyTeam[enemyTeamNum];
					int teamCnt = 0;
					foreach (Dictionary<string, object> enemyTeam in enemyData) {
						EnemyParam.EnemyTeam team = new EnemyParam.EnemyTeam();
						int enemyNo = JsonUtil.getIntValue(enemyTeam, "enemyNo");
						team.EnemyNo = enemyNo;

						// ドロップ
						if (enemyTeam.ContainsKey("dropList")) {
							IList dropList = enemyTeam["dropList"] as IList;
							if (dropList != null) {
								int dropNum = dropList.Count;
								EnemyParam.DropItem[] drop = new EnemyParam.DropItem[dropNum];
								int dropCnt = 0;
								foreach (Dictionary<string, object> dropData in dropList) {
									EnemyParam.DropItem item = new EnemyParam.DropItem();
									item.itemNo = JsonUtil.getIntValue(dropData, "itemNo");
									item.cardLevel = JsonUtil.getIntValue(dropData, "cardLevel");
									item.charaStyleNo1 = JsonUtil.getIntValue(dropData, "charaStyleNo1");
									item.charaStyleNo2 = JsonUtil.getIntValue(dropData, "charaStyleNo2");
									item.itemCnt = JsonUtil.getIntValue(dropData, "itemCnt");
									drop[dropCnt] = item;
									dropCnt++;
								}
								team.DropList = drop;
							}
						}
						roundParam.Enemies[teamCnt] = team;
						teamCnt++;
					}
					enemyParam.Rounds[roundCnt] = roundParam;
					roundCnt++;
				}
			}
			m_enemyParam = enemyParam;

			BattleParam param = new BattleParam();
			param.QuestNo = m_selectQuestNo;
			// Room for six team cards, filled in order from result.teamParam.cards.
			param.players = new BattleParam.PlayerTeam[6];
			if (res["result"] is IDictionary) {
				IDictionary resData = res["result"] as IDictionary;
				IDictionary teamParam = resData["teamParam"] as IDictionary;
				IList list = teamParam["cards"] as IList;
				int playerCnt = 0;
				foreach (Dictionary<string, object> player_cell in list) {
					BattleParam.PlayerTeam pTeam = new BattleParam.PlayerTeam();
					long cardSerial = JsonUtil.getLongValue(player_cell, "cardSerial");
					pTeam.CardSerial = cardSerial;
					pTeam.CardNo = JsonUtil.getIntValue(player_cell, "itemNo");
					pTeam.Atk = JsonUtil.getIntValue(player_cell, "attack");
					pTeam.Hp = JsonUtil.getIntValue(player_cell, "hp");
					pTeam.Recover = JsonUtil.getIntValue(player_cell, "recover");
					pTeam.Style1No = JsonUtil.getIntValue(player_cell, "styleNo1");
					pTeam.Style1Lv = JsonUtil.getIntValue(player_cell, "styleLevel1");
					pTeam.Style2No = JsonUtil.getIntValue(player_cell, "styleNo2");
					pTeam.Style2Lv = JsonUtil.getIntValue(player_cell, "styleLevel2");

					int sp = JsonUtil.getIntValue(player_cell, "specialAttackLevel");
					Debug.Log("serial :"+cardSerial);
					Debug.Log("SpecialAttackLevel : "+sp);
					pTeam.AttackSpLevel = sp;

					CardDetail cardData = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(pTeam.CardNo);
					if (cardData != null) {
						SpecialAttackDetail spData = SingletonBehaviour<Master>.Instance.FindEntity<SpecialAttackEntity>().Find(cardData.SpecialAttackNo);
						// The special attack turn count comes from the card's master turn range
						// and the level sent back. A card missing from master keeps the default.
						int spTurn = CardCache.GetSpTurn(spData.LevelTurnMin, spData.LevelTurnMax, sp, spData.SpecialAttackLevelMax);
						pTeam.AttackSpTurn = spTurn;
					}
					// ヘルパーのカードの場合
					if (cardSerial < 0) {
						//チュートリアルの場合
						if (Tutorial.Instance.IsTutorialStep(TutorialStep.END) == false) {
							// A negative serial marks the helper card. During the tutorial it
							// always gets friendStatus 1; afterwards it gets 1 only if the
							// helper's FriendStatus is 3 or more.
							pTeam.friendStatus = 1;
						} else {
							//フレンド状態を確認
							if (m_selectHelperData.FriendStatus >= 3) {
								pTeam.friendStatus = 1;
							} else {
								pTeam.friendStatus = 0;
							}
						}
					}
					param.players[playerCnt] = pTeam;
					playerCnt++;
				}

			}
			m_battleParam = param;
		}

		/// <summary>
		/// タッチイベント
		/// </summary>
		/// <param name="_info">タッチ情報</param>
		private void TouchFunc(TouchInfo _info) {
			// 表示終わってなかったら反応しない
			if (m_step >= EPISODE_STEP.EPISODE_DEMO_PRE_INIT) {
				// Touches are ignored from the start request onward, during a slot switch, while
				// an alert is open, and in tutorials anywhere except the quest list.
				return ;
			}
			if (m_step == EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON) {
				return ;
			}
			if (CommonAlert.CheckEnable()) {
				return ;
			}
			if (m_isTutorial && m_step != EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE){
				return ;
			}
			// A None event, an open character detail or an open info panel ends any press. In
			// steps after the carousel, the release commits the strip drag and snaps to the next
			// 140-unit step in the drag direction, selecting the quest that lands at x 0. In the
			// carousel it just ends the press, and Update springs the icon back or slides it.
			if(_info.TouchType == TouchEventType.None || PRIROVEL.CharaDetail.CharaDetail.CheckEnable() || m_questInfoImage.GetComponent<QuestInfo>().IsInfo()){
				//何も触っていない場合
				if (m_isTouchBegan) {
					if(m_step > EPISODE_STEP.EPISODE_SELECT_UPDATE){
						m_beganX = m_beganX + m_addX;
						m_addX = 0;
						// 距離などの調整
						float length = _info.DevicePos.x - m_touchPosition.x;
						// 新しい座標に移動
						int indexQ = (int)(m_beganX / questLength);
						int diffX = (int)(m_beganX - indexQ * questLength);
						if (length > 0) {
							// 正の場合
							m_moveEndX = (int)(m_beganX + (questLength - diffX));
							indexQ++;
							int selectIndex = (m_questObjectList.Count - 1) - indexQ;
							if (selectIndex < 0) {
								selectIndex = 0;
							}

							// On a right snap, only indices below the last are selected, after a
							// negative index has been clamped to 0.
							if (selectIndex < m_questObjectList.Count - 1) {
								int setQuestNo = m_questObjectList[selectIndex].QuestDetail.QuestNo;
								if (m_step == EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE && m_selectQuestNo != setQuestNo) {
									setQuest(setQuestNo);
								}
							}

						} else if (length < 0) {
							// 負の場合

							m_moveEndX = (int)(m_beganX - diffX);
							int selectIndex = (m_questObjectList.Count - 1) - indexQ;
							if (selectIndex >= 0 && selectIndex <= m_questObjectList.Count - 1) {
								int setQuestNo = m_questObjectList[selectIndex].QuestDetail.QuestNo;
								if (m_step == EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE && m_selectQuestNo != setQuestNo) {
									setQuest(setQuestNo);
								}
							}
						}
					
						foreach (questObject obj in m_questObjectList) {
							if (obj.QuestDetail.QuestNo == m_selectQuestNo) {
								obj.QuestIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
							} else {
								obj.QuestIcon.transform.localScale = Vector3.one;
							}
						}
					}
					m_isTouchBegan = false;
				}
			// エピソード選択中の場合
			} else if (m_step == EPISODE_STEP.EPISODE_SELECT_UPDATE) {
				// タッチ中にタッチ判定がなくなった場合
				if (m_isTouchBegan && _info.TouchType == TouchEventType.Moved && m_epTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false) {
					// A move that leaves the episode touch area ends the drag.
					m_isTouchBegan = false;
				}
				// タッチ開始
				if (!m_isTouchBegan && m_epAddX == 0 && m_epTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began)) {
                    // A new drag starts only once the previous one has settled, with m_epAddX back
                    // to 0.
                    m_isEpMove = false;
					m_isTouchBegan = true;
					m_touchPosition = _info.DevicePos;
				} else if (m_isTouchBegan &&
					(m_epTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved))
						) {

					//拠点とスペシャルの場合は
					if(m_isEpisodeIconMini){
						// In the mini layout, a vertical move of more than 50 units
						// (episodeIconTopPosX) in positive y, or less than -50, switches slots.
						// The slot index, icon contents and positions change first, then
						// EPISODE_SELECT_MOVE_EPISODE_ICON animates them home.
						float _lx = _info.DevicePos.y - m_touchPosition.y;
					
						if(_lx > (episodeIconTopPosX)){
							changeUpEpisodeIconPos();
							setEpisodeIconPos();
							m_isTouchBegan = false;
							moveEpisodeIconPos(true);
							m_step = EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON;
							return ;
						}else if(_lx < -50){
							changeDownEpisodeIconPos();
							setEpisodeIconPos();
							m_isTouchBegan = false;
							moveEpisodeIconPos(false);
							m_step = EPISODE_STEP.EPISODE_SELECT_MOVE_EPISODE_ICON;
							return ;
						}
					}

					// エピソードが２つ以上あれば
					if (m_episodeObjectList.Count <= 1) {
						return ;
					}

					// Horizontal drag offset for Update's carousel logic. It is set only when two
					// or more pooled icons exist.
					m_epAddX = _info.DevicePos.x - m_touchPosition.x;
				}

				// クエスト画面の場合
			} else if (m_step == EPISODE_STEP.EPISODE_SELECT_QUESTINFO_UPDATE) {

				// 移動量
				if (m_isTouchBegan) {
					// Live strip drag, which Update adds to m_beganX.
					m_addX = _info.DevicePos.x - m_touchPosition.x;
				}

				if (m_isTutorial == false) {
					if (m_questObjectList.Count > 1) {
						if (m_EXChangeBase.GetComponent<EXChange>().IsTouch()) {
							m_isTouchBegan = false;
							return ;
						}
						// クエストボタン押下
						if (m_isTouchBegan == false
						&& m_questTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began)) {
							// While EX quests exist, a press on the tier switch does not start a
							// strip drag.
							if (m_EXChangeTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began) == false || m_isEX == false) {
								m_isTouchBegan = true;
								m_touchPosition = _info.DevicePos;
							}
						} else if (m_isTouchBegan 
						&& m_questTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved)) {
							if (m_EXChangeTouchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false || m_isEX == false) {
								// 全ての拡大を解除しておく
								foreach (questObject obj in m_questObjectList) {
									// Dragging resets every icon to scale 1. The release enlarges
									// the selected one again.
									obj.QuestIcon.transform.localScale = Vector3.one;
								}
							} 
						}
					}
				}

				// クエストの判定
				float touchAddX = m_addX;
				// With one quest, the tap threshold in CheckTouch ignores the drag offset.
				if (m_questObjectList.Count <= 1) {
					touchAddX = 0;
				}

				foreach (questObject quest in m_questObjectList) {
					// 座標はクエスト一覧の座標分移動しているので
					quest.CheckTouch(_info, touchAddX);
				}
			}
		}

		// 地域詳細とかシーンで下になってしまうので、手動でリセットかけておく
		/// <summary>
		/// 優先度を調整する
		/// </summary>
		private void resetPriority()
		{
			//上部メニューを前面に
			if (m_LocationNo <= 0) {
				// Moves Canvas children to the end of the sibling order, so the later ones draw on
				// top: the header (only without a location), then quest detail, helper list and
				// team screen.
				GameObject menu = GameObject.Find("MOUI_Header(Clone)");
				if (menu != null) {
					menu.transform.SetAsLastSibling();
				}
			}
			//詳細画面
			if (m_questDetailImage != null) {
				m_questDetailImage.transform.SetAsLastSibling();
			}
			//ヘルパー
			if (m_helperListObj != null) {
				m_helperListObj.transform.SetAsLastSibling();
			}
			//パーティー画面
			if (m_teamSelectObj != null) {
				m_teamSelectObj.transform.SetAsLastSibling();
			}
		}

		// 引数のクエストをセットする
		private void setQuest(int questNo)
		{
			// Selects questNo. moveQuest may start a map move first. Then 0 resolves to the last
			// icon, the strip target becomes that icon's offset, the info panel gets the quest,
			// the selected icon is scaled to 1.2, and the choice is saved for the episode and
			// tier.
			moveQuest(questNo);

			// 0指定で、現在選択しているのが選ばれている
			if (questNo <= 0) {
				// With an empty list and questNo 0, nothing is selected.
				int questIndex = m_questObjectList.Count - 1;
				if (questIndex < 0) {
					return ;
				}
				questNo = m_questObjectList[questIndex].QuestDetail.QuestNo;
			}

			m_selectQuestNo = questNo;
			m_questInfoImage.GetComponent<QuestInfo>().SetQuestNo(questNo);

			// If questNo is not in the list, indexQ ends at Count and the target becomes -140.
			int indexQ = 0;
			foreach (questObject obj in m_questObjectList) {
				//指定のクエストオブジェクトがあったら
				if (m_selectQuestNo == obj.QuestDetail.QuestNo) {
					break ;
				}
				indexQ++;
			}
			

			int moveIndex = (m_questObjectList.Count - 1) - indexQ;
			int endQuestX = (int)(moveIndex * questLength);
			m_moveEndX = endQuestX;

			// クエスト情報表示時は
			if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT || m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
				QuestLocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(questNo);
				int moveLocationNo = location.LocationNo;
				GameObject fildMap = PFSceneManager.Instance.GetScene("FieldMap");
				// フィールドマップが表示されていたら
				if (fildMap != null && moveLocationNo > 0 && m_moveLocationNo != moveLocationNo) {
					FieldMap field = fildMap.GetComponent<FieldMap>();
					LocationDetail moveLocation = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(moveLocationNo);
					if (moveLocation == null) {
						return ;
					}
					int moveAreaNo = moveLocation.AreaNo;
					field.MoveRequest(moveAreaNo, moveLocationNo, questNo, (FieldMapCharaBase charaBase, FieldMapCharaBase.Request request) => {
						m_isMoveWait = false;
					});
				}
			}

			// クエスト情報画面に値を入れて、クエストを有効に
			if (m_selectQuestNo > 0) {
				//クエストの詳細もセット
				m_questInfoImage.GetComponent<QuestInfo>().SetQuestDetailObj(m_questDetailImage);
				m_questInfoImage.GetComponent<QuestInfo>().SetQuestNo(m_selectQuestNo);

				foreach (questObject obj in m_questObjectList) {
					if (obj.QuestDetail.QuestNo == m_selectQuestNo) {
						obj.QuestIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
					} else {
						obj.QuestIcon.transform.localScale = Vector3.one;
					}
				}
				savePosition(m_selectEpNo, m_selectQuestNo);
			}
		}

		// 引数のクエストへ移動（描画の場所は移動しない）
		private bool moveQuest(int questNo)
		{
			// クエスト情報表示時は
			if (m_Mode == EPISODE_MODE.MODE_SHORT_CUT || m_Mode == EPISODE_MODE.MODE_SHORT_CUT_QUEST) {
				// Only in shortcut modes. When the quest's location differs from the last one
				// requested, it asks the field map to move there, records the location, sets the
				// wait flag, and switches to EPISODE_SELECT_WAIT. Returns whether a move started.
				// The quest must have a location record.
				QuestLocationDetail location = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().Find(questNo);
				int moveLocationNo = location.LocationNo;
				GameObject fildMap = PFSceneManager.Instance.GetScene("FieldMap");
				// フィールドマップが表示されていたら
				if (fildMap != null && moveLocationNo > 0 && m_moveLocationNo != moveLocationNo) {
					m_moveLocationNo = moveLocationNo;
					FieldMap field = fildMap.GetComponent<FieldMap>();
					LocationDetail moveLocation = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(moveLocationNo);
					if (moveLocation == null) {
						return false;
					}
					int moveAreaNo = moveLocation.AreaNo;
					m_isMoveWait = true;
					field.MoveRequest(moveAreaNo, moveLocationNo, questNo, (FieldMapCharaBase charaBase, FieldMapCharaBase.Request request) => {
						m_isMoveWait = false;
					});
					m_step = EPISODE_STEP.EPISODE_SELECT_WAIT;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// エピソードをセットする
		/// </summary>
		/// <param name="epsodeNo">エピソードの番号</param>
		private void setEpisode(int epsodeNo)
		{
			//エピソードのNoをもとに表示位置を選択する
			int indexEp = 0;
			// Selects an episode. It finds the episode's index in the current list and updates the
			// episode arrows. When the number changes to a positive one, it reloads the heroine
			// sprite and speech bubble. It also remembers the last main or special episode for
			// slot switches.
			List<int> list = m_episodeDetailList;
			if (m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL) {
				list = m_subEpisodeDetailList;
			}
			// A number that is not in the list leaves the index unchanged.
			foreach (int value in list) {
				if (value == epsodeNo) {
					if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
						m_selectSubEpIndex = indexEp;
					}else{
						m_selectEpIndex = indexEp;
					}
					break ;
				}
				indexEp++;
			}

			//左右の矢印を消す
			int eIndex = m_selectEpIndex;
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
				eIndex = m_selectSubEpIndex;
			}
			GameObject rightEpisodeArrowImage = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowRight").gameObject;
			GameObject leftEpisodeArrowImage = m_imageEpisodeObj.transform.FindChild("EpisodePartsArrowLeft").gameObject;
			// Arrows show only with more than one pooled icon and more than one list entry, and
			// the one at the matching end is hidden.
			if(m_episodeObjectList.Count > 1){

				rightEpisodeArrowImage.SetActive(true);
				leftEpisodeArrowImage.SetActive(true);

				if(list.Count > 1){
					//移動先をきめる
					if (eIndex >= list.Count - 1) {
						rightEpisodeArrowImage.SetActive(false);
					} else if (eIndex <= 0) {
						leftEpisodeArrowImage.SetActive(false);
					}
				}else{
					rightEpisodeArrowImage.SetActive(false);
					leftEpisodeArrowImage.SetActive(false);
				}
			}else{
				rightEpisodeArrowImage.SetActive(false);
				leftEpisodeArrowImage.SetActive(false);
			}

			//ヒロインの位置と吹き出し
			GameObject epSerifImageLeft = m_serifBaseImageLeft;
			GameObject epSerifImageRight = m_serifBaseImageRight;

			//マスターから読み込む
			EpisodeDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(epsodeNo);	

			//エピソード情報がない場合
			if(detail == null){
				// Episode 0 or an unknown number hides the bubbles and the heroine. In the option
				// slot the arrows are hidden too.
				epSerifImageLeft.SetActive(false);
				epSerifImageRight.SetActive(false);
				m_questCharaShadowImage.SetActive(false);
				
				//拠点機能の場合は左右の矢印を消す
				if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_OPTION){
					rightEpisodeArrowImage.SetActive(false);
					leftEpisodeArrowImage.SetActive(false);
				}
			}
			
			if (m_selectEpNo != epsodeNo && epsodeNo > 0) {
				m_questCharaShadowImage.SetActive(false);
				m_isSerifStart = false;
				// Each heroine load is counted, so Update keeps the close button locked until
				// LoadEndDelegateChara runs.
				m_loadCntMax++;
				SingletonBehaviour<ResourceManager>.Instance.LoadAsync(detail.CharaTexture, typeof(Sprite), "Quest", LoadEndDelegateChara, null);

				//位置変更
				Vector2 toPos = m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition;
				
				string fontName = "DF-TokuButoGothic-W10003";
				// One character number uses a different font.
				if(detail.CharaNo == 318){
					fontName = "DF-KouIn-W4";
				}
				
				// A position of 0 or 1 puts the heroine at x -140 with the left bubble, and any
				// other position at x 140 with the right bubble. Both bubbles start at scale 0,
				// and updateChara grows them after the sprite loads.
				if(detail.CharaPosition <= 1)
				{
					toPos.x = FIRST_EP_ICON_X_1;
					epSerifImageLeft.SetActive(true);
					epSerifImageRight.SetActive(false);
					
					GameObject messageTextLeft = epSerifImageLeft.transform.FindChild("Text").gameObject;
					messageTextLeft.GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(detail.CharaSpeech);
					messageTextLeft.GetComponent<Text>().font = Resources.Load<Font>(fontName);


					epSerifImageLeft.SetActive(true);
					epSerifImageRight.SetActive(false);

					epSerifImageLeft.transform.localScale = new Vector3(0 , 0, 1);
					epSerifImageRight.transform.localScale = new Vector3(0 , 0, 1);

				}else{
					toPos.x = 140f;

					GameObject messageTextRight = epSerifImageRight.transform.FindChild("Text").gameObject;
					messageTextRight.GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(detail.CharaSpeech);
					messageTextRight.GetComponent<Text>().font = Resources.Load<Font>(fontName);

					epSerifImageLeft.SetActive(false);
					epSerifImageRight.SetActive(true);
					
					epSerifImageLeft.transform.localScale = new Vector3(0 , 0, 1);
					epSerifImageRight.transform.localScale = new Vector3(0 , 0, 1);
				}
				
				m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition = toPos;
			}

			m_selectEpNo = epsodeNo;
			// m_oldMainEp and m_oldSpEp let setEpisodeIconPos bring back the episode last shown in
			// each slot.
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN){
				m_oldMainEp = epsodeNo;
			}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
				m_oldSpEp = epsodeNo;
			}
		}

		public void LoadEndDelegateChara(LoadParameter _parameter)
		{
			// The callback is counted first, even on failure, so the load lock in Update is
			// released.
			m_loadCnt++;
			if (_parameter.IsFailed) {
				m_questCharaShadowImage.SetActive(false);
				return ;
			}
			m_questCharaShadowImage.SetActive(true);
			SoundManager.Play(343, -1, 100, false, false);

			//Imageを登録
			m_questCharaShadowImage.SetActive(true);
			GameObject questCharaDetailImage =m_imageEpisodeObj.transform.FindChild("EpisodeViewMaskImage/QuestCharaShadowImage/QuestCharaDetailImage").gameObject;
			questCharaDetailImage.SetActive(true);
			
			Sprite spr=_parameter.ResultObject as Sprite;
			m_questCharaShadowImage.GetComponent<Image>().sprite = spr;
			questCharaDetailImage.GetComponent<Image>().sprite = spr;
					
			//位置を表示ようにセット
			Vector2 toPos = m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition;
			// The heroine starts one image height below its resting y and updateChara raises it.
			// m_isSerifStart then lets the bubbles grow.
			toPos.y = m_charaY - m_questCharaShadowImage.GetComponent<RectTransform>().sizeDelta.y;
					
			m_questCharaShadowImage.GetComponent<RectTransform>().anchoredPosition = toPos;

			m_isSerifStart = true;
		}

		/// <summary>
		/// 地域をセットする
		/// </summary>
		/// <param name="locationNo">地域の情報</param>
		private void setLocation(int locationNo)
		{
			// Stores the location. A positive number hides the old background and starts loading
			// the new one, which m_loadCntMax counts.
			m_LocationNo = locationNo;

			//指定しない場合はそのまま終了
			if (locationNo == 0) {
				return;
			}

			//マスターから読み込む
			LocationDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(locationNo);	

			//切り替わるとBGが消える
			m_locationBGImage.SetActive(false);
			m_loadCntMax++;
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(detail.BgTexture, typeof(Sprite), "Quest", LoadEndDelegateBG, null);
		}
		
		public void LoadEndDelegateBG(LoadParameter _parameter)
		{
			// Counts the load, then shows the background one image width to the right of m_bgX so
			// that updateChara slides it in.
			m_loadCnt++;
			if (_parameter.IsFailed) {
				return ;
			}
			m_locationBGImage.SetActive(true);
			//背景を登録
			Sprite spr=_parameter.ResultObject as Sprite;
			m_locationBGImage.GetComponent<Image>().sprite = spr;
			
			//位置を表示ようにセット
			Vector2 toPos = m_locationBGImage.GetComponent<RectTransform>().anchoredPosition;
			toPos.x = m_bgX + m_locationBGImage.GetComponent<RectTransform>().sizeDelta.x;
										
			m_locationBGImage.GetComponent<RectTransform>().anchoredPosition = toPos;
		}

	

		/// <summary>
		/// エピソードアイコン配置指定
		/// </summary>
		private void setEpisodeIconPos()
		{

			// First corrects m_episodeIconPosIndex if it points at an empty slot. Then it fills
			// the centred pooled icon and the top and bottom icons for that arrangement, and
			// labels the three slot badges. Main centred: special on top, option at the bottom.
			// Special centred: main and option share top and bottom. Option centred: main on top
			// when special exists, otherwise at the bottom, and special at the bottom.
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN)
			{
				if(m_isMain == false){
					if(m_isSpecial){
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
					}else{
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
					}
				}
			}
			else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL)
			{
				if(m_isSpecial == false){
					if(m_isMain){
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
					}else{
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
					}
				}
			}
			else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_OPTION)
			{
				if(m_isOption == false){
					if(m_isMain){
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
					}else{
						m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
					}
				}
			}

			GameObject priObj = m_imageEpisodeObj.transform.FindChild("MiddleEpImage").gameObject;
			GameObject secObj = m_imageEpisodeObj.transform.FindChild("TopEpImage").gameObject;
			GameObject thirdObj = m_imageEpisodeObj.transform.FindChild("BottomEpImage").gameObject;

			//表示位置に切り替える
			switch (m_episodeIconPosIndex) {
				case EPISODE_ICON_POS.ICON_MAIN:

					if(m_isMain){
						int oldIndex = 0;
						// On a plain location open with no request and index 0, the main index
						// moves to the count of positive entries, and the episode shown is the one
						// before it. Example: the list [3, 5, 0] gives index 2 and shows episode
						// 5.
						if(m_QuestNo == 0 && m_EpisodeNo == 0){
							if(m_selectEpIndex == 0){
								List<int> list = m_episodeDetailList;
								int index = 0;
								foreach (int value in list) {
									// 0より大きい場合は、そのまま登録されているクエストの最大値の数値となる
									if (value > 0) {
										index++;
									}
								}
								m_selectEpIndex = index;
								oldIndex = m_selectEpIndex - 1;
							}
						}else{
							oldIndex = m_selectEpIndex;
						}

						int selectIndex = m_selectEpisodeObjectIndex;
						int episodeNo = m_episodeDetailList[oldIndex];
						// A main episode shown earlier overrides the computed one.
						if(m_oldMainEp > 0){
							episodeNo = m_oldMainEp;
						}
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(episodeNo);

						EpisodeDetail nextDetail = m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
						if (nextDetail == null || m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
							m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
						}
						m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetIconColor("silver");
						setEpisode(episodeNo);

						setColorIcon(priObj, EPISODE_ICON_POS.ICON_MAIN);
					}
					//スペシャルエピソードアイコン
					if(m_isSpecial){
						int oldIndex = m_selectSubEpIndex;
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_subEpisodeDetailList[oldIndex]);
						EpisodeDetail nextDetail = m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail;
						if (nextDetail == null || m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
							m_episodeTopObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
						}
						m_episodeTopObject.GetComponent<EpisodeIcon>().SetIconColor("yellow");

						setColorIcon(secObj, EPISODE_ICON_POS.ICON_SPECIAL);
					}
					//拠点機能エピソードアイコン
					if(m_isOption){
						m_episodeBottomObject.GetComponent<EpisodeIcon>().SetLocationOption(m_optionNo);
						m_episodeBottomObject.GetComponent<EpisodeIcon>().SetIconColor("red");
						setColorIcon(thirdObj, EPISODE_ICON_POS.ICON_OPTION);
					}
					break;
				case EPISODE_ICON_POS.ICON_SPECIAL:

					if(m_isSpecial){
						int oldIndex = m_selectSubEpIndex;
						int selectIndex = m_selectEpisodeObjectIndex;
						int episodeNo = m_subEpisodeDetailList[oldIndex];
						if(m_oldSpEp > 0){
							episodeNo = m_oldSpEp;
						}
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(episodeNo);
						EpisodeDetail nextDetail = m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
						if (nextDetail == null || m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
							m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
						}
						m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetIconColor("yellow");
						setEpisode(episodeNo);
						
						// 色味
						setColorIcon(priObj, EPISODE_ICON_POS.ICON_SPECIAL);
					}
					
					//メインクエストエピソードアイコン
					if(m_isMain){
						int oldIndex = m_selectEpIndex;
						if(m_isOption){
							EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_episodeDetailList[oldIndex]);

							EpisodeDetail nextDetail = m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail;
							if (nextDetail == null || m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
								m_episodeBottomObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
							}
							m_episodeBottomObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
							setColorIcon(thirdObj, EPISODE_ICON_POS.ICON_MAIN);

							m_episodeTopObject.GetComponent<EpisodeIcon>().SetLocationOption(m_optionNo);
							m_episodeTopObject.GetComponent<EpisodeIcon>().SetIconColor("red");
							setColorIcon(secObj, EPISODE_ICON_POS.ICON_OPTION);

						}else{
							EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_episodeDetailList[oldIndex]);
							EpisodeDetail nextDetail = m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail;
							if (nextDetail == null || m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
								m_episodeTopObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
							}
							m_episodeTopObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
							setColorIcon(secObj, EPISODE_ICON_POS.ICON_MAIN);
						}
					}else if(m_isOption){
						//拠点機能エピソードアイコン
						m_episodeBottomObject.GetComponent<EpisodeIcon>().SetLocationOption(m_optionNo);
						m_episodeBottomObject.GetComponent<EpisodeIcon>().SetIconColor("red");
						setColorIcon(thirdObj, EPISODE_ICON_POS.ICON_OPTION);
					}
					break;
				case EPISODE_ICON_POS.ICON_OPTION:
					
					//拠点機能エピソードアイコン
					if(m_isOption){
						int selectIndex = m_selectEpisodeObjectIndex;
						EpisodeDetail nextDetail = m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail;
						// The option setup is skipped only when the pooled icon shows an episode
						// number of 0 or below.
						if (nextDetail == null || m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo > 0) {
							m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetLocationOption(m_optionNo);
						}

						m_episodeObjectList[selectIndex].GetComponent<EpisodeIcon>().SetIconColor("red");
						// With the option centred, episode 0 is selected, which hides the heroine
						// and the arrows.
						setEpisode(0);

						setColorIcon(priObj, EPISODE_ICON_POS.ICON_OPTION);
					}

					//メインクエストエピソードアイコン
					if(m_isMain){
						int oldIndex = m_selectEpIndex;
						if(m_isSpecial){
							EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_episodeDetailList[oldIndex]);
							EpisodeDetail nextDetail = m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail;
							if (nextDetail == null || m_episodeTopObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
								m_episodeTopObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
							}
							m_episodeTopObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
							setColorIcon(secObj, EPISODE_ICON_POS.ICON_MAIN);

						}else{
							EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_episodeDetailList[oldIndex]);
							EpisodeDetail nextDetail = m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail;
							if (nextDetail == null || m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
								m_episodeBottomObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
							}
							m_episodeBottomObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
							setColorIcon(thirdObj, EPISODE_ICON_POS.ICON_MAIN);
						}
					}

					//スペシャルエピソードアイコン
					if(m_isSpecial){
						int oldIndex = m_selectSubEpIndex;
						EpisodeDetail episodeDetail = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>().Find(m_subEpisodeDetailList[oldIndex]);
						EpisodeDetail nextDetail = m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail;
						if (nextDetail == null || m_episodeBottomObject.GetComponent<EpisodeIcon>().EpsodeDetail.EpisodeNo != episodeDetail.EpisodeNo) {
							m_episodeBottomObject.GetComponent<EpisodeIcon>().SetEpisode(episodeDetail);
						}
						m_episodeBottomObject.GetComponent<EpisodeIcon>().SetIconColor("yellow");
						
						setColorIcon(thirdObj, EPISODE_ICON_POS.ICON_SPECIAL);
					}
					
					break;
            }
		}

		// アイコンの色を表示
		private void setColorIcon(GameObject obj, EPISODE_ICON_POS id)
		{
			// Labels a slot badge by slot kind, setting its tint, text colour and fixed title for
			// main, special or option, and activates it.
			GameObject buttonTitleObject = obj.transform.FindChild("Text").gameObject;
			switch (id) {
				case EPISODE_ICON_POS.ICON_MAIN:
					obj.GetComponent<Image>().color = new Color(0.9764706f,0.9411765f,0.3529412f);
					buttonTitleObject.GetComponent<Text>().color = new Color(1f, 0.7764706f, 0.29411766f);
					buttonTitleObject.GetComponent<Text>().text = "メイン";
					obj.SetActive(true);
					break;
				case EPISODE_ICON_POS.ICON_SPECIAL:
					obj.GetComponent<Image>().color = new Color(0.4862745f,1f,0.4627451f);
					buttonTitleObject.GetComponent<Text>().color = new Color(0.4862745f, 0.7764706f, 0.29411766f);
					buttonTitleObject.GetComponent<Text>().text = "スペシャル";
					obj.SetActive(true);
					break;
				case EPISODE_ICON_POS.ICON_OPTION:
					obj.GetComponent<Image>().color = new Color(0.9529412f,0.25490198f,0.25490198f);
					buttonTitleObject.GetComponent<Text>().color = new Color(1f, 0.60784316f, 0.41568628f);
					buttonTitleObject.GetComponent<Text>().text = "拠点機能";
					obj.SetActive(true);
					break;
			}
		}

		//エピソードポジション指定
		private void moveEpisodeIconPos(bool isUp)
		{
			// Swaps positions before the slot-switch animation, so
			// EPISODE_SELECT_MOVE_EPISODE_ICON only has to ease each icon back home. Moving up,
			// the centred icon takes the lower (or upper) position and the others rotate; moving
			// down is the reverse. The rotation depends on which slots exist.
			GameObject epObject = m_episodeObjectList[m_selectEpisodeObjectIndex];
			Vector2 epPos = epObject.GetComponent<EpisodeIcon>().GetPosition();

			// Slots that do not exist keep (0, 0) here. Those values are used only when the slot
			// exists.
			Vector2 bottomPos = new Vector2();
			if(m_isOption){
				bottomPos = m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition;
			}

			Vector2 topPos = new Vector2();
			if(m_isSpecial && m_isMain){
				 topPos = m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition;
			}

			//上移動
			if(isUp){

				//▼のエピソードを●に
				if(m_isOption){
					epObject.GetComponent<EpisodeIcon>().SetPosition(bottomPos.x, bottomPos.y);
					if(m_isSpecial && m_isMain){
						m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition = topPos;
					}else{
						m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition = epPos;
					}
				}else if(m_isSpecial && m_isMain){
					epObject.GetComponent<EpisodeIcon>().SetPosition(topPos.x, topPos.y);
				}

				//●のエピソードを▲に
				if(m_isSpecial && m_isMain){
					m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition = epPos;
				}
			}
			//下移動
			else
			{

				//▲のエピソードを●に
				if(m_isSpecial && m_isMain){
					epObject.GetComponent<EpisodeIcon>().SetPosition(topPos.x, topPos.y);
					if(m_isOption){
						m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition = bottomPos;
					}else{
						m_episodeTopObject.GetComponent<RectTransform>().anchoredPosition = epPos;
					}
				}else if(m_isOption){
					epObject.GetComponent<EpisodeIcon>().SetPosition(bottomPos.x, bottomPos.y);
				}

				//●のエピソードを▼に
				if(m_isOption){
					m_episodeBottomObject.GetComponent<RectTransform>().anchoredPosition = epPos;
				}
			}
		}

		//上移動の場合の調整
		private void changeUpEpisodeIconPos()
		{
			// Cycles the centred slot upward, skipping empty slots by the flags: main goes to
			// option or special, option to special or main, special to main or option.
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN){
				if(m_isOption){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
				}
			}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_OPTION){
				if(m_isSpecial){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
				}
			}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
				if(m_isMain){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
				}

			}
		}

		//下移動の場合の調整
		private void changeDownEpisodeIconPos()
		{
			// Reverse cycle: main goes to special or option, option to main or special, special to
			// option or main.
			if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_MAIN){
				if(m_isSpecial){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
				}
			}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_OPTION){
				if(m_isMain){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_SPECIAL;
				}
			}else if(m_episodeIconPosIndex == EPISODE_ICON_POS.ICON_SPECIAL){
				if(m_isOption){
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_OPTION;
				}else{
					m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;
				}
			
			}
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		private void onClose(bool isNotLoad = true)
		{
			// Tears the scene down. With isNotLoad true the Battle preload is cancelled; onNext
			// passes false to keep it. Tips is finished unless BattleController is already loaded.
			if (isNotLoad) {
				PFSceneManager.Instance.CancelPreload("Battle");
			}
			if(!PFSceneManager.Instance.GetScene("BattleController")){
				GameObject manual = PFSceneManager.Instance.GetScene("Tips");
				if(manual != null)
				{
					manual.GetComponent<Tips>().Finish(false);
				}
			}
			Menu.SetBackVisilbe(false);
			
			//ヘルパー選択
			Destroy(m_helperListObj);
			//チーム選択
			Destroy(m_teamSelectObj);
			//クエスト詳細情報画面
			Destroy(m_questDetailImage);

			// Clears the one-off quest and team request. The location, mode and other statics keep
			// their values until the next entry call.
			m_QuestNo = 0;
			m_startTeamSelect = false;
			m_QuestSelectTeam = 0;

			Menu.SetInvalidTouch(false);

			MapTouchAgent mapTA = SingletonBehaviour<MapTouchAgent>.Instance;
			if (mapTA) {
				mapTA.Valid("EpisodeList");
			}

			// Unloads every resource loaded under the Quest group, including the icon prefabs and
			// sprites used here.
			SingletonBehaviour<ResourceManager>.Instance.Unload("Quest");
			if(PFSceneManager.Instance.GetScene("UmehoshiPopup")){
				UmehoshiPopup.OnClose();
			}
			if(PFSceneManager.Instance.GetScene("Store")){
				Store.OnClose();
			}
			if(m_isTutorial){
				Menu.SetInvalidTouchBlack(false);
			}

			Tutorial.Instance.OnEnd();
			// The static close flag is cleared before unloading, so the next instance does not
			// close at once.
			m_CloseFlg = false;
			PFSceneManager.Instance.UnloadScene("EpisodeList");

		}
}
