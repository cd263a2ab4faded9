/*
 * Invite-friends popup: it shows the player's own friend code and invited count, opens an external
 * invite link for each method, and lets the player enter another player's code. Start wires all
 * buttons and labels, then asks the server for the invite count; ReceiveGetInviteResponse fills
 * the count, picks between the code input and the already-entered text, and plays the open
 * animations. An entered code goes through FindFriend.CheckFriendID, GetInviteCmd and
 * ReceiveResponse, then, unless the helper cache already holds that code with a nonzero status, a
 * friend search whose result opens InviteFriendAlert. mIsButtonActive stops a second code
 * submission while a request is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class InviteFriend : PFScene
{
	/// <summary>
	/// Set by ReceiveGetInviteResponse: Start when the open animations begin, Stay once the inner
	/// window's animation ends.
	/// </summary>
	enum PopupState
	{
		Start,
		Stay,
	}

	/// <summary>
	/// Each name also serves as a suffix in Start, forming the button object name ("Button" + name)
	/// and the label key ("buttonInvite" + name).
	/// </summary>
	enum InviteMethodType
	{
		Line,
		Facebook,
		Twitter,
		SMS,
		Email,
		Review
	}

	private GameObject			m_backButton;
	private GameObject			m_window;
	private GameObject			m_bgBase1;

	private PopupState			mFriendListState;
	/// <summary>
	/// Cleared when a code is submitted; restored by a failed ID check or by either response
	/// handler. Only the code submit button checks it.
	/// </summary>
	private	bool				mIsButtonActive = true;
	/// <summary>
	/// Code sent with GetInviteCmd, kept so the success path can check the helper cache and search
	/// for the same code.
	/// </summary>
	private string				mInviteFriednCode = string.Empty;

	//初期化
	void Start ()
	{
		m_window = gameObject.transform.FindChild("Window").gameObject;
		m_bgBase1 = gameObject.transform.FindChild ("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
		m_backButton = transform.FindChild ("ButtonClose").gameObject;
		//友達申請ボタン
		Dictionary<string, InviteMethodType> buttonList = new Dictionary<string, InviteMethodType> ();
		// Adding a method here needs a matching Button object under InviteButtons and a matching
		// localized label key, or FindChild returns null and Start throws.
		buttonList.Add ("Line", InviteMethodType.Line);
		buttonList.Add ("Facebook", InviteMethodType.Facebook);
		buttonList.Add ("Twitter", InviteMethodType.Twitter);
		buttonList.Add ("SMS", InviteMethodType.SMS);
		buttonList.Add ("Email", InviteMethodType.Email);
		buttonList.Add ("Review", InviteMethodType.Review);

		string ButtonPath = "ImageFrame/InviteButtons";
		foreach (string buttonName in buttonList.Keys) {
			// Each iteration's own local is captured, so every button passes its own method type.
			InviteMethodType currentButtonType = buttonList [buttonName];
			m_bgBase1.transform.FindChild (ButtonPath + "/Button" + buttonName).GetComponent<Button> ().onClick.AddListener (() =>
				{					
					playSe();					
					CallInviteAPI (currentButtonType);
				});
			m_bgBase1.transform.FindChild (ButtonPath + "/Button" + buttonName + "/Text").GetComponent<Text> ().text = LocalizedString.Get ("buttonInvite" + buttonName);
		}

		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode/ButtonBG/Button").GetComponent<Button> ().onClick.AddListener (() =>
			{
				// Ignores taps while a submitted code still waits for its response.
				if (!mIsButtonActive) {
					return;
				}
				playSe();							
				mIsButtonActive = false;
				string friendID = m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode/FriendIDParent").GetComponent<InputField> ().text;
				string reason = string.Empty;
				// An ID that fails the check only re-enables the button; the reason string is not
				// shown here.
				if (FindFriend.CheckFriendID (friendID, out reason)) {
					mInviteFriednCode = friendID;
					GameRequest.Invite.GetInviteCmd (friendID, ReceiveResponse);
				}
				else {
					mIsButtonActive = true;
				}
			});
		// The field starts with localized default text, so submitting it untouched validates that
		// text.
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode/FriendIDParent").GetComponent<InputField> ().text = LocalizedString.Get ("textInputFieldDefault");

		m_backButton.GetComponentInParent<Button> ().onClick.AddListener (() => 
			{
				playSeBack();				
				OnClose ();
			});

		//テキスト読み込み
		m_window.transform.FindChild("HeaderBase/HelperListMarqueeBase/HelperListMarquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.FriendList_InviteFriend));
		m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>().text = LocalizedString.Get("titleInviteFriend");
		m_bgBase1.transform.FindChild ("ImageFrame/InviteBase/Title").GetComponent<Text> ().text = LocalizedString.Get ("textCurrentInvitedFriendCount");
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/PlayersID").GetComponent<Text> ().text = LocalizedString.Get ("textPlayerID");
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode/FriendsID").GetComponent<Text> ().text = LocalizedString.Get ("textInputFieldInvite");
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode/FriendsID/Text").GetComponent<Text> ().text = LocalizedString.Get ("textInputFieldInviteSub");
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InvitedText/Text").GetComponent<Text> ().text = LocalizedString.Get ("textInputedInviteCode");
		// Placeholder values until the server count arrives.
		SetInviteFriendCount (0);
		SetInviteStateText (LocalizedString.Get ("textInviteFriendMessage"));
		SetPlayerFriendCode (SingletonBehaviour<GameRequest.AppRequest>.Instance.FriendCode);
		// The rest of the setup, including the open animations, happens only when this response
		// returns.
		GameRequest.Invite.GetInviteCnt (ReceiveGetInviteResponse);
		Menu.SetMenuIcon (Menu.SET_MENU_ICON.ICON_INVITE);
	}

	//更新
	void Update ()
	{
		switch (mFriendListState)
		{
		case PopupState.Start:
			break;

		case PopupState.Stay:
			break;	
		default:
			break;
		}
	}

	//終了
	static	public void OnClose( )
	{
		// Static so it can be passed as a plain callback; the menu is notified before the scene is
		// unloaded.
		Menu.PopupCallback ();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("InviteFriend" );
	}

	//招待方法ボタンたっち
	private void CallInviteAPI(InviteMethodType inviteMethodType){
		// The flag is set back to true at the end of this same call.
		mIsButtonActive = false;
		// Most URL templates receive the player's friend code as {0}; the Facebook and Review
		// templates are formatted with no arguments, so they must contain no placeholders.
		string friendCode = SingletonBehaviour<GameRequest.AppRequest>.Instance.FriendCode;
		switch (inviteMethodType) {
		case InviteMethodType.Line:
			Application.OpenURL (string.Format (LocalizedString.Get ("urlLine"), friendCode));
			break;
		case InviteMethodType.Facebook:
			Application.OpenURL (string.Format (LocalizedString.Get ("urlFacebook")));
			break;
		case InviteMethodType.Twitter:
			Application.OpenURL (string.Format (LocalizedString.Get ("urlTwitter"), friendCode));
			break;
		case InviteMethodType.SMS:
			Application.OpenURL (string.Format (LocalizedString.Get ("urlSMS"), friendCode));
			break;
		case InviteMethodType.Email:
			{
				Application.OpenURL (string.Format (LocalizedString.Get ("urlEmail"), friendCode));
			}
			break;
		case InviteMethodType.Review:
			Application.OpenURL (string.Format (LocalizedString.Get ("urlReviewAndroid")));
			break;
		default:
			break;
		}
		mIsButtonActive = true;
	}

	//フレンドコードセット
	private void SetPlayerFriendCode(string playerFriendCode){
		m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/PlayerIDParent/Text").GetComponent<Text> ().text = playerFriendCode;
	}

	//フレンド人数セット
	private void SetInviteFriendCount(int count){
		m_bgBase1.transform.FindChild ("ImageFrame/InviteBase/InvitedFriend/Text").GetComponent<Text> ().text = count.ToString () + "人";
	}

	//招待テキストセット
	private void SetInviteStateText(string text){
		m_bgBase1.transform.FindChild ("ImageFrame/InviteBase/Text").GetComponent<Text> ().text = text;
	}

	/// <summary>
	/// true shows the code input, hides the entered-code text and puts the invite buttons at y
	/// -203; false does the reverse and raises the buttons to y -134.
	/// </summary>
	private void ShowInviteCodeInputField(bool canInviteFriend){
		GameObject inputField = m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InviteCode").gameObject;
		GameObject inviteText = m_bgBase1.transform.FindChild ("ImageFrame/InviteIDBase/InvitedText").gameObject;
		GameObject inviteButtons = m_bgBase1.transform.FindChild ("ImageFrame/InviteButtons").gameObject;

		if (canInviteFriend) {
			inputField.SetActive (true);
			inviteText.SetActive (false);
			inviteButtons.transform.localPosition = new Vector3 (0, -203, 0);
		} else {
			inputField.SetActive (false);
			inviteText.SetActive (true);
			inviteButtons.transform.localPosition = new Vector3 (0, -134, 0);
		}
	}

	/// <summary>
	/// The flag is re-enabled first, so a forced move or an error also unlocks submission. A null
	/// parameter skips the failure check and is handled as success.
	/// </summary>
	private void ReceiveResponse(RequestParameter _parameter)
	{
		mIsButtonActive = true;
		if ( GameRequest.AppRequestHandling.IsForceMoving( _parameter, OnClose ) )
		{
			return ;
		}

		if( _parameter != null )
		{
			if( _parameter.IsFailed )
			{
				// エラーメッセージ
				CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES );
				return ;
			}
		}

		// Confirming the success alert swaps the input for the entered-code text, then scans the
		// helper cache: a helper with the same code and a nonzero FriendStatus counts as already
		// linked, and only when none is found does a search for that code start.
		CommonAlert.Show( LocalizedString.Get("textInviteSccess"), CommonAlert.CA_YES,
			() => 
			{
				ShowInviteCodeInputField(false);
				bool didInvited = false;
				foreach (HelperClass helper in HelperCache.GetAll())
				{
					if (helper.FriendCode == mInviteFriednCode && helper.FriendStatus != 0){
						didInvited = true;
					}
				}
				if (!didInvited){
					GameRequest.Friend.SearchCmd (mInviteFriednCode, ReceiveResponseFindFriend);
				}
			},
			() => 
			{
				
			} );
	}

	//招待者数取得webapi
	private void ReceiveGetInviteResponse(RequestParameter _parameter)
	{
		if ( GameRequest.AppRequestHandling.IsForceMoving( _parameter, ToHome ) )
		{
			return ;
		}

		if( _parameter != null )
		{
			if( _parameter.IsFailed )
			{
				// エラーメッセージ
				CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES );
				return ;
			}
		}

		// Both values come from the response's result object; inviteFlag 0 shows the code input
		// and any other value shows the entered-code text.
		int inviteCount = JsonUtil.getIntValue( _parameter.Response[ "result" ] as Dictionary<string, object>, "inviteCnt" );
		int inviteFlag = JsonUtil.getIntValue( _parameter.Response[ "result" ] as Dictionary<string, object>, "inviteFlag" );

		SetInviteFriendCount (inviteCount);
		ShowInviteCodeInputField (inviteFlag == 0 ? true : false);

		mFriendListState = PopupState.Start;
		// The outer window animation has no callback; only the inner one's completion moves the
		// state to Stay.
		m_window.GetComponent<WindowAnimation>().PosStartAnimation(null);

		m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(() =>
		{
			mFriendListState = PopupState.Stay;
		});
	}

	/// <summary>
	/// Instance wrapper around the static OnClose, used as the forced-move callback.
	/// </summary>
	private void ToHome(){
		OnClose ();
	}

	//決定音
	private static void playSe(){
		// Sound id 275 at volume 100, with -1 as the source char ID, as the inline comments label
		// the arguments.
		SoundManager.Play( /*Sound id*/ 275 /*SE ID*/, -1 /* 出力元char ID */, 100 /* 出力ボリューム 0-100 */, false, false );
	}

	//戻る音
	private static void playSeBack(){
		SoundManager.Play( /*Sound id*/ 278 /*SE ID*/, -1 /* 出力元char ID */, 100 /* 出力ボリューム 0-100 */, false, false );
	}

	/// <summary>
	/// Re-enables submission, then acts only when result is a dictionary, building a HelperClass
	/// from it for the confirmation popup; any other response shape does nothing.
	/// </summary>
	private void ReceiveResponseFindFriend(RequestParameter _parameter)
	{
		mIsButtonActive = true;
		if ( GameRequest.AppRequestHandling.IsForceMoving( _parameter, ToHome ) )
		{
			return ;
		}

		if( _parameter != null )
		{
			if( _parameter.IsFailed )
			{
				// エラーメッセージ
				CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES );
				return ;
			}
		}

		var response = _parameter.Response;
		if (response.ContainsKey ("result") && response ["result"] is IDictionary)
		{
			//フレンド検索結果
			Dictionary<string, object> listResult		= response["result"] as Dictionary<string, object>;

			HelperClass helperClass = HelperClass.CreateFromJSON(listResult);

			// All three popup outcomes just unload the InviteFriendAlert scene, leaving this
			// invite popup open.
			InviteFriendAlert.Show (helperClass, 
				() => 
			{
				SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("InviteFriendAlert" );
			},
				()=>
			{
				SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("InviteFriendAlert" );
			},
				()=>
			{
				SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("InviteFriendAlert" );
			});
		}
	}
}
