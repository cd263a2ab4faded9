/*
 * Fills one friend-list row from a HelperClass record: rank, name, title, last-play text, a
 * spawned character frame for the leader card, and the action buttons that suit the list type. The
 * frame's long press, the row body and each action button all report to the single callback given
 * to InitUI, tagged with a FriendListIconButtonType and the stored record, so the owner decides
 * what a tap does. InitUI must run before SetButtonActive, which reads the frame that InitUI
 * creates. SetButtonActive looks up all four action buttons by path, so the prefab needs every one
 * of them, even those the list type never shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;

public class FriendListIcon : MonoBehaviour
{
	/// <summary>
	/// Record passed to InitUI; the listeners read this field when they fire, so they report
	/// whatever record it holds at that moment.
	/// </summary>
	HelperClass		mHelperClass;
	public enum 	FriendListIconButtonType
	{
		CharaIcon,
		RemoveButton,
		AcceptButton,
		DenyButton,
		CancelButton,
		Body,
	};

	/// <summary>
	/// Signature the owner supplies: buttonType says which control fired, helperClass is this row's
	/// record.
	/// </summary>
	public delegate void FriendListIconButtonCallback(FriendListIconButtonType buttonType, HelperClass helperClass);
	FriendListIconButtonCallback 	mFriendListIconButtonCallback;
	/// <summary>
	/// Frame instantiated by InitUI; it stays null until then, so SetButtonActive called earlier
	/// throws.
	/// </summary>
	GameObject						mCharaFrame;

	//リストアイコンの初期化
	public void InitUI(int index, HelperClass helperClass, FriendList.FriendListType iconType, FriendListIconButtonCallback friendListIconButtonCallback, string tag)
	{
		mHelperClass = helperClass;
		mFriendListIconButtonCallback = friendListIconButtonCallback;
		// The lookup may return null, which only skips the item image at the check below;
		// LeaderCard itself is still dereferenced here and when setting the level, so it must not
		// be null.
		CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(helperClass.LeaderCard.ItemNo);

		transform.FindChild("HeaderImage/LVText").GetComponent<Text>().text = string.Format("ランク {0}", helperClass.Level);
		transform.FindChild("HeaderImage/NameText").GetComponent<Text>().text = string.Format("{0}", helperClass.Player_Name);
		TitleDetail titleDetail = SingletonBehaviour<Master>.Instance.FindEntity<TitleEntity>().Find(helperClass.TitleNo);
		transform.FindChild("FriendStatus/Title").GetComponent<Text>().text = string.Format("通り名\u3000「{0}」", (titleDetail == null) ? string.Empty : titleDetail.Name);
		// Campaign friends get an empty last-play line; all others get a relative time built from
		// UpdateDate.
		if (helperClass.IsCampaingFriend() == true){
			transform.FindChild("FriendStatus/LastPlayText").GetComponent<Text>().text = string.Empty;
		}
		else{
			transform.FindChild("FriendStatus/LastPlayText").GetComponent<Text>().text = this.getFinalLoginTime(helperClass.UpdateDate);
		}


		//charaImage
		GameObject charaFrameObject = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), tag)) as GameObject;

		if (cardDetail != null) {
			charaFrameObject.GetComponent<CharaFrame>().SetParamItemNo(index, cardDetail.ItemNo, "imageData." , 0, tag);
		}
		charaFrameObject.GetComponent<CharaFrame>().SetPvpRivalStatus(helperClass.LeaderCard.CardLevel);
		// SetParent keeps the world position, so the anchoredPosition reset further down is what
		// puts the frame at its anchor inside FrameImage.
		charaFrameObject.transform.SetParent(transform.FindChild("FrameImage"));
		mCharaFrame = charaFrameObject;

		{
		// FriendStatus 3 or higher shows the friend badge and anything lower hides it, e.g. 3
		// shows it and 2 hides it.
		if( helperClass.FriendStatus >= 3 )
			{
				transform.FindChild("HeaderImage/FriendImage").gameObject.SetActive(true);
			}
			else
			{
				transform.FindChild("HeaderImage/FriendImage").gameObject.SetActive(false);
			}
		charaFrameObject.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
			{
				mFriendListIconButtonCallback(FriendListIconButtonType.CharaIcon, mHelperClass);
			});


		}//charaImage
		charaFrameObject.GetComponent<CharaFrame>().EnableLongPress(true);
		charaFrameObject.SetActive(true);
		charaFrameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		// Tapping the row background reports Body, separate from the long press on the frame.
		transform.FindChild("FriendBase").GetComponent<Button>().onClick.AddListener(() =>
			{
				mFriendListIconButtonCallback(FriendListIconButtonType.Body, mHelperClass);
			});

		// Only the buttons for this list type are switched on; the rest keep their prefab state,
		// and Non or any other type adds none. Each InitUI call adds more listeners, so calling it
		// twice on one icon fires the callback twice per tap.
		switch (iconType) {
		case FriendList.FriendListType.FriendList:
			{
					transform.FindChild("Buttons/DeleteFriendButton").gameObject.SetActive(true);
					transform.FindChild("Buttons/DeleteFriendButton").GetComponent<Button>().onClick.AddListener(() =>
						{
							mFriendListIconButtonCallback(FriendListIconButtonType.RemoveButton, mHelperClass);
						});
					transform.FindChild("Buttons/DeleteFriendButton/Text").GetComponent<Text>().text = LocalizedString.Get("buttonRemoveFriend");
			}
			break;
		case FriendList.FriendListType.ApprovalPendingList:
			{
				transform.FindChild("Buttons/RejectFriendButton").gameObject.SetActive(true);
				transform.FindChild("Buttons/RejectFriendButton").GetComponent<Button>().onClick.AddListener(() =>
				{
					mFriendListIconButtonCallback(FriendListIconButtonType.DenyButton, mHelperClass);
				});

				transform.FindChild("Buttons/ApprovalFriendButton").gameObject.SetActive(true);
				transform.FindChild("Buttons/ApprovalFriendButton").GetComponent<Button>().onClick.AddListener(() =>
				{
					mFriendListIconButtonCallback(FriendListIconButtonType.AcceptButton, mHelperClass);
				});
				transform.FindChild("Buttons/RejectFriendButton/Text").GetComponent<Text>().text = LocalizedString.Get("buttonDenyFriend");
				transform.FindChild("Buttons/ApprovalFriendButton/Text").GetComponent<Text>().text = LocalizedString.Get("buttonAcceptFriend");
			}
			break;
		case FriendList.FriendListType.ClaimedList:
			{
				transform.FindChild("Buttons/CancelFriendButton").gameObject.SetActive(true);
				transform.FindChild("Buttons/CancelFriendButton").GetComponent<Button>().onClick.AddListener(() =>
				{
					mFriendListIconButtonCallback(FriendListIconButtonType.CancelButton, mHelperClass);
				});
				transform.FindChild("Buttons/CancelFriendButton/Text").GetComponent<Text>().text = LocalizedString.Get("buttonCancelFriend");
			}
			break;

		case FriendList.FriendListType.Non:
		default:
			break;
		}
	}

	/// <summary>
	/// Toggles the Button components rather than the GameObjects, so hidden buttons stay hidden and
	/// visible ones just stop responding; the frame's long press is toggled too.
	/// </summary>
	public void SetButtonActive(bool isActive)
	{
		mCharaFrame.GetComponent<CharaFrame>().EnableLongPress(isActive);
		transform.FindChild("Buttons/DeleteFriendButton").gameObject.GetComponent<Button>().enabled = isActive;
		transform.FindChild("Buttons/RejectFriendButton").gameObject.GetComponent<Button>().enabled = isActive;
		transform.FindChild("Buttons/ApprovalFriendButton").gameObject.GetComponent<Button>().enabled = isActive;
		transform.FindChild("Buttons/CancelFriendButton").gameObject.GetComponent<Button>().enabled = isActive;
	}

	// 暫定：前回ログイン関数
	private string getFinalLoginTime(string date){

		// DateTime.Parse throws on a string it cannot read, and the result is compared against the
		// server clock, not the device clock.
		System.DateTime time = System.DateTime.Parse(date);
		System.DateTime now = ServerTime.GetDateTime;

		System.TimeSpan takTime = now - time;

		// Days above 7 means at least 8 whole days, so exactly 7 days and 5 hours still shows the
		// days-and-hours form; 1 day 3 hours gives days and hours, 2 hours 40 minutes gives hours
		// only, 40 minutes gives minutes. If UpdateDate is later than server time, the span is
		// negative and ends in the minutes branch with zero or a negative count.
		if (takTime.Days > 7) {
			return "最終プレイ:\u3000\u30007日以上";
		} else if (takTime.Days >= 1) {
			return string.Format ("最終プレイ:\u3000\u3000{0}" + "日" + "{1}" + "時間前", takTime.Days, takTime.Hours);
		} else if (takTime.Hours >= 1) {

			return string.Format ("最終プレイ:\u3000\u3000{0}" + "時間前", takTime.Hours);
		} else {
			return string.Format ("最終プレイ:\u3000\u3000{0}" + "分前", takTime.Minutes);
		}


	}
};
