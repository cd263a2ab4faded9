/*
 * Shows a paged PvP event ranking fetched from the server, with switches between the point, win,
 * winning and damage rankings and between all players and friends. Most button handlers share one
 * sequence: ignore input while a request is pending, play a sound, and show an alert leading to
 * scene select while the clock is between the event end and aggregation times. Otherwise they
 * change rankType, pageNo or isFriendRanking and call Pvp.GetPvpRankingEvent with
 * getPvpRankingEvent as the callback. That callback releases the touch lock, rebuilds the rows
 * under the scroll panel from rank_list, and updates the page buttons from pageNo and totalPage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using GameRequest;

public class PvpEventRanking : MonoBehaviour
{
	public Button PreviousRankBtn;
	public Button NextRankBtn;
	public Text EventName;
	public Text FriendRankingText;
	public PvpSelect PvpSelect;
	public PvpRankingChangeViewList PvpRankingChangeScript;
	public ComScroll CommonScroll;
	public Text Title;

	/// <summary>
	/// Found by its clone name in Awake and may stay null, in which case aggregateRanking does
	/// nothing.
	/// </summary>
	private PvpTop pvpTopScript;
	private ComWindowAnimation startAnm;
	private GameObject scrollBaseObj;
	private GameObject messageObj;
	/// <summary>
	/// Holds the last received rank_list; an emptied list left here gives ResetScroll a count of 0
	/// when a response has no new list.
	/// </summary>
	private IList rankingList;
	/// <summary>
	/// Row objects created for the current page, destroyed before every rebuild so pages never
	/// stack.
	/// </summary>
	private List<GameObject> rankingIcons ;

	/// <summary>
	/// Page 0 is sent as a request with no explicit page; the callback then replaces it with
	/// my_data.page, or with 1 if that is also 0.
	/// </summary>
	private int pageNo;
	private int totalPage;
	/// <summary>
	/// Ensures the "not participating" alert appears at most once per opening of the window.
	/// </summary>
	private bool isSankaCheck;

	private PvpRankingChangeViewList.RankType rankType;
	private DateTime endDateTime;
	private DateTime aggregateDateTime;
	/// <summary>
	/// Set when a handler issues a request and cleared at the start of getPvpRankingEvent; while
	/// set, all Press handlers return immediately.
	/// </summary>
	private bool isCallingApi;
	private bool isFriendRanking;

	public void Awake()
	{
		GameObject pvpTopObj = GameObject.Find("PvpTop(Clone)");
		if (pvpTopObj != null)
		{
			pvpTopScript = pvpTopObj.GetComponent<PvpTop>();
		}

		scrollBaseObj = gameObject.transform.Find("ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase").gameObject;
		messageObj = transform.Find("ImageBgMask/BgBase2/BgBase1/Message").gameObject;
		rankingIcons = new List<GameObject>();
		startAnm = GetComponent<ComWindowAnimation>();

		if(Title) {
			Title.text = LocalizedString.Get("pvpTitleEventRanking");
		}
	}

	public void Start()
	{
		// マルチバナー.
		var objMarquee = gameObject.transform.Find("HeaderBase/MarqueeBase/Marquee").gameObject;
		if( objMarquee != null ) {
			objMarquee.GetComponent<Marquee>().SetTexts( MarqueeUtil.GetMarqueeTextList( MarqeePageDefine.Pvp_EventRanking ));
		}
	}

	/// <summary>
	/// rankType is not reset here, so the last chosen ranking type is kept when the window reopens,
	/// while the friend filter and page are reset.
	/// </summary>
	public void OnEnable()
	{
		// 選択中イベントで初期化.
		PvpAsyncTypeDetail pvpAsyncTypeEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncTypeEntity>().Find(PvpSelect.SelectEventNo);
		if( EventName != null && PvpSelect != null && pvpAsyncTypeEntity != null )
		{
			// Event number 1 gets a different rich-text color from every other event.
			if (PvpSelect.SelectEventNo == 1)
			{
				EventName.text = "<color=#ff0000ff>" + pvpAsyncTypeEntity.Name + "</color>";
			}
			else
			{
				EventName.text = "<color=#503cb7ff>" + pvpAsyncTypeEntity.Name + "</color>";
			}
		}

		PvpAsyncDetail effectiveEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEntity>().Find(PvpSelect.SelectEventNo);

		// If no schedule entry exists, both dates keep their previous values, or default(DateTime)
		// on first use; with defaults, now < aggregateDateTime is false, so the aggregation alert
		// never appears.
		if (effectiveEntity != null)
		{
			endDateTime = effectiveEntity.EndDate;
			aggregateDateTime = effectiveEntity.AggregateDate;
		}

		pageNo = 0;
		// The rank type is sent as its enum integer value plus one. This call passes false for the
		// friend filter because isFriendRanking is only reset a few lines below.
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, false, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);

		if (startAnm)
		{
			startAnm.StartInAnimation(null);
		}

		isSankaCheck = false;
		isFriendRanking = false;

		if(FriendRankingText) {
			FriendRankingText.text = LocalizedString.Get("pvpFriendRanking");
		}

		messageObj.SetActive(false);
		if( rankingList != null ) {
			rankingList.Clear();
		}
		foreach( GameObject obj in rankingIcons ) {
			Destroy(obj);
		}
	}

	public void PressBack()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		// While the current server time falls between the end time and the aggregation time,
		// paging is refused; both alert callbacks lead to aggregateRanking, so closing the alert
		// also leaves the screen.
		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		// On page 1 the page stays at 1, and the same page is requested again.
		if (pageNo > 1)
		{
			pageNo -= 1;
		}

		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	public void PressTop()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		pageNo = 1;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	public void PressNext()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		// No upper bound is checked here; paging past the end is prevented only by
		// setPageButtonInteractable disabling NextRankBtn when pageNo reaches totalPage.
		pageNo += 1;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	public void PressRankingChange()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		if (PvpRankingChangeScript == null)
		{
			return;
		}

		// The selector is offered the three handlers for the ranking types other than the current
		// one, so the active type cannot be chosen again.
		switch (rankType)
		{
		case PvpRankingChangeViewList.RankType.POINT:
			PvpRankingChangeScript.Open(rankType, PressWin, PressWinning, PressMaxDamage, true);
			break;
		case PvpRankingChangeViewList.RankType.WIN:
			PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWinning, PressMaxDamage, true);
			break;
		case PvpRankingChangeViewList.RankType.WINNING:
			PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWin, PressMaxDamage, true);
			break;
		case PvpRankingChangeViewList.RankType.DAMAGE:
			PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWin, PressWinning, true);
			break;
		default:
			break;
		}
	}

	public void PressFriendRanking()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		// The label shows the scope the button will switch to, not the scope currently displayed.
		if (isFriendRanking)
		{
			isFriendRanking = false;

			if(FriendRankingText) {
				FriendRankingText.text = LocalizedString.Get("pvpFriendRanking");
			}
		}
		else
		{
			isFriendRanking = true;

			if(FriendRankingText) {
				FriendRankingText.text = LocalizedString.Get("pvpAllRanking");
			}
		}

		// Changing scope always falls back to the point ranking at page 0.
		rankType = PvpRankingChangeViewList.RankType.POINT;
		pageNo = 0;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	public void PressStarPoint ()
	{
		if (isCallingApi) {
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		rankType = PvpRankingChangeViewList.RankType.POINT;
		pageNo = 0;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
		// These handlers are also the callbacks given to the selector in PressRankingChange, so
		// they close it after the request has been sent.
		PvpRankingChangeScript.Close ();
	}

	public void PressWin()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		rankType = PvpRankingChangeViewList.RankType.WIN;
		pageNo = 0;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
		PvpRankingChangeScript.Close ();
	}

	public void PressWinning()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		rankType = PvpRankingChangeViewList.RankType.WINNING;
		pageNo = 0;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
		PvpRankingChangeScript.Close ();
	}

	public void PressMaxDamage()
	{
		if (isCallingApi)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		if (endDateTime <= ServerTime.GetDateTime && ServerTime.GetDateTime < aggregateDateTime)
		{
			string mes = LocalizedString.Get("pvpAggregateRanking");
			CommonAlert.Show(mes, CommonAlert.CA_OK, aggregateRanking, aggregateRanking, null, string.Empty, string.Empty);
			return;
		}

		rankType = PvpRankingChangeViewList.RankType.DAMAGE;
		pageNo = 0;
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, false);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
		PvpRankingChangeScript.Close ();
	}

	private void aggregateRanking()
	{
		if (pvpTopScript != null)
		{
			pvpTopScript.ChangeSceneSelect();
		}
	}

	/// <summary>
	/// Clears the pending state before anything else, so the buttons and touch input are released
	/// on forced moves, failures and successes alike.
	/// </summary>
	private void getPvpRankingEvent(RequestParameter _parameter)
	{
		messageObj.SetActive(false);
		Menu.SetInvalidTouch(false);
		isCallingApi = false;

		if (AppRequestHandling.IsForceMoving(_parameter, null))
		{
			PvpTop.OnClose();
			return;
		}

		if (_parameter != null && _parameter.IsFailed)
		{
			Debug.Log(_parameter.Error);

			// In the YES/NO alert, retryGetRanking is passed as the first callback; without retry,
			// only the server's user-facing error is shown and the current rows stay.
			if (_parameter.EnableRetry)
			{
				string text = LocalizedString.Get("errorMessageRetry");
				text = string.Format(text, _parameter.UserError);
				CommonAlert.Show(text, CommonAlert.CA_YESNO, retryGetRanking, null, null, string.Empty, string.Empty);
			}
			else
			{
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
			}

			return;
		}

		// Old rows are removed before the payload is checked, so a response without "result"
		// leaves the list empty rather than stale.
		if( rankingList != null ) {
			rankingList.Clear();
		}
		foreach( GameObject obj in rankingIcons ) {
			Destroy(obj);
		}

		Hashtable responseData = _parameter.Response;
		if (responseData.ContainsKey("result") && responseData["result"] is IDictionary)
		{
			Hashtable result = new Hashtable(responseData["result"] as IDictionary);

			if (result.ContainsKey("message"))
			{
				string message = result["message"].ToString();

				// An empty message hides the label; a missing "message" key leaves it hidden from
				// the reset at the top of this method.
				if (message != string.Empty)
				{
					Text text = messageObj.GetComponent<Text>();
					if (text)
					{
						messageObj.SetActive(true);
						text.text = message;
					}
				}
				else
				{
					messageObj.SetActive(false);
				}
			}

			if (result.ContainsKey("my_data") && result["my_data"] is IDictionary)
			{
				Hashtable myData = new Hashtable(result["my_data"] as IDictionary);
				if (myData.ContainsKey("rank"))
				{
					int rank = int.Parse(myData["rank"].ToString());

					// A rank of 0 in my_data triggers the "not participating" alert.
					if (rank == 0 && !isSankaCheck)
					{
						isSankaCheck = true;
						CommonAlert.Show(LocalizedString.Get("pvpNotParticipateRanking"), CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
					}
				}

				// The server page replaces pageNo only after a page-0 request. For example, a
				// request for page 0 with my_data.page = 7 sets pageNo to 7; an explicit request
				// for page 3 keeps pageNo at 3 whatever the server returns.
				if (pageNo == 0 && myData.ContainsKey("page"))
				{
					pageNo = int.Parse(myData["page"].ToString());
					if( pageNo == 0 ) {
						pageNo = 1;
					}
				}
			}

			if (result.ContainsKey("total_page"))
			{
				totalPage = int.Parse(result["total_page"].ToString());
			}

			if (result.ContainsKey("rank_list") && result["rank_list"] is IList)
			{
				rankingList = result["rank_list"] as IList;
				rankingIcons.Clear();
				// The row index given to SetParam advances only for rows that have a
				// PvpRankingTeam component, so skipped rows do not leave gaps in the numbering.
				int i = 0;
				foreach (Dictionary<string, object> info in rankingList)
				{
					GameObject rankingTeam = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("PvpRankingTeam", typeof(GameObject), "PvpTop")) as GameObject;
					if (!rankingTeam)
					{
						continue;
					}
					rankingIcons.Add(rankingTeam);

					rankingTeam.transform.SetParent(scrollBaseObj.transform);

					PvpRankingTeam script = rankingTeam.GetComponent<PvpRankingTeam>();
					if (script)
					{
						script.SetParam(rankType, info, i++, true);
					}
				}
			}
		}

		// This runs for any successful response, even one without "result", so the buttons always
		// reflect the current pageNo and totalPage.
		setPageButtonInteractable();

		if(CommonScroll && rankingList != null ) {
			CommonScroll.ResetScroll( rankingList.Count );
		}
	}

	private void retryGetRanking()
	{
		// This uses the same page, type, event and scope as the failed request; it differs from
		// the other calls only in that the last argument is true.
		Pvp.GetPvpRankingEvent (pageNo, (int)rankType + 1, PvpSelect.SelectEventNo, isFriendRanking, getPvpRankingEvent, null, true);
		Menu.SetInvalidTouch(true);
		isCallingApi = true;
	}

	/// <summary>
	/// For example, pageNo 1 and totalPage 3 disable Previous and enable Next, and pageNo 3 and
	/// totalPage 3 enable Previous and disable Next. If totalPage was never received it stays 0, so
	/// Next is disabled.
	/// </summary>
	private void setPageButtonInteractable()
	{
		if (pageNo <= 1)
		{
			if (PreviousRankBtn)
			{
				PreviousRankBtn.interactable = false;
			}
		}
		else
		{
			if (PreviousRankBtn)
			{
				PreviousRankBtn.interactable = true;
			}
		}

		if (pageNo >= totalPage)
		{
			if (NextRankBtn)
			{
				NextRankBtn.interactable = false;
			}
		}
		else
		{
			if (NextRankBtn)
			{
				NextRankBtn.interactable = true;
			}
		}
	}
}
