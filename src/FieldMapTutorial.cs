/*
 * Drives the field map's part of the tutorial: it disables and greys out the map's menu buttons,
 * starts the demo navigation for the current tutorial step, and closes the last step by sending a
 * step update to the server. Start does the first lockdown when the tutorial has not reached END.
 * Update then does two things: it reacts to the Tutorial singleton's FieldUpdate flag, and after
 * the navigation fades out it decides each frame which button to re-enable or whether to leave for
 * the title scene. The server reply arrives in tutorialDelegate, which either restores the map UI
 * or shows a popup; that popup resends the request or returns to the title. m_isConnect is shared
 * by these methods so that only one step request is pending at a time.
 */
using UnityEngine;
using GameObjectExtensions;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップチュートリアル.
/// </summary>
public class FieldMapTutorial : MonoBehaviour
{
	/// <summary>
	/// Set when the END_DEMO branch sends its step request and cleared when the reply succeeds or
	/// the user declines the popup. While it is set, Update sends no second request, including
	/// during the retry loop.
	/// </summary>
	private bool	m_isConnect;


	/// <summary>
	/// Runs once when the map opens. If the tutorial is at any step other than END, the banner is
	/// hidden and the seven map buttons are disabled and greyed before the first Update.
	/// </summary>
	private void Start()
	{
		// チュートリアル中はチュートリアルメニューの状態にする.
		if ( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.END) == false )
		{
			SingletonBehaviour< Tutorial >.Instance.OnEnd();

			// FindChildRecursively results are used without a null check, so the map hierarchy
			// must contain each of these named children.
			GameObject	uLobjBanner	= gameObject.FindChildRecursively("BannerBaseImage");
			uLobjBanner.SetActive( false );

			lockButton( gameObject.FindChildRecursively("MissionButton"), false );		// ミッション(クエスト選択)
			lockButton( gameObject.FindChildRecursively("MapChangeButton"), false );	// マップ切替
			lockButton( gameObject.FindChildRecursively("NewsButton"), false );			// ニュース
			lockButton( gameObject.FindChildRecursively("PresentButton"), false );		// 周回
			lockButton( gameObject.FindChildRecursively("BattleButton"), false );		// 編成
			lockButton( gameObject.FindChildRecursively("EpisodeButton"), false );		// リストボタン
			lockButton( gameObject.FindChildRecursively("GachaButton"), false );		// ガチャ
		}
	}

	private void Update()
	{
		// FieldUpdate works as a one-shot trigger. It is read here and cleared further down once
		// the tutorial branch runs, so the lockdown and the navigation start happen once each time
		// the Tutorial singleton raises it.
		bool uIsTutorialUpdate = SingletonBehaviour< Tutorial >.Instance.FieldUpdate;
		// While a BattleController scene is loaded, the trigger is ignored for this frame but left
		// raised. The work then runs on the first frame after that scene is gone.
		if( uIsTutorialUpdate && PFSceneManager.Instance.GetScene("BattleController") )
		{ uIsTutorialUpdate = false; }

		if( uIsTutorialUpdate )
		{
			bool	uIsTutorial	= false;
			// The tutorial branch runs only for steps other than END, TUTORIAL_DOWNLOAD and
			// FIRST_BATTLE. For those three steps the flag stays raised and nothing happens here.
			if(	SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.END) == false &&
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.TUTORIAL_DOWNLOAD) == false &&
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.FIRST_BATTLE) == false )
			{ uIsTutorial = true; }

			if( uIsTutorial )
			{
				GameObject	uLobjBanner	= gameObject.FindChildRecursively("BannerBaseImage");
				uLobjBanner.SetActive( false );
				lockButton( gameObject.FindChildRecursively("MissionButton"), false );		// ミッション(クエスト選択)
				lockButton( gameObject.FindChildRecursively("MapChangeButton"), false );	// マップ切替
				lockButton( gameObject.FindChildRecursively("NewsButton"), false );			// ニュース
				lockButton( gameObject.FindChildRecursively("PresentButton"), false );		// 周回
				lockButton( gameObject.FindChildRecursively("BattleButton"), false );		// 編成
				lockButton( gameObject.FindChildRecursively("EpisodeButton"), false );		// リストボタン
				lockButton( gameObject.FindChildRecursively("GachaButton"), false );		// ガチャ	
				
				// Only the first matching step starts a navigation. GACHA and ASSETS_DOWNLOAD
				// share the GACHA file, and MISSION and END_DEMO share the MISSION file. A step
				// with no branch still gets the lockdown above and the flag clear below.
				if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.SET_TEAM) )
				{
					// Any existing finger animation is removed before the team-setting navigation
					// starts.
					SingletonBehaviour< Tutorial >.Instance.DeleteFingerAnime();
					SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.SET_TEAM, Tutorial.DEMO_NAVI_NAME_NO.SET_TEAM_MAP);
				}
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.CHARA_PRESENT) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.PRESENT, Tutorial.DEMO_NAVI_NAME_NO.PRESENT_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.GACHA) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.GACHA, Tutorial.DEMO_NAVI_NAME_NO.GACHA_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.GACHA, Tutorial.DEMO_NAVI_NAME_NO.ASSET_DOWNLOAD_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.QUEST_03_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.MISSION) )
				{ SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.MISSION, Tutorial.DEMO_NAVI_NAME_NO.MISSION_MAP); }
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.END_DEMO) )
				{
					SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.MISSION, Tutorial.DEMO_NAVI_NAME_NO.LAST);
					// The attention effect is placed on the MiniMap child. The END_DEMO branch
					// further down waits for IsEffAttention to report true before it sends the
					// final step request.
					GameObject uLobjMiniMap = gameObject.FindChildRecursively("MiniMap");
					SingletonBehaviour< Tutorial >.Instance.SetEffAttention( uLobjMiniMap, new Vector3( 0.0f, -78.0f, -1.0f ), FieldMap.ResourcesTagName, 1.0f, "Default" );
				}

				SingletonBehaviour< Tutorial >.Instance.FieldUpdate = false;

				// Map touches are blocked under the key "Tutorial". The same key is released by
				// Valid in the else branch below or by a successful step update in
				// tutorialDelegate.
				SingletonBehaviour< MapTouchAgent >.Instance.Invalid("Tutorial");
			}
		}

		// Checked every frame, separately from the trigger above, but acts only once map touches
		// are stopped and the navigation's fade-out demo has ended.
		if( SingletonBehaviour< MapTouchAgent >.Instance.IsStop() == true && SingletonBehaviour< Tutorial >.Instance.IsNaviFadeoutEndDemo() == true )
		{
			// For these five steps the player is steered to one button or leaves the map. For any
			// other step, touches are allowed again under the "Tutorial" key.
			if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.SET_TEAM ) ||
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.GACHA ) ||
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.ASSETS_DOWNLOAD ) ||
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.MISSION ) ||
				SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.END_DEMO ) )
			{
				// ガチャのチュートリアル.
				if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.GACHA ) &&
					SingletonBehaviour< Tutorial >.Instance.IsFingerAnime() == false &&
					PFSceneManager.Instance.GetScene( "Gacha" ) == null )
				{
					// The IsFingerAnime check and the absent Gacha scene keep this from creating
					// the animation again every frame. Only the gacha button is made interactable
					// again, and it keeps its grey colour.
					GameObject	uLobjBatpan	= gameObject.FindChildRecursively("GachaButton");
					SingletonBehaviour< Tutorial >.Instance.SetTapFingerAnime(uLobjBatpan, new Vector3( -50.0f, 0.0f, -1.0f ), FieldMap.ResourcesTagName, 240.0f, 0, "Default" );
					uLobjBatpan.GetComponent< UnityEngine.UI.Button >().interactable = true;
				}
				// ガチャのインポートが終了したら.
				else if( PFSceneManager.Instance.GetScene( "Gacha" ) == null &&
					SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.ASSETS_DOWNLOAD ) )
				{
					// チュートリアル終了処理.
					SingletonBehaviour< Tutorial >.Instance.OnEnd();
					// This runs only once the Gacha scene is gone during ASSETS_DOWNLOAD. It
					// leaves the map for Title and sets that scene's start option to Authorize.
					Menu.OnClose();

					// タイトルに戻る.
					var uLobjTitle = PFSceneManager.Instance.LoadScene("Title");
					uLobjTitle.GetComponent< Title >().Option = Title.StartOption.Authorize;
				}
				// ミッションのチュートリアル.
				else if( SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.MISSION ) &&
					SingletonBehaviour< Tutorial >.Instance.IsFingerAnime() == false &&
					PFSceneManager.Instance.GetScene( "Mission" ) == null )
				{
					GameObject	uLobjBatpan	= gameObject.FindChildRecursively("MissionButton");
					SingletonBehaviour< Tutorial >.Instance.SetTapFingerAnime(uLobjBatpan, new Vector3( 50.0f, 0.0f, -1.0f ), FieldMap.ResourcesTagName, 0.0f, 0, "Default" );
					uLobjBatpan.GetComponent< UnityEngine.UI.Button >().interactable = true;
				}
				else if(	SingletonBehaviour< Tutorial >.Instance.IsEffAttention() &&
					SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.END_DEMO ) &&
					m_isConnect == false )
				{
					// Set before the request is sent. The following frames still meet this
					// condition while the reply is pending, so the flag is what stops a second
					// send.
					m_isConnect = true;

					LoadIndicator.Instance.Show();
					// The reply goes to tutorialDelegate on both success and failure.
					// onDecidePopupYes repeats this same call on retry.
					GameRequest.User.SetStep( 1000, tutorialDelegate );
					GPGSUtil.AchievemtnTutorial();
				}
			}
			else
			{
				SingletonBehaviour< MapTouchAgent >.Instance.Valid("Tutorial");
			}
		}
	}

	/// <summary>
	/// ボタンを押せなくする.
	/// </summary>
	private void lockButton(GameObject button, bool value) {

		// Sets interactable on the Button itself, then colours its direct children and
		// grandchildren: white when value is true, grey when it is false. The button's own Image,
		// and anything deeper than two levels, keep their colour.
		button.GetComponent<UnityEngine.UI.Button>().interactable = value;
		
		// ロックするか
		Color col = Color.white;
		if (value == false) {
			col = Color.gray;
		}

		// ボタンに関連した色を変える
		foreach (Transform tra in button.transform) {
			UnityEngine.UI.Image image = tra.gameObject.GetComponent< UnityEngine.UI.Image >();
			if (image != null) {
				image.color = col;
			}
			UnityEngine.UI.Text text = tra.gameObject.GetComponent< UnityEngine.UI.Text >();
			if (text != null) {
				text.color = col;
			}
			// Second level: for a child holding a label, both the child's Image and the label's
			// Text get the same colour.
			if (tra.transform.childCount > 0) {
				foreach (Transform tral in tra.transform) {
					UnityEngine.UI.Image childImage = tral.gameObject.GetComponent< UnityEngine.UI.Image >();
					if (childImage != null) {
						childImage.color = col;
					}
					UnityEngine.UI.Text childText = tral.gameObject.GetComponent< UnityEngine.UI.Text >();
					if (childText != null) {
						childText.color = col;
					}
				}
			}
		}
	}

	/// <summary>
	/// チュートリアルデリゲート.
	/// </summary>
	/// <param name="a_clRequest">リクエスト.</param>
	private void tutorialDelegate( RequestParameter a_clRequest )
	{
		// The indicator is hidden first so it is gone before either popup below appears.
		LoadIndicator.Instance.Hide( false );

		// On a forced move nothing else runs, and m_isConnect stays set.
		if( GameRequest.AppRequestHandling.IsForceMoving( a_clRequest ) ){ return; }

		if( a_clRequest != null &&
			a_clRequest.IsFailed )
		{
			// A retryable failure offers Yes, which resends the request, or No, which ends the
			// tutorial and returns to the title. A non-retryable failure offers only the No path.
			if( a_clRequest.EnableRetry )
			{
				string uMessage = string.Format( LocalizedString.Get( "errorMessageRetry" ), a_clRequest.UserError );
				CommonAlert.Show( uMessage,
								  CommonAlert.CA_YESNO,
								  onDecidePopupYes,
								  onDecidePopupNo );
				Debug.LogWarning( a_clRequest.Error );
			}
			else
			{ CommonAlert.Show( a_clRequest.UserError, CommonAlert.CA_YES, onDecidePopupNo ); }
		}
		else
		{
			// On success the pending flag is cleared, the tutorial is ended, the "Tutorial" touch
			// block is released and both menu overlays are removed.
			m_isConnect = false;
			SingletonBehaviour< Tutorial >.Instance.OnEnd();
			SingletonBehaviour< MapTouchAgent >.Instance.Valid("Tutorial");

			Menu.SetTutorialBlack( false );
			Menu.SetInvalidTouchBlack( false );

			// The listed buttons are set back to interactable and white.
			lockButton( gameObject.FindChildRecursively("MissionButton"), true );		// ミッション(クエスト選択)
			lockButton( gameObject.FindChildRecursively("MapChangeButton"), true );		// マップ切替
			lockButton( gameObject.FindChildRecursively("NewsButton"), true );			// ニュース
			lockButton( gameObject.FindChildRecursively("PresentButton"), true );		// 周回
			lockButton( gameObject.FindChildRecursively("EpisodeButton"), true );		// リストボタン
			lockButton( gameObject.FindChildRecursively("GachaButton"), true );			// ガチャ
			
			GameObject	uLobjBanner	= gameObject.FindChildRecursively("BannerBaseImage");
			uLobjBanner.SetActive( true );
			Menu.SetMenuIcon( Menu.SET_MENU_ICON.ICON_SET_CLOSE );
			// Once the tutorial is over, the news frame is opened additively on top of the map, in
			// News mode.
			SingletonBehaviour< PFSceneManager >.Instance.LoadSceneAdditive("NewsFrame");
			News.CurrentMode = News.Mode.News;
		}
	}

	/// <summary>
	/// ポップアップのリトライを押した時.
	/// </summary>
	private void onDecidePopupYes()
	{
		// Retry leaves m_isConnect set, so Update still will not start a parallel request.
		LoadIndicator.Instance.Show();
		GameRequest.User.SetStep( 1000, tutorialDelegate );
	}

	/// <summary>
	/// ポップアップで押された時.
	/// </summary>
	private void onDecidePopupNo()
	{
		// Declining clears the flag, ends the tutorial and loads Title directly, without the
		// Authorize option used after the asset download step.
		m_isConnect = false;
		SingletonBehaviour< Tutorial >.Instance.OnEnd();
		Menu.OnClose();
		SingletonBehaviour< PFSceneManager >.Instance.LoadScene("Title");
	}
}
