/*
 * Runs the rival confirmation screen. It shows the chosen rival, the battle name and the player's
 * selected team, and lets the player swipe sideways through their teams before deciding.
 * PlayInAnimation must be called first: it fills the rival icon from PvpTop's rival list and
 * starts a staged entrance driven by startAnimationState in Update. Update pumps the TouchHandler
 * only once that state reaches FINISH, so swiping does nothing during the entrance. Two PvpTeam
 * panels take turns as the shown view and the incoming view. Each completed swipe writes the new
 * team to TeamCache.SelectTeamNo and re-checks whether the decide button is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class PvpRivalDecide : MonoBehaviour {
	public GameObject TouchArea;
	public GameObject RivalIconObj;
	public GameObject VsImageObj;
	public GameObject TeamObj;
	public UnityEngine.UI.Button DecideBtn;
	public UnityEngine.UI.Text BattleName;
	public UnityEngine.UI.Text Title;

	public ComViewBannerPos ComViewBannerPos;

	// タッチハンドラのエリア
	public TouchImage TouchImageArea;

	private struct ScrollInfo {
		public GameObject		obj;
		public PvpTeam			pvpTeam;
	}
	public PvpSelect PvpSelect;

	private PvpTop pvpTopScript;
	private PvpSetRivalIcon rivalIconScript;
	private ComWindowAnimation startAnm;
	private RectTransform vsImageRt;
	/// <summary>
	/// Entrance stages in order: WINDOW waits for the window slide callback, WAIT_TEAMANM and
	/// WAIT_VSANIM wait on subObjectCtrlTime before revealing the team and the VS image, and FINISH
	/// enables touch and runs the VS pulse.
	/// </summary>
	private enum StartAnimationState {
		NONE = 0,
		WINDOW,
		WAIT_TEAMANM,
		WAIT_VSANIM,
		FINISH,
	}
	private StartAnimationState	startAnimationState = StartAnimationState.NONE;
	private float				subObjectCtrlTime;				// 別オブジェクト制御用のタイマー
	private static float		scaleAnimTime = 0.12f;			// 対戦相手決定の倍率変更アニメ期間
	/// <summary>
	/// Dividing PI by the band length makes the sine in Update complete half a cycle every 0.12 s.
	/// </summary>
	private static float		scaleAnimSpeed = Mathf.PI / scaleAnimTime;	// 対戦相手決定の倍率変更アニメ速度
	/// <summary>
	/// Required ForceNo taken from the event and passed to the panels so that non-matching members
	/// are drawn as restricted; 0 means no restriction.
	/// </summary>
	private int					chkForceNo;

	private TouchHandler m_touch;

	private bool			isTouching = false;				// タッチ中はtrue
	private List<ScrollInfo> areaAbilityDrawList;
	/// <summary>
	/// Index (0 or 1) of the shown panel; the other panel is addressed as 1 - drawListIndex.
	/// </summary>
	private int				drawListIndex = 0;
	private int				mainDrawIndex = 0;
	/// <summary>
	/// Screen x where the touch began. It is not updated while dragging, so diff in touchFunc is
	/// the total displacement.
	/// </summary>
	private float			m_oldTouchPosX;
	public void Awake() {
		startAnm = GetComponent<ComWindowAnimation>();
		GameObject pvpTop = GameObject.Find("PvpTop(Clone)");
		if (pvpTop) {
			pvpTopScript = pvpTop.GetComponent<PvpTop>();
		}
		if (RivalIconObj) {
			rivalIconScript = RivalIconObj.GetComponent<PvpSetRivalIcon>();
		}
		if (VsImageObj) {
			vsImageRt = VsImageObj.GetComponent<RectTransform>();
		}
		// エリアの情報の生成
		areaAbilityDrawList = new List<ScrollInfo>();
		// Two panels are created: the one on screen, and one kept beside it for the team that a
		// swipe would reveal.
		for (int i = 0 ; i < 2 ; ++i) {
			GameObject srcObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("PvpTeam", typeof(GameObject), "PvpTop")) as GameObject;
			if (srcObj) {
				srcObj.transform.SetParent(TouchArea.transform);
				srcObj.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);
				ScrollInfo info;
				info.obj = srcObj;
				info.pvpTeam = srcObj.GetComponent<PvpTeam>();
				areaAbilityDrawList.Add(info);
			}
		}
		int chars_count = TeamCache.GetCount();
		if (this.ComViewBannerPos) {
			this.ComViewBannerPos.SetMaxCnt(chars_count);
		}
		if (this.Title) {
			this.Title.text = LocalizedString.Get("pvpTitleRivalDecide");
		}
	}

	public void Start () {
		// マーキー
		GameObject go = this.gameObject.transform.Find("HeaderBase/MarqueeBase/Marquee").gameObject;
		if (go) {
			go.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Pvp_RivalSelect));
		}

		m_touch = new TouchHandler();
		m_touch.Init();
		// 縦向き
		Rect touchRect = new Rect(0, 0, Screen.width, Screen.height);
		m_touch.AddRect(ref touchRect, touchFunc);
	}

	public void PlayInAnimation() {
		// 対戦相手アイコンのパラメータ設定
		if (pvpTopScript && rivalIconScript) {
			Dictionary<string, object> rivalParams = null;
			// Finds the rival by comparing each entry's friendCode with PvpTop.RivalCode; if none
			// matches, the icon is left unchanged.
			foreach (Dictionary<string, object> list in pvpTopScript.RivalList) {
				string tmpFriendCode = JsonUtil.getStringValue(list, "friendCode");
				if (pvpTopScript.RivalCode == tmpFriendCode) {
					rivalParams = list;
					break;
				}
			}
			if (rivalParams != null) {
				rivalIconScript.SetParam(rivalParams, index: 0, isDecide: false);
			}
		}
		PvpAsyncTypeDetail asyncTypeDetail = (PvpSelect != null) ? PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncTypeEntity>().Find(PvpSelect.SelectEventNo) : null;
		if (BattleName && PvpSelect && asyncTypeDetail != null) {
			if (PvpSelect.SelectEventNo == 1) {
				BattleName.text = "<color=#ff0000ff>" + asyncTypeDetail.Name + "</color>";
			}
			else {
				BattleName.text = "<color=#503cb7ff>" + asyncTypeDetail.Name + "</color>";
			}
		}

		startAnimationState = StartAnimationState.WINDOW;
		if (startAnm) {
			startAnm.StartInAnimation(finishWindowAnimation);
		}
		if (RivalIconObj) {
			RivalIconObj.SetActive(false);
		}
		if (VsImageObj) {
			VsImageObj.SetActive(false);
		}
		if (TeamObj) {
			TeamObj.SetActive(false);
		}
		if (asyncTypeDetail != null) {
			chkForceNo = asyncTypeDetail.ForceNo;
		}

		// SelectTeamNo is 1-based, hence the -1 here and the +1 when passing it to SetParam.
		mainDrawIndex = TeamCache.SelectTeamNo - 1;
		setSelectInfo();
		areaAbilityDrawList[drawListIndex].pvpTeam.SetParam(mainDrawIndex + 1, chkForceNo);
	}

	/// <summary>
	/// ウィンドウのスライドが終了した
	/// </summary>
	void finishWindowAnimation() {
		if (RivalIconObj) {
			RivalIconObj.SetActive(true);
			WindowAnimation windowAnim = RivalIconObj.GetComponent<WindowAnimation>();
			if (windowAnim) {
				RectTransform rt = RivalIconObj.GetComponent<RectTransform>();
				if (rt) {
					rt.localPosition = windowAnim.StartPosition;
				}
				windowAnim.PosStartAnimation();
				SoundManager.Play("prd_se_tutorial_move");
			}
		}
		subObjectCtrlTime = 0f;
		startAnimationState = StartAnimationState.WAIT_TEAMANM;
	}

	/// <summary>
	/// 編成画面からの遷移
	/// </summary>
	public void StartFromOrganization() {
		// Re-reads the selection made on the team editing screen and reuses chkForceNo from the
		// last PlayInAnimation; rivalIconScript is used without a check.
		mainDrawIndex = TeamCache.SelectTeamNo - 1;
		setSelectInfo();
		areaAbilityDrawList[drawListIndex].pvpTeam.SetParam(mainDrawIndex + 1, chkForceNo);
		rivalIconScript.ResetFace();
	}

	public void Update () {
		switch (startAnimationState) {
		case StartAnimationState.WAIT_TEAMANM:
			subObjectCtrlTime += Time.deltaTime;
			if (subObjectCtrlTime >= 0.175f) {
				if (TeamObj) {
					TeamObj.SetActive(true);
					WindowAnimation windowAnim = TeamObj.GetComponent<WindowAnimation>();
					if (windowAnim) {
						RectTransform rt = TeamObj.GetComponent<RectTransform>();
						if (rt) {
							rt.localPosition = windowAnim.StartPosition;
						}
						windowAnim.PosStartAnimation();
						SoundManager.Play("prd_se_tutorial_move");
					}
				}
				subObjectCtrlTime = 0f;
				startAnimationState = StartAnimationState.WAIT_VSANIM;
			}
			break;
		case StartAnimationState.WAIT_VSANIM:
			subObjectCtrlTime += Time.deltaTime;
			// The timer restarts at 0.07 rather than 0, so the pulse starts near the peak of its
			// first sine half.
			if (subObjectCtrlTime >= 0.4f) {
				if (VsImageObj) {
					VsImageObj.SetActive(true);
					SoundManager.Play("prd_se_click_ok");
				}
				subObjectCtrlTime = 0.07f;
				startAnimationState = StartAnimationState.FINISH;
			}
			break;
		case StartAnimationState.FINISH:

			m_touch.Update();

			// Pulses the VS image over three 0.12 s bands with amplitude 0.5, 0.2 and then 0.1. At
			// t = 0.18, sin(1.5π) = -1 times 0.2 gives scale 0.8; at t = 0.30, sin(2.5π) = 1 times
			// 0.1 gives 1.1. Past 0.36 s the scale is clamped back to exactly 1.
			if (subObjectCtrlTime < scaleAnimTime * 3f) {
				subObjectCtrlTime += Time.deltaTime;
				if (subObjectCtrlTime > scaleAnimTime * 3f) {
					subObjectCtrlTime = scaleAnimTime * 3f;
					if (vsImageRt) {
						vsImageRt.localScale = new Vector3(1f, 1f, 1f);
					}
				}
				else {
					float scale = Mathf.Sin(subObjectCtrlTime * scaleAnimSpeed);
					if (subObjectCtrlTime < scaleAnimTime) {
						scale *= 0.5f;
					}
					else if (subObjectCtrlTime < scaleAnimTime * 2f) {
						scale *= 0.2f;
					}
					else {
						scale *= 0.1f;
					}
					if (vsImageRt) {
						vsImageRt.localScale = new Vector3(scale + 1f, scale + 1f, 1f);
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// タッチ時処理
	/// </summary>
	/// <param name="_info">Info.</param>
	private void touchFunc( TouchInfo _info ) {
		// The shown panel's anchored x holds the swipe state: positive means pushed right,
		// negative left, zero settled.
		ScrollInfo	drawInfo = areaAbilityDrawList[drawListIndex];
		Vector2		dragPos = drawInfo.obj.GetComponent<RectTransform>().anchoredPosition;

		const float drawWidth = 520f;
		
		float		diff;
		// A drag ends on release, on cancel, on a call with no touch, or when an alert or
		// character detail is open.
		if( isTouching ) {
			// ドラッグ処理
			if ((_info.TouchType == TouchEventType.None) || (_info.TouchType == TouchEventType.Ended) || (_info.TouchType == TouchEventType.Canceled) ||
			    CommonAlert.CheckEnable () || PRIROVEL.CharaDetail.CharaDetail.CheckEnable ()){
				isTouching = false;
			} else if ((_info.TouchType == TouchEventType.Moved) || ( _info.TouchType == TouchEventType.Stationary )) {
				diff = _info.DevicePos.x - m_oldTouchPosX;
				// Past 10 px to the right, the other panel is filled with the team one index
				// lower, wrapping around: with 5 teams and index 0, (0 + 5 - 1) % 5 = 4. Past 10
				// px to the left it gets index + 1. Long press is turned off on the shown panel.
				if (diff > 10f){
					int next_team = (mainDrawIndex + TeamCache.GetCount() - 1) % TeamCache.GetCount();
				    areaAbilityDrawList[1 -drawListIndex].pvpTeam.SetParam(next_team + 1, chkForceNo);
					areaAbilityDrawList[drawListIndex].pvpTeam.EnableLongPress(false);
				} else if (diff < -10f){
					int prev_team = (mainDrawIndex + TeamCache.GetCount() + 1) % TeamCache.GetCount();
				    areaAbilityDrawList[1 -drawListIndex].pvpTeam.SetParam(prev_team + 1, chkForceNo);
					areaAbilityDrawList[drawListIndex].pvpTeam.EnableLongPress(false);
				}
				if (Mathf.Abs(diff) < drawWidth) {
					dragPos.x = diff;
					areaAbilityDrawList[drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition = dragPos;
				}
			}
		} else {
			if (TouchImageArea && TouchImageArea.CheackTouch(_info, TouchEventType.Began)){
					m_oldTouchPosX = _info.DevicePos.x;
					isTouching = true;
					areaAbilityDrawList[drawListIndex].pvpTeam.EnableLongPress(true);
			}
		}
		
		if( isTouching == false ) {
			// underLimit is 130 px. A release at or under it springs back to 0, and a release
			// beyond it slides on to the full 520 width and commits the change. Both move 2000 px
			// per second of Time.deltaTime, per callback call.
			float underLimit = drawWidth / 4f;
			// アニメハンドリング
			if (dragPos.x != 0f) {
				bool nextContents = false;
				if (0f < dragPos.x && dragPos.x <= underLimit) {
					dragPos.x -= Time.deltaTime * 2000f;
					if (dragPos.x < 0f) {
						dragPos.x = 0f;
					}
				}
				else if (-underLimit <= dragPos.x && dragPos.x < 0f) {
					dragPos.x += Time.deltaTime * 2000f;
					if (dragPos.x > 0f) {
						dragPos.x = 0f;
					}
				}
				else if (dragPos.x > underLimit) {
					dragPos.x += Time.deltaTime * 2000f;
					if (dragPos.x >= drawWidth) {
						dragPos.x = drawWidth;
						nextContents = true;
						mainDrawIndex = (mainDrawIndex + TeamCache.GetCount() - 1) % TeamCache.GetCount();
						TeamCache.SelectTeamNo = mainDrawIndex + 1;
					}
				}
				else if (dragPos.x < -underLimit) {
					dragPos.x -= Time.deltaTime * 2000f;
					if (dragPos.x <= -drawWidth) {
						dragPos.x = drawWidth;
						nextContents = true;
						mainDrawIndex = (mainDrawIndex + TeamCache.GetCount() + 1) % TeamCache.GetCount();
						TeamCache.SelectTeamNo = mainDrawIndex + 1;
					}
				}
				// On commit the panels swap roles and the button and banner are refreshed. The
				// return skips any repositioning, so the panel that slid in keeps its small
				// leftover offset, and later calls spring it back to 0.
				if (nextContents) {
					drawListIndex = 1 - drawListIndex;
					setSelectInfo();
					if (this.ComViewBannerPos) {
						this.ComViewBannerPos.SetIconPos((mainDrawIndex + 1));
					}
					return;
				}
				else {
					areaAbilityDrawList[drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition = dragPos;
				}
			}
		}

		// 動いた方向に合わせて逆方向をそろえる
		if (dragPos.x > 0f) {
			Vector2 tmpVec = areaAbilityDrawList[1 - drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition;
			tmpVec.x = dragPos.x - drawWidth;
			areaAbilityDrawList[1 - drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition = tmpVec;
		}
		else if (dragPos.x <= 0f) {
			Vector2 tmpVec = areaAbilityDrawList[1 - drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition;
			tmpVec.x = dragPos.x + drawWidth;
			areaAbilityDrawList[1 - drawListIndex].obj.GetComponent<RectTransform>().anchoredPosition = tmpVec;
		}
	}

	/// <summary>
	/// 選択エリアの表示を変更する
	/// </summary>
	private void setSelectInfo() {
		if (this.ComViewBannerPos) {
			this.ComViewBannerPos.SetIconPos((mainDrawIndex + 1));
		}
		if (DecideBtn) {
			if (checkLimitBattle()) {
				DecideBtn.interactable = true;
			}
			else {
				DecideBtn.interactable = false;
			}
		}
	}

	/// <summary>
	/// チームキャラの制限チェック
	/// </summary>
	private bool checkLimitBattle() {
		// フレンド対戦時には無条件でOKにする
		if(this.PvpSelect == null) return(true);
		// No event entry or ForceNo 0 means no restriction. Otherwise every filled slot (Serial >
		// 0) must hold a card with the event's ForceNo, and a single mismatch disables deciding.
		// The check reads TeamCache.SelectTeamNo, so that must be updated before this runs.
		PvpAsyncTypeDetail asyncTypeDetail = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncTypeEntity>().Find(PvpSelect.SelectEventNo);
		if (asyncTypeDetail == null) {
			return true;
		}
		if (asyncTypeDetail.ForceNo == 0) {
			return true;
		}
		else {
			TeamClass tmpTeam = TeamCache.Find(TeamCache.SelectTeamNo);
			int i = 0;
			foreach (TeamMemberClass tmpTeamMenber in tmpTeam.MemberList) {
				if (tmpTeamMenber.Serial > 0) {
					CardClass tmpCard = CardCache.Find(tmpTeamMenber.Serial);
					if (tmpCard.Detail.ForceNo != asyncTypeDetail.ForceNo) {
						return false;
					}
				}
				i++;
			}
		}
		return true;
	}
}
