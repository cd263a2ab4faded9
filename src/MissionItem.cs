/*
 * Drives one row of a mission list. SetMission fills the row's title, description, reward,
 * progress and header from the mission's detail record, chooses whether the link or receive area
 * is shown, and rewires every button on the row. Tapping the panel or the open/close buttons
 * changes isDetailOpen. Update then grows or shrinks the description's LayoutElement height each
 * frame, toward the text's preferred height or toward zero. Awake must run before SetMission,
 * because SetMission writes through the description components that Awake caches, and link and
 * receive taps pass the bound mission to the owner's callbacks.
 */
using System;
using PRIROVEL.Engine;
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
	public delegate void OnLinkButtonTap(MissionClassBase selectedMission);

	public delegate void OnReceiveButtonTap(MissionClassBase selectedMission);

	private MissionClassBase mMissionClassBase;

	/// <summary>
	/// Target state for the description animation: the tap handlers and SetMission write it, and
	/// Update reads it every frame.
	/// </summary>
	private bool isDetailOpen;

	/// <summary>
	/// While true, the receive button plays no sound and does not raise mOnReceiveButtonTap; the
	/// link button is not affected.
	/// </summary>
	public bool mInTutorialOperation;

	private LayoutElement mInfoTextAreaLayoutElement;

	private Text mInfoTextAreaText;

	public OnLinkButtonTap mOnLinkButtonTap;

	public OnReceiveButtonTap mOnReceiveButtonTap;

	/// <summary>
	/// Height change per second of the description area in Update; at 1000 and a 0.016 s frame, the
	/// height moves by 16 per frame.
	/// </summary>
	private float speedY = 1000f;

	private void Awake()
	{
		// Both components come from the same child: the LayoutElement is resized, while the Text
		// supplies the full height to grow toward.
		mInfoTextAreaLayoutElement = (transform.FindChild("Body/Panel/Detail/ProductBg/Message/Text") as RectTransform).GetComponent<LayoutElement>();
		mInfoTextAreaText = (transform.FindChild("Body/Panel/Detail/ProductBg/Message/Text") as RectTransform).GetComponent<Text>();
	}

	private void Update()
	{
		if (isDetailOpen)
		{
			// Opening steps the height up by speedY times deltaTime and clamps it at the text's
			// preferred height; for example, 100 plus 20 gives 120, but if the text needs only 110
			// the height is set to 110.
			float preferredHeight = mInfoTextAreaText.preferredHeight;
			float preferredHeight2 = mInfoTextAreaLayoutElement.preferredHeight;
			float num = preferredHeight2 + speedY * Time.deltaTime;
			mInfoTextAreaLayoutElement.preferredHeight = (((num < preferredHeight) ? num : preferredHeight));
		}
		else
		{
			// Closing steps down at the same rate and clamps at zero, so the height never goes
			// negative.
			float num2 = 0f;
			float preferredHeight3 = mInfoTextAreaLayoutElement.preferredHeight;
			float num3 = preferredHeight3 - speedY * Time.deltaTime;
			mInfoTextAreaLayoutElement.preferredHeight = ((num3 <= num2) ? num2 : num3);
		}
	}

	/// <summary>
	/// Can be called again on a reused item, because each button's listeners are cleared before new
	/// ones are added, so a tap never fires several handlers.
	/// </summary>
	public void SetMission(MissionClassBase missionClassBase)
	{
		isDetailOpen = false;
		mMissionClassBase = missionClassBase;
		// These stay empty and num stays 0 when the mission is none of the three types or its
		// Detail is null, leaving the title and description blank and hiding the link area through
		// case 0 below.
		string text = string.Empty;
		string text2 = string.Empty;
		int num = 0;
		if (missionClassBase is MissionNormalClass)
		{
			MissionNormalDetail detail = (missionClassBase as MissionNormalClass).Detail;
			if (detail != null)
			{
				text = detail.Title;
				text2 = detail.Info;
				SetAsNormalMission();
				SetItemInfo(detail.EmissionItemNo, detail.EmissionItemCnt);
				SetRrogressText(missionClassBase.Progress, detail.CompValue);
				num = (int)detail.DestinationView;
			}
		}
		else if (missionClassBase is MissionDailyClass)
		{
			MissionDailyDetail detail2 = (missionClassBase as MissionDailyClass).Detail;
			if (detail2 != null)
			{
				text = detail2.Title;
				text2 = detail2.Info;
				SetAsDailyMission((missionClassBase as MissionDailyClass).DailyLimit, missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
				SetItemInfo(detail2.EmissionItemNo, detail2.EmissionItemCnt);
				SetRrogressText(missionClassBase.Progress, detail2.CompValue);
				num = (int)detail2.DestinationView;
			}
		}
		else if (missionClassBase is MissionEventClass)
		{
			MissionEventDetail detail3 = (missionClassBase as MissionEventClass).Detail;
			if (detail3 != null)
			{
				text = detail3.Title;
				text2 = detail3.Info;
				SetAsEventMission(detail3.EndDate, missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
				SetItemInfo(detail3.EmissionItemNo, detail3.EmissionItemCnt);
				SetRrogressText(missionClassBase.Progress, detail3.CompValue);
				num = (int)detail3.DestinationView;
			}
		}
		(transform.FindChild("Body/Panel/Title/TextBg/Text") as RectTransform).GetComponent<Text>().text = text;
		// Resetting to zero makes a rebound row start collapsed; Update animates it from here.
		mInfoTextAreaText.text = PRIROVEL.Utility.Text.ReplaceBreak(text2);
		mInfoTextAreaLayoutElement.preferredHeight = 0f;
		bool isShow = false;
		// A received mission shows the receive area without its button, labelled with the receive
		// date. A completed mission shows the button with a deadline. Any other state shows the
		// link area and may show the new icon.
		if (missionClassBase.IsReceived)
		{
			ShowLinkButton(false);
			ShowReceiverButton(true, false);
			SetReceiverButtonText($"受取日 {missionClassBase.ReceivedDate:yyyy/MM/dd HH:mm}");
			isShow = false;
		}
		else if (missionClassBase.IsCompleted)
		{
			ShowLinkButton(false);
			ShowReceiverButton(true, true);
			string receiverButtonText = string.Empty;
			// A deadline in year 2050 or later gives an empty label instead of a date.
			if (missionClassBase.DeadLine.Year < 2050)
			{
				receiverButtonText = $"受取期限 {missionClassBase.DeadLine:yyyy/MM/dd HH:mm}";
			}
			SetReceiverButtonText(receiverButtonText);
			isShow = false;
		}
		else
		{
			ShowLinkButton(true);
			ShowReceiverButton(false, false);
			// Only unfinished missions consult MissionCache, so received and completed missions
			// never show the new icon.
			isShow = MissionCache.IsNewMission(missionClassBase);
		}
		ShowNewIcon(isShow);
		transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Open").GetComponent<Button>().onClick.RemoveAllListeners();
		// Open and Close set the state explicitly, while the panel's own button toggles it; all
		// three update the footer through SetOpenColseState.
		transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Open").GetComponent<Button>().onClick.AddListener(delegate
		{
			playSeTouchC();
			isDetailOpen = true;
			SetOpenColseState(isDetailOpen);
		});
		transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Close").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Close").GetComponent<Button>().onClick.AddListener(delegate
		{
			playSeTouchC();
			isDetailOpen = false;
			SetOpenColseState(isDetailOpen);
		});
		transform.FindChild("Body/Panel").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.FindChild("Body/Panel").GetComponent<Button>().onClick.AddListener(delegate
		{
			playSeTouchC();
			isDetailOpen = !isDetailOpen;
			SetOpenColseState(isDetailOpen);
		});
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Open") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Close") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/Detail/ProductBg/space_DetailTop") as RectTransform).gameObject.SetActive(false);
		// The handlers read mMissionClassBase at tap time, so they report the mission most
		// recently bound by SetMission.
		transform.FindChild("Body/Panel/Link/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.FindChild("Body/Panel/Link/Button").GetComponent<Button>().onClick.AddListener(delegate
		{
			// With no handler assigned, the tap is ignored and no sound plays.
			if (mOnLinkButtonTap != null)
			{
				playSe();
				mOnLinkButtonTap.Invoke(mMissionClassBase);
			}
		});
		transform.FindChild("Body/Panel/Receiver/Button").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.FindChild("Body/Panel/Receiver/Button").GetComponent<Button>().onClick.AddListener(delegate
		{
			if (!mInTutorialOperation && mOnReceiveButtonTap != null)
			{
				playSe();
				mOnReceiveButtonTap.Invoke(mMissionClassBase);
			}
		});
		// Runs after the state branch and overrides its link visibility: case 0 hides the link
		// area, and cases 1 to 9 show it only while the state is InProgress, each with a fixed
		// label. ShowLinkButton also rewrites the spacers set by ShowReceiverButton, so this last
		// call decides them. Any other value keeps the earlier visibility and the previous label.
		switch (num)
		{
		case 0:
			ShowLinkButton(false);
			break;
		case 1:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("メンツ強化画面へ");
			break;
		case 2:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("メンツ進化画面へ");
			break;
		case 3:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("神社決戦へ");
			break;
		case 4:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("クエストへ");
			break;
		case 5:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("エピソードへ");
			break;
		case 6:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("ダチ申請へ");
			break;
		case 7:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("友達招待へ");
			break;
		case 8:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("引継ぎコード設定へ");
			break;
		case 9:
			ShowLinkButton(true && missionClassBase.CurrentMissionState == MissionClassBase.MissionState.InProgress);
			SetLinkButtonText("図書館へ");
			break;
		}
	}

	/// <summary>
	/// Normal missions use the spacer without a header, while daily and event missions enable the
	/// header and pick its Daily or Event child.
	/// </summary>
	private void SetAsNormalMission()
	{
		(transform.FindChild("Body/Panel/space_normal") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/space_dailyevent") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/Header") as RectTransform).gameObject.SetActive(false);
	}

	/// <summary>
	/// The header label shows GetTimeText of limit only while inProgress is true; otherwise it is
	/// blank.
	/// </summary>
	private void SetAsDailyMission(DateTime limit, bool inProgress)
	{
		(transform.FindChild("Body/Panel/space_normal") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/space_dailyevent") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header/Daily") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header/Event") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/Header/Daily/Text") as RectTransform).GetComponent<Text>().text = ((!inProgress) ? string.Empty : PRIROVEL.Utility.Text.GetTimeText(limit));
	}

	/// <summary>
	/// Same layout as the daily header, but it activates the Event child and receives the event's
	/// EndDate.
	/// </summary>
	private void SetAsEventMission(DateTime limit, bool inProgress)
	{
		(transform.FindChild("Body/Panel/space_normal") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/space_dailyevent") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header/Daily") as RectTransform).gameObject.SetActive(false);
		(transform.FindChild("Body/Panel/Header/Event") as RectTransform).gameObject.SetActive(true);
		(transform.FindChild("Body/Panel/Header/Event/Text") as RectTransform).GetComponent<Text>().text = ((!inProgress) ? string.Empty : PRIROVEL.Utility.Text.GetTimeText(limit));
	}

	/// <summary>
	/// Toggles the link area together with the two spacers, so exactly one of spaceButton and
	/// spaceNoButton is active.
	/// </summary>
	private void ShowButton(bool isShow)
	{
		(transform.FindChild("Body/Panel/Link") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceButton") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceNoButton") as RectTransform).gameObject.SetActive(!isShow);
	}

	private void ShowNewIcon(bool isShow)
	{
		(transform.FindChild("Body/NewBase") as RectTransform).gameObject.SetActive(isShow);
	}

	private void SetItemInfo(int emission_item_no, int item_count)
	{
		// The reward record is looked up by number in the master data. The icon uses that record's
		// ItemNo, while the count label uses item_count as passed, so 3 shows "x3".
		EmissionItemDetail emissionItemDetail = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(emission_item_no);
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/Item/RewardItemObject") as RectTransform).GetComponent<RewardItemObject>().SetIcon(emissionItemDetail.ItemNo, "Mission");
		// Scales the reward icon to 60 percent on x and y.
		transform.FindChild("Body/Panel/Detail/ProductBg/Footer/Item/RewardItemObject").localScale = new Vector3(0.6f, 0.6f);
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/Item/Text") as RectTransform).GetComponent<Text>().text = $"x{item_count}";
	}

	/// <summary>
	/// On success, assigns the loaded sprite to the Image on the GameObject carried in Data. A
	/// successful load with no result only logs a warning, and a failed load does nothing.
	/// </summary>
	private void LoadEndDelegateItemSprite(LoadParameter _parameter)
	{
		if (!_parameter.IsFailed)
		{
			if (_parameter.ResultObject == null)
			{
				Debug.LogWarning("Image file not found. " + _parameter.FileName);
				return;
			}
			GameObject gameObject = _parameter.Data as GameObject;
			gameObject.GetComponent<Image>().sprite = (_parameter.ResultObject as Sprite);
		}
	}

	/// <summary>
	/// For example, current 2 and goal 5 show "2/5" after the label prefix.
	/// </summary>
	private void SetRrogressText(int current, int goal)
	{
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/Text") as RectTransform).GetComponent<Text>().text = $"達成状況:{current}/{goal}";
	}

	private void ShowLinkButton(bool isShow)
	{
		(transform.FindChild("Body/Panel/Link") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceButton") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceNoButton") as RectTransform).gameObject.SetActive(!isShow);
	}

	private void SetLinkButtonText(string str)
	{
		(transform.FindChild("Body/Panel/Link/Button/Text") as RectTransform).GetComponent<Text>().text = str;
	}

	/// <summary>
	/// isButtonShow applies only when the area is shown, so hiding the area leaves the inner button
	/// and its spacer in their last state.
	/// </summary>
	private void ShowReceiverButton(bool isShow, bool isButtonShow)
	{
		(transform.FindChild("Body/Panel/Receiver") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceButton") as RectTransform).gameObject.SetActive(isShow);
		(transform.FindChild("Body/Panel/spaceNoButton") as RectTransform).gameObject.SetActive(!isShow);
		if (isShow)
		{
			(transform.FindChild("Body/Panel/Receiver/Button") as RectTransform).gameObject.SetActive(isButtonShow);
			(transform.FindChild("Body/Panel/Receiver/spaceMiddle") as RectTransform).gameObject.SetActive(isButtonShow);
		}
	}

	private void SetReceiverButtonText(string str)
	{
		(transform.FindChild("Body/Panel/Receiver/Text") as RectTransform).GetComponent<Text>().text = str;
	}

	/// <summary>
	/// The Open button shows while closed and the Close button while open; space_DetailTop follows
	/// the open state.
	/// </summary>
	private void SetOpenColseState(bool toOpen)
	{
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Open") as RectTransform).gameObject.SetActive(!toOpen);
		(transform.FindChild("Body/Panel/Detail/ProductBg/Footer/OpenClose/Close") as RectTransform).gameObject.SetActive(toOpen);
		(transform.FindChild("Body/Panel/Detail/ProductBg/space_DetailTop") as RectTransform).gameObject.SetActive(toOpen);
	}

	/// <summary>
	/// Sound IDs are passed to SoundManager unchanged; playSe serves link and receive taps and
	/// playSeTouchC serves open and close taps.
	/// </summary>
	private static void playSe()
	{
		SoundManager.Play(275);
	}

	private static void playSeTouchC()
	{
		SoundManager.Play(277);
	}
}
