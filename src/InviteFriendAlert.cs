/*
 * Confirmation popup that asks whether to send a friend request to one found player. Show stores
 * the record and three callbacks in static fields and loads the scene additively, and the new
 * instance's Start reads those statics, so a second Show before that replaces the first one's
 * data. Start builds a FriendListIcon with no action buttons, wires Yes and No, and loads a back
 * button asynchronously. Yes sends the request and runs the yes callback after the result alert;
 * No and Back run their callbacks and close. isButtonActive allows one choice and is restored only
 * when the request fails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using GameRequest;

public class InviteFriendAlert : PFScene
{
	/// <summary>
	/// Placed under the Canvas found by name rather than under this object, so onDestroy destroys
	/// it explicitly when closing.
	/// </summary>
	static GameObject		mBackButton;
	static public HelperClass	mHelperClass;
	static UnityAction mYesCall;
	static UnityAction mNoCall;
	static UnityAction mBackCall;
	/// <summary>
	/// Cleared by the first tap on No, Yes or Back; only buttonActive, passed to the failure alert,
	/// sets it again.
	/// </summary>
	bool isButtonActive = true;

	/// <summary>
	/// One tag names the scene, tags resource loads and drives both unloads.
	/// </summary>
	static string mResourcesTag = "InviteFriendAlert";

	public static void Show( HelperClass helperClass, UnityAction yesCall, UnityAction noCall, UnityAction backCall )
	{
		mHelperClass		= helperClass;
		mYesCall			= yesCall;
		mNoCall				= noCall;
		mBackCall			= backCall;

		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive( mResourcesTag );
	}

	//初期化
	public void Start(){
		GameObject canvas = GameObject.Find ("Canvas");
		// Reparents under the object named Canvas; if none exists, canvas is null and this line
		// throws.
		this.transform.SetParent (canvas.transform);

		//アニメーション
		transform.FindChild ("ImageBg").gameObject.GetComponent<WindowAnimation>().ScaleStartAnimation(null);

		transform.FindChild ("ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<Button>().onClick.AddListener( () => 
			{
				if (!isButtonActive){
					return;
				}
				isButtonActive = false;
				playSeNo();
				if (mNoCall != null){
					mNoCall.Invoke();
				}
				OnClose();
			});

		transform.FindChild ("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.AddListener( () => 
			{
				if (!isButtonActive)
				{
					return ;
				}
				isButtonActive = false;
				playSeYes();
				// Yes does not close the popup; closing is left to the callback run from
				// ReceiveResponse.
				GameRequest.Friend.SendRequestCmd ( mHelperClass.FriendCode, ReceiveResponse ) ;
			});

		SetBackButton ();

		//friend
		transform.FindChild ("ImageBg/FriendListIcon").GetComponent<FriendListIcon>().InitUI (0, mHelperClass, FriendList.FriendListType.Non, OnFriendListIconsButtonTap, mResourcesTag);
		//descriptionText
		transform.FindChild("ImageBg/TextParent/TextAlert").GetComponent<Text>().text = LocalizedString.Get("textInviteFriendAlert");
		transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes/Text").GetComponent<Text>().text = LocalizedString.Get("textInviteFriendAlertYes");
	}

	public void SetBackButton(){
		// The back button appears only when the load finishes; a failed load logs and leaves
		// mBackButton null, so the hardware back check in Update never fires.
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync( "ButtonBack", typeof(GameObject), mResourcesTag, LoadButtonEndDelegate );
	}

	private void LoadButtonEndDelegate(LoadParameter _param)
	{
		if( _param.IsFailed )
		{
			Debug.Log("BackButton not create");
			return;
		}

		mBackButton = Instantiate( _param.ResultObject ) as GameObject;
		mBackButton.transform.SetParent (GameObject.Find( "Canvas").transform );

		// Cancels the prefab's anchored offset, then shifts 40 units on x and y; e.g.
		// anchoredPosition (100, -50) with localPosition (300, 200) ends at (240, 290).
		Vector3 pivot = mBackButton.GetComponent<RectTransform> ().anchoredPosition;
		mBackButton.transform.localPosition -= pivot;
		mBackButton.transform.localPosition += new Vector3 (40, 40, 0);
		mBackButton.name = "ButtonBack";
		mBackButton.GetComponent<Button> ().onClick.AddListener (() => {
			if (!isButtonActive){
				return;
			}
			isButtonActive = false;
			playSeBack();
			if (mBackCall != null){
				mBackCall.Invoke();
			}
			OnClose();
		});
	}

	//終了
	static	public void OnClose( )
	{
		//描画削除
		onDestroy();

		//リソース開放
		SingletonBehaviour<ResourceManager>.Instance.Unload( mResourcesTag );
		//画面削除
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(mResourcesTag );
	}

	//シーン削除時のゴミを削除
	static public void onDestroy()
	{
		// The null check and reset make a second call do nothing.
		if( mBackButton != null )
		{
			Destroy (mBackButton);
			mBackButton = null;
		}
	}

	/// <summary>
	/// Only the long press on the character frame acts; Body and the other types are ignored.
	/// </summary>
	public void OnFriendListIconsButtonTap(FriendListIcon.FriendListIconButtonType buttonType, HelperClass helperClass)
	{
		switch (buttonType) {
		case FriendListIcon.FriendListIconButtonType.CharaIcon: {
			openDetail (helperClass);
		}
			break;

		default:
			{
				//Do Nothing
			}
			break;
		}
	}

	/// <summary>
	/// Copies the leader card's level, styles, stats and limit-break values into the detail
	/// dialog's parameters in order.
	/// </summary>
	private void openDetail(HelperClass helperClass){
		HelperClass currentHelper = helperClass;
		LeaderCardClass currentLeaderCard = currentHelper.LeaderCard;
		int itemno = currentLeaderCard.ItemNo;
		int cardLevel = currentLeaderCard.CardLevel;
		int special_Rank = currentLeaderCard.SpecialAttackLevel;
		int	style1_No = currentLeaderCard.Style1No;
		int style1_Lv = currentLeaderCard.Style1Lv;
		int style2_No = currentLeaderCard.Style2No;
		int style2_Lv = currentLeaderCard.Style2Lv;
		int friend_HP = currentLeaderCard.Hp;
		int friend_ATK = currentLeaderCard.Attack;
		int friend_Recover = currentLeaderCard.Recover;
		int breakPoint_HP = currentLeaderCard.LimitbreakHp;
		int breakPoint_ATK = currentLeaderCard.LimitbreakAttack;
		int breakPoint_Recover = currentLeaderCard.LimitbreakRecover;
		PRIROVEL.CharaDetail.CharaDetail.OpenDialog(itemno, cardLevel, special_Rank, style1_No,
			style1_Lv, style2_No, style2_Lv, friend_HP, friend_ATK,
			friend_Recover, breakPoint_HP, breakPoint_ATK, breakPoint_Recover, true, false, true, null, true);
	}

	/// <summary>
	/// A failure alert re-enables the buttons from both of its actions so the player can choose
	/// again. On success both alert actions run the yes callback and the buttons stay disabled; a
	/// null parameter also takes this path.
	/// </summary>
	private void ReceiveResponse( RequestParameter _parameter )
	{

		if( _parameter != null )
		{
			if( _parameter.IsFailed )
			{
				// エラーメッセージ
				CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES, buttonActive, buttonActive );
				return ;
			}
		}
			
		CommonAlert.Show(LocalizedString.Get("textClaimedFriend"), CommonAlert.CA_YES,
			() => 
			{
				if (mYesCall != null)
				{
					mYesCall.Invoke();
				}
			},
			() => 
			{
				if (mYesCall != null)
				{
					mYesCall.Invoke();
				}
			});
	}

	public static bool IsShowing
	{
		get
		{
			// True while the scene manager still holds a scene under this popup's tag.
			return SingletonBehaviour<PFSceneManager>.Instance.GetScene( mResourcesTag ) != null;
		}
	}

	//戻る音
	private static void playSeBack(){
		SoundManager.Play( /*Sound id*/ 278 /*SE ID*/, -1 /* 出力元char ID */, 100 /* 出力ボリューム 0-100 */, false, false );
	}
	private static void playSeYes(){
		SoundManager.Play( /*Sound id*/ 282 /*SE ID*/, -1 /* 出力元char ID */, 100 /* 出力ボリューム 0-100 */, false, false );
	}
	private static void playSeNo(){
		SoundManager.Play( /*Sound id*/ 283 /*SE ID*/, -1 /* 出力元char ID */, 100 /* 出力ボリューム 0-100 */, false, false );
	}

	void Update()
	{
		// Hardware back is routed through the back button's onClick, so it gets the same
		// one-choice guard and callbacks; before the button loads it is ignored.
		if( SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed( gameObject ) && mBackButton != null )
		{
			mBackButton.GetComponent<Button>().onClick.Invoke();
		}
	}

	public void buttonActive(){
		isButtonActive = true;
	}
};
