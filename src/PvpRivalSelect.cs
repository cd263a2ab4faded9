/*
 * Fetches and shows the PvP rivals for the event chosen in PvpSelect. When enabled, it keeps the
 * existing icons if the list was already fetched for the same event. Otherwise it discards them
 * and requests a new list, blocking menu touch until the response callback runs. The response is
 * stored in PvpTop.RivalList, which the decide screen later searches by friend code. One icon is
 * built for each entry whose leader card exists in the master data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

// 対戦相手選択のロジック
public class PvpRivalSelect : MonoBehaviour {
	public UnityEngine.UI.Text BattleName;
	public PvpSelect PvpSelect;
	public ComScroll CommonScroll;
	public UnityEngine.UI.Text Title;

	private ComWindowAnimation	startAnm;
	/// <summary>
	/// Event number the current icons were fetched for; OnEnable compares it to choose between
	/// reusing the icons and fetching again.
	/// </summary>
	private int oldSelectEventNo = -1;
	private GameObject ScrollBase;								// スクロールのベース
	private List<GameObject> rivalIcons;						// 対戦相手アイコン
	private PvpTop				PvpTopScript = null;
	private bool				isCallingApi = false;

	public void Awake () {
		ScrollBase = this.gameObject.transform.Find("ImageBgMask/BgBase2/SelectBase/HelperListBase/ImageScrollView/ScrollRect/PanelBase").gameObject;
		// PvpTopの取得
		GameObject pvpTop = GameObject.Find("PvpTop(Clone)");
		PvpTopScript = pvpTop.GetComponent<PvpTop>();
		rivalIcons = new List<GameObject>();
		startAnm = GetComponent<ComWindowAnimation>();
		if (this.Title) {
			this.Title.text = LocalizedString.Get("pvpTitleRivalSelect");
		}
	}

	public void Start () {
		// マーキー
		GameObject go = this.gameObject.transform.Find("HeaderBase/MarqueeBase/Marquee").gameObject;
		if (go) {
			go.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Pvp_OpponentSelect));
		}
	}

	/// <summary>
	/// オブジェクトがActiveになると呼ばれる
	/// </summary>
	public void OnEnable() {
		// Reuse needs both an existing list and the same event, and then only resets the icons'
		// faces.
		if (PvpTopScript.RivalList != null && oldSelectEventNo == this.PvpSelect.SelectEventNo) {
			foreach (GameObject g in rivalIcons) {
				PvpSetRivalIcon tmpRivalIcon = g.GetComponent<PvpSetRivalIcon>();
				if (tmpRivalIcon) {
					tmpRivalIcon.ResetFace();
				}
			}
		}
		else {
			foreach (GameObject g in rivalIcons) {
				Object.Destroy(g);
			}
			rivalIcons.Clear();
			GameRequest.Pvp.GetPvpRivalList(PvpSelect.SelectEventNo, getPvpRivalListDelegate);
			oldSelectEventNo = this.PvpSelect.SelectEventNo;
			Menu.SetInvalidTouch(true);
			isCallingApi = true;
		}
		if (BattleName && PvpSelect) {
			PvpAsyncTypeDetail asyncTypeDetail = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncTypeEntity>().Find(PvpSelect.SelectEventNo);
			if (asyncTypeDetail != null) {
				if (PvpSelect.SelectEventNo == 1) {
					BattleName.text = "<color=#ff0000ff>" + asyncTypeDetail.Name + "</color>";
				}
				else {
					BattleName.text = "<color=#503cb7ff>" + asyncTypeDetail.Name + "</color>";
				}
			}
		}
		if (startAnm) {
			startAnm.StartInAnimation();
		}
	}

	/// <summary>
	/// 対戦相手リスト取得
	/// </summary>
	private void getPvpRivalListDelegate(RequestParameter _parameter) {
		// Touch and the busy flag are cleared first, so every exit path below leaves the screen
		// usable.
		Menu.SetInvalidTouch(false);
		isCallingApi = false;
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter)) {
			PvpTop.OnClose();
			return;
		}
		// APIの呼び出しの不具合
		if (_parameter != null && _parameter.IsFailed) {
			Debug.Log(_parameter.Error);
			// 通信エラーの場合リトライの有無を確認する
			if (_parameter.EnableRetry) {
				string tempLabel = LocalizedString.Get("errorMessageRetry");
				tempLabel = string.Format(tempLabel, _parameter.UserError);
				CommonAlert.Show(tempLabel, CommonAlert.CA_YESNO, retryGetRanking);
			}
			else {
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES);
			}
			return;
		}
		Hashtable response = _parameter.Response;
		if (response == null) {
			CommonAlert.Show(LocalizedString.Get("pvpRivalSelectFailedList"), CommonAlert.CA_YES);
			return;
		}
		// The list must arrive under result as an IList; any other shape is reported as a failed
		// fetch.
		if (response.ContainsKey("result")) {
			if (response["result"] is IList) {
				if (PvpTopScript.RivalList != null) {
					PvpTopScript.RivalList.Clear();
				}
				PvpTopScript.RivalList = response["result"] as IList;
				setRivalIcons();
				// Zero icons can also mean that every entry's leader card was missing from the
				// master data.
				if (rivalIcons.Count == 0) {
					CommonAlert.Show(LocalizedString.Get("pvpRivalSelectNonList"), CommonAlert.CA_YES);
				}
			}
			else {
				CommonAlert.Show(LocalizedString.Get("pvpRivalSelectFailedList"), CommonAlert.CA_YES);
			}
		}
		else {
			CommonAlert.Show(LocalizedString.Get("pvpRivalSelectFailedList"), CommonAlert.CA_YES);
		}
	}

	private void retryGetRanking() {
		GameRequest.Pvp.GetPvpRivalList(PvpSelect.SelectEventNo, getPvpRivalListDelegate, null, true);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	/// <summary>
	/// 再検索ボタンオンタップ
	/// </summary>
	public void PressResearch() {
		// Ignored while a request is pending, so this button starts at most one request at a time.
		if (isCallingApi) {
			return;
		}
		SoundManager.Play("prd_se_click");
		foreach (GameObject g in rivalIcons) {
			Object.Destroy(g);
		}
		rivalIcons.Clear();
		GameRequest.Pvp.GetPvpRivalList(PvpSelect.SelectEventNo, getPvpRivalListDelegate);
		oldSelectEventNo = this.PvpSelect.SelectEventNo;
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	private void setRivalIcons() {
		// 設定数を設定
		if(CommonScroll) CommonScroll.ResetScroll (PvpTopScript.RivalList.Count);
		int count = 0;
		foreach (Dictionary<string, object> list in PvpTopScript.RivalList) {
			// マスタから対象カードを取得する
			int tmpLeaderCardNo = JsonUtil.getIntValue(list, "itemNo");
			CardDetail tmpCardDetail = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(tmpLeaderCardNo);
			// Entries whose itemNo has no card master entry get no icon. The index passed to
			// SetParam advances only for created icons, so the indices stay consecutive.
			if (tmpCardDetail == null) {
				continue;
			}
			GameObject srcObj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("RivalIcon", typeof(GameObject), "PvpTop")) as GameObject;
			if (srcObj) {
				rivalIcons.Add(srcObj);
				srcObj.transform.SetParent(ScrollBase.transform);
				PvpSetRivalIcon tmpRivalIcon = srcObj.GetComponent<PvpSetRivalIcon>();
				if (tmpRivalIcon) {
					tmpRivalIcon.SetParam(list, count++);
				}
			}
		}
	}
}
