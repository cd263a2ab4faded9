/*
 * Implements a settings screen for sound volumes, vibration and four notification switches, and
 * keeps local push notifications in step with those switches. Start reads saved volumes and switch
 * values from LocalCache and keeps them as a snapshot in seVolume, bgmVolume and notifications.
 * The sliders change live volume and the toggles only play a sound. PressedOk compares the
 * controls with the snapshot; on confirmation setChangeValue writes only what differs and
 * reschedules or clears local pushes through the static SetLocalNotifications helpers. A Sagawa
 * change goes to the server, and setPushStatusDelegate then closes the screen; otherwise
 * pressedYes closes it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using PRIROVEL.Engine;

public class AppSetting : PFScene
{
	/// <summary>
	/// Used to load the ButtonBack resource and, on close, to unload this scene and every resource
	/// loaded under the same tag.
	/// </summary>
	const string resourceTag = "AppSetting";

	public Slider SESlider;
	public Slider BGMSlider;
	public Toggle VibeToggle;
	public Toggle SagawaToggle;
	public Toggle StaminaToggle;
	public Toggle BattlePtToggle;
	public Toggle BurstQuestToggle;
	public Button DecideBtn;
	public Text Title;
	public Text SoundTitle;
	public Text VibTitle;
	public Text VibDescription;
	public Text NotificationsTitle;
	public Text NotificationsDescription;
	public Text StaminaMax;
	public Text BattlePtMax;
	public Text SagawaUpdate;
	public Text BurstEventAppear;

	/// <summary>
	/// Each value indexes both notifications and SaveChacheKeyNotification, so their orders must
	/// match; MAX is the count (5) and sizes the array.
	/// </summary>
	public enum NotificationKind
	{
		VIBE = 0,
		SAGAWA,
		STAMINA,
		BATTLEPT,
		BURSTQUEST,
		MAX
	}

	private static string SaveChacheKeySE = "AppSet_SEVolume";
	private static string SaveChacheKeyBGM = "AppSet_BGMVolume";
	public static string SaveChacheKeyVibe = "AppSet_Vibe";
	public static string SaveChacheKeySagawa = "AppSet_Sagawa";
	public static string SaveChacheKeyStamina = "AppSet_Stamina";
	public static string SaveChacheKeyBattlePt = "AppSet_BattlePt";
	public static string SaveChacheKeyBurstQuest = "AppSet_BurstQuest";
	/// <summary>
	/// Same order as NotificationKind. Start reads it by kind index, and the strings equal the
	/// separate public key fields.
	/// </summary>
	private static string[] SaveChacheKeyNotification =
	{
		"AppSet_Vibe",
		"AppSet_Sagawa",
		"AppSet_Stamina",
		"AppSet_BattlePt",
		"AppSet_BurstQuest",
	};

	/// <summary>
	/// Status codes sent with SetPushStatus: 10 when the Sagawa toggle is switched on, 20 when
	/// switched off.
	/// </summary>
	private static int setPushStatusApi_Send = 10;
	private static int setPushStatusApi_NoSend = 20;
	/// <summary>
	/// Number of Update frames to wait after the last SE slider change before playing a preview
	/// sound.
	/// </summary>
	private static int SeWaitTime = 15;

	/// <summary>
	/// Local push ids: stamina uses 1, battle points use 2, and burst quests use the range 3 to 32
	/// (start 3, size 30).
	/// </summary>
	private static int staminaLocalPushId = 1;
	private static int battlePtLocalPushId = 2;
	private static int burstQuestLocalPushId = 3;
	private static int burstQuestLocalPushMax = 30;

	/// <summary>
	/// Static so the static OnClose can destroy it, which means only one back button is tracked at
	/// a time.
	/// </summary>
	private static GameObject ButtonBackPrefab = null;
	private ComWindowAnimation startAnm = null;
	/// <summary>
	/// Starts at SeWaitTime so Update plays no preview until ChangeValueSE resets it to 0.
	/// </summary>
	private int seWaitTime = SeWaitTime;
	private int seVolume = 0;
	private int bgmVolume = 0;
	/// <summary>
	/// Saved value per NotificationKind as read in Start; stays 0 for keys that have no saved
	/// value. Later code compares the toggles against it, not against the cache.
	/// </summary>
	private int[] notifications;
	private bool isStart = false;

	public static int GetBGMVolume()
	{
		// Defaults to 100 when nothing is saved. The cached object is turned into text and parsed,
		// so the saved value must be integer text or int.Parse throws.
		int iRet = 100;

		object volume = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeyBGM);
		if ( volume != null )
		{
			iRet = int.Parse(volume + "");
		}
		return iRet;
	}

	public static int GetSEVolume()
	{
		int iRet = 100;

		object volume = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeySE);
		if ( volume != null )
		{
			iRet = int.Parse(volume + "");
		}
		return iRet;
	}
	/// <summary>
	/// Does nothing unless the saved stamina flag is 1. At full stamina it removes push 1.
	/// Otherwise it takes the time since the last stamina update and schedules push 1 for the rest
	/// of the time to full. For example, 3600 s to full minus 600 s elapsed gives 3000 s. If the
	/// elapsed time already covers it, the push is removed instead.
	/// </summary>
	public static void SetLocalNotificationsStamina()
	{
		object notification = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeyStamina);
		if (notification == null)
		{
			return;
		}
		int iRetStamina = int.Parse(notification + "");

		if ( iRetStamina != 1 )
		{
			return ;
		}

		int dispStamina = PlayerParameterCache.GetDisplayStamina();

		Debug.Log("<color=green>Call LocalNotification Stamina : dispStamina -> " + dispStamina + "  MaxStamina -> " + PlayerParameterCache.GetStaminaMax() + "</color>");

		if ( dispStamina >= PlayerParameterCache.GetStaminaMax() )
		{
			PushNotification.Instance.LocalPushRemove( staminaLocalPushId );
		}
		else
		{
			string title	= LocalizedString.Get("localNotificationsTitle" );
			string locTxt	= LocalizedString.Get("localNotificationsStamina" );
			string ticker	= LocalizedString.Get("localNotificationsStaminaTicker" );

			System.TimeSpan timespan = ServerTime.GetDateTime-PlayerParameterCache.GetStaminaLastUpdate();
			if ( PlayerParameterCache.GetRemainSecStaminaMax() <= (int)timespan.TotalSeconds )
			{
				PushNotification.Instance.LocalPushRemove(staminaLocalPushId);
			}
			else
			{
				int remainSec = PlayerParameterCache.GetRemainSecStaminaMax() - (int)timespan.TotalSeconds;

				// Only for the log, which shows the whole time to full as a time span next to the
				// remaining seconds that are actually scheduled.
				System.TimeSpan remainTimespan = new System.TimeSpan(0, 0, PlayerParameterCache.GetRemainSecStaminaMax());
				Debug.Log("<color=green>Set staminaMax localPush -> " + remainTimespan.ToString() + " (" + remainSec + ")</color>");

				// Removing first leaves at most one pending stamina push when the same id is
				// registered again.
				PushNotification.Instance.LocalPushRemove( staminaLocalPushId );
				PushNotification.Instance.LocalPushRegist( staminaLocalPushId, remainSec, ticker, title, locTxt );
			}
		}
	}

	/// <summary>
	/// Follows the same steps as the stamina helper, but with battle-point values and push id 2.
	/// </summary>
	public static void SetLocalNotificationsBattle()
	{
		object notification = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeyBattlePt);
		if (notification == null)
		{
			return;
		}
		int iRetBattlePt = int.Parse(notification + "");

		if ( iRetBattlePt != 1 )
		{
			return ;
		}

		int dispBattlePt = PlayerParameterCache.GetDisplayBattlePnt();

		Debug.Log("<color=#996600ff>Call LocalNotification BattlePt : dispBpt -> " + dispBattlePt + "  MaxBpt -> " + PlayerParameterCache.GetBattleMax() + "</color>");

		if ( dispBattlePt >= PlayerParameterCache.GetBattleMax() )
		{
			PushNotification.Instance.LocalPushRemove( battlePtLocalPushId );
		}
		else
		{
			string title	= LocalizedString.Get("localNotificationsTitle" );
			string locTxt	= LocalizedString.Get("localNotificationsBattle" );
			string ticker	= LocalizedString.Get("localNotificationsBattleTicker" );

			System.TimeSpan timespan = ServerTime.GetDateTime-PlayerParameterCache.GetBattlePntLastUpdate();
			if ( PlayerParameterCache.GetRemainSecBattleMax() <= (int)timespan.TotalSeconds )
			{
				PushNotification.Instance.LocalPushRemove(battlePtLocalPushId);
			}
			else
			{
				int remainSec = PlayerParameterCache.GetRemainSecBattleMax() - (int)timespan.TotalSeconds;

				System.TimeSpan remainTimespan = new System.TimeSpan(0, 0, PlayerParameterCache.GetRemainSecBattleMax());
				Debug.Log("<color=#996600ff>Set battlePnt localPush -> " + remainTimespan.ToString() + " (" + remainSec + ")</color>");

				PushNotification.Instance.LocalPushRemove( battlePtLocalPushId );
				PushNotification.Instance.LocalPushRegist( battlePtLocalPushId, remainSec, ticker, title, locTxt );
			}
		}
	}

	/// <summary>
	/// Does nothing unless the saved burst quest flag is 1. It clears all ids 3 to 32, then
	/// schedules one push at the start time of each future event of type 2. Ids start at 3 and go
	/// up by one per registration.
	/// </summary>
	public static void SetLocalNotificationsBurstEvent()
	{
		object notification = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeyBurstQuest);
		if (notification == null)
		{
			return;
		}
		int iRet = int.Parse(notification + "");

		if ( iRet != 1 )
		{
			return ;
		}

		Debug.Log("<color=red>Call LocalNotification BurstEvent</color>");

		// バーストイベントにnotice switchを更新されていないので一旦remove全部
		for(int i = burstQuestLocalPushId; i < burstQuestLocalPushMax + burstQuestLocalPushId; i++ )
		{
			PushNotification.Instance.LocalPushRemove( i );
		}

		// The episode master may be absent; then the texts are formatted with an empty name.
		SpecialEntity	special = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>();
		EpisodeEntity	episode = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>();

		string title	= LocalizedString.Get("localNotificationsTitle" );

		int count = 0;
		foreach( SpQuestClass spQuestClass in SpQuestCache.SpQuestClassList )
		{
			SpecialDetail specialDetail = special.Find( spQuestClass.EventSpecialNo );
			if( specialDetail == null ){
				continue;
			}

			// バーストクエストのみ
			if( specialDetail.EventType != 2 ){
				continue;
			}

			// 開始日を過ぎているイベントはpushしない。
			if( specialDetail.StartDate < ServerTime.GetDateTime )
			{
				Debug.Log("<color=red>Not Set burstEvent localPush -> [" + specialDetail.SpecialNo + "]" + specialDetail.StartDate + "</color>");
				continue;
			}

			string locTxt	= string.Format( LocalizedString.Get("localNotificationsBurstEvent" ), string.Empty );
			string ticker	= string.Format( LocalizedString.Get("localNotificationsBurstEventTicker" ), string.Empty );

			if( episode != null ){
				EpisodeDetail episodeDetail = episode.Find( specialDetail.StartEpisodeNo );
				if( episodeDetail != null ){
					locTxt	= string.Format( LocalizedString.Get("localNotificationsBurstEvent" ), episodeDetail.Name );
					ticker	= string.Format( LocalizedString.Get("localNotificationsBurstEventTicker" ), episodeDetail.Name );
				}
			}

			System.TimeSpan timespan = specialDetail.StartDate - ServerTime.GetDateTime;

			Debug.Log("<color=red>Set burstEvent localPush -> [" + specialDetail.SpecialNo + "]" + specialDetail.StartDate + " (" + timespan + ")" + locTxt + "</color>");

			// The first event uses id 3, the next id 4, and so on.
			PushNotification.Instance.LocalPushRegist( burstQuestLocalPushId + count, (int)timespan.TotalSeconds, ticker, title, locTxt );

			count++;
			// The loop stops once count reaches 29, so at most 29 pushes are set (ids 3 to 31),
			// even though 30 ids were cleared.
			if( count == ( burstQuestLocalPushMax-1) ){
				break;
			}
		}
	}

	public void Awake()
	{
		// Must be allocated here, before Start fills it and before any handler reads it.
		notifications = new int[(int)NotificationKind.MAX];

		startAnm = GetComponent<ComWindowAnimation>();

		if (Title) {
			Title.text = LocalizedString.Get ("appSettingTitle");
		}
		if (SoundTitle) {
			SoundTitle.text = LocalizedString.Get ("appSettingSound");
		}
		if (VibTitle) {
			VibTitle.text = LocalizedString.Get ("appSettingVib");
		}
		if (VibDescription) {
			VibDescription.text = LocalizedString.Get ("appSettingVibDescription");
		}
		if (NotificationsTitle) {
			NotificationsTitle.text = LocalizedString.Get ("appSettingNotifications");
		}
		if (NotificationsDescription) {
			NotificationsDescription.text = LocalizedString.Get ("appSettingNotificationsDescription");
		}
		if (StaminaMax) {
			StaminaMax.text = LocalizedString.Get ("appSettingStaminaMax");
		}
		if (BattlePtMax) {
			BattlePtMax.text = LocalizedString.Get ("appSettingBattlePtMax");
		}
		if (SagawaUpdate) {
			SagawaUpdate.text = LocalizedString.Get ("appSettingSagawaUpdate");
		}
		if (BurstEventAppear) {
			BurstEventAppear.text = LocalizedString.Get ("appSettingBurstEventAppear");
		}
	}

	public void Start()
	{
		// With no scene name, Start creates no back button and leaves isStart false, so every
		// change handler on this screen does nothing.
		if (string.IsNullOrEmpty(SceneName))
		{
			return ;
		}
		//音周りデータ取得
		SESlider.value = seVolume = GetSEVolume();
		BGMSlider.value = bgmVolume = GetBGMVolume();

		for ( int i = 0; i < (int)NotificationKind.MAX; ++i )
		{
			object notification = SingletonBehaviour<LocalCache>.Instance.Get(SaveChacheKeyNotification[i]);
			if (notification != null)
			{
				notifications[i] = int.Parse(notification + "");

				// A toggle is switched on only for a saved 1; for any other value, or no saved
				// value, it keeps its scene default.
				if(notifications[i] == 1)
				{
					switch((NotificationKind)i)
					{
						case NotificationKind.VIBE:
							if(VibeToggle)
							{
								VibeToggle.isOn = true;
							}
						break;

						case NotificationKind.SAGAWA:
							if(SagawaToggle)
							{
								SagawaToggle.isOn = true;
							}
						break;

						case NotificationKind.STAMINA:
							if(StaminaToggle)
							{
								StaminaToggle.isOn = true;
							}
						break;

						case NotificationKind.BATTLEPT:
							if(BattlePtToggle)
							{
								BattlePtToggle.isOn = true;
							}
						break;

						case NotificationKind.BURSTQUEST:
							if(BurstQuestToggle)
							{
								BurstQuestToggle.isOn = true;
							}
						break;

						default:
						break;
					}
				}
			}
		}

		GameObject Canvas = GameObject.Find("Canvas");
		// The back button is placed under the Canvas. Its anchored offset is cancelled and it is
		// moved by 40,40. For example, with anchoredPosition (100,20), localPosition changes by
		// (-60,20,0).
		ButtonBackPrefab = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), resourceTag ) ) as GameObject;
		ButtonBackPrefab.transform.SetParent(Canvas.transform);
		Vector3 v = (Vector3)ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
 		ButtonBackPrefab.transform.localPosition -= v;
 		ButtonBackPrefab.transform.localPosition += new Vector3(40.0f, 40.0f, 0.0f);
		ButtonBackPrefab.name = "ButtonBack";
		// A click closes through the static OnClose without saving; Update's back-key handling
		// reuses this listener.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener
		(
			()=>
			{
		 		OnClose();
			}
		);

		// startCallBack runs after the in animation, or at once when there is no
		// ComWindowAnimation.
		if( startAnm ) {
			startAnm.StartInAnimation( new UnityEngine.Events.UnityAction( startCallBack ) );
		} else {
			startCallBack();
		}

		//マーキー作成
		this.transform.FindChild( "HeaderBase/MarqueeBase/Marquee" ).GetComponent<Marquee>().SetTexts( MarqueeUtil.GetMarqueeTextList( MarqeePageDefine.AppSetting_Top ) );

		// アイコンをセット
		Menu.SetMenuIcon( Menu.SET_MENU_ICON.ICON_SETTING );

		// From here on the slider and toggle handlers react.
		isStart = true;
	}

	void startCallBack()
	{
		Menu.LoadEndCallback();
	}

	/// <summary>
	/// Plays sound 278, destroys the back button, closes CommonSort if it is enabled, notifies
	/// Menu, then unloads the scene and resources under resourceTag.
	/// </summary>
	public static void OnClose()
	{
		SoundManager.Play(278);
		Object.Destroy(ButtonBackPrefab);
		if(CommonSort.CheckEnable())
		{
			CommonSort.OnClose();
		}
		Menu.PopupCallback();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene( resourceTag );
		SingletonBehaviour<ResourceManager>.Instance.Unload( resourceTag );
	}

	/// <summary>
	/// Has the same close steps as OnClose but plays no sound; used after the confirmation dialog.
	/// </summary>
	void onClose()
	{
		Object.Destroy(ButtonBackPrefab);
		if(CommonSort.CheckEnable())
		{
			CommonSort.OnClose();
		}
		Menu.PopupCallback();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene( resourceTag );
		SingletonBehaviour<ResourceManager>.Instance.Unload( resourceTag );
	}

	public void Update()
	{
		// A back press is routed through the back button's onClick, so it behaves exactly like
		// tapping that button.
		if( SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed( gameObject ) )
		{
			if( ButtonBackPrefab != null )
			{
				Button b = ButtonBackPrefab.GetComponentInParent<Button>();
				if( b != null)
				{	
					b.onClick.Invoke();
				}
			}
		}

		// Each ChangeValueSE call resets the counter to 0, so sound 275 plays once, 15 frames
		// after the last slider movement.
		if(seWaitTime < SeWaitTime)
		{
			if(++seWaitTime == SeWaitTime)
			{
				SoundManager.Play(275);
			}
		}
	}

	public void ChangeValueSE()
	{
		if(!isStart)
		{
			return ;
		}
		// Channels 1 and 2 take the SE volume and channel 0 takes BGM. Changes apply at once and
		// are saved only in setChangeValue; pressedNo restores them.
		SoundManager.SetMasterVolume (1, (int)SESlider.value);
		SoundManager.SetMasterVolume (2, (int)SESlider.value);
		seWaitTime = 0;
	}

	public void ChangeValueBGM()
	{
		if(!isStart)
		{
			return ;
		}
		SoundManager.SetMasterVolume (0, (int)BGMSlider.value);
	}

	/// <summary>
	/// Disables DecideBtn to block repeated presses. It shows a yes/no dialog only when
	/// checkFirstValue finds a change; otherwise it closes without saving.
	/// </summary>
	public void PressedOk()
	{
		SoundManager.Play(275);
		if(DecideBtn)
		{
			DecideBtn.interactable = false;
		}
		if(checkFirstValue())
		{
		//確認ダイアログ表示
			CommonAlert.Show("変更を保存しますか?", CommonAlert.CA_YESNO,new UnityEngine.Events.UnityAction(pressedYes),new UnityEngine.Events.UnityAction(pressedNo),null,"","" );
		}
		else
		{
			OnClose();
		}
	}

	public void pressedYes()
	{
		//変更反映
		bool isRetCall = false;
		// A true result means a Sagawa request is pending, and setPushStatusDelegate will close
		// the screen when it answers.
		isRetCall = setChangeValue();
		if(!isRetCall)
		{
			onClose();
		}
	}

	/// <summary>
	/// Restores the volumes read in Start and saves nothing.
	/// </summary>
	public void pressedNo()
	{
		//音量を元に戻す
		SoundManager.SetMasterVolume (0, bgmVolume);
		SoundManager.SetMasterVolume (1, seVolume);
		SoundManager.SetMasterVolume (2, seVolume);
		onClose();
	}

	/// <summary>
	/// Each toggle handler only plays sound 279 when switched on or 280 when switched off; the
	/// value is saved later by setChangeValue.
	/// </summary>
	public void PressedVibeToggle()
	{
		if(!isStart)
		{
			return ;
		}
		if(VibeToggle)
		{
			if(VibeToggle.isOn)
			{
				SoundManager.Play(279);
			}
			else
			{
				SoundManager.Play(280);
			}
		}
	}

	public void PressedSagawaToggle()
	{
		if(!isStart)
		{
			return ;
		}
		if(SagawaToggle)
		{
			if(SagawaToggle.isOn)
			{
				SoundManager.Play(279);
			}
			else
			{
				SoundManager.Play(280);
			}
		}
	}

	public void PressedStaminaToggle()
	{
		if(!isStart)
		{
			return ;
		}
		if(StaminaToggle)
		{
			if(StaminaToggle.isOn)
			{
				SoundManager.Play(279);
			}
			else
			{
				SoundManager.Play(280);
			}
		}
	}

	public void PressedBattlePtToggle()
	{
		if(!isStart)
		{
			return ;
		}
		if(BattlePtToggle)
		{
			if(BattlePtToggle.isOn)
			{
				SoundManager.Play(279);
			}
			else
			{
				SoundManager.Play(280);
			}
		}
	}

	public void PressedBurstQuestToggle()
	{
		if(!isStart)
		{
			return ;
		}
		if(BurstQuestToggle)
		{
			if(BurstQuestToggle.isOn)
			{
				SoundManager.Play(279);
			}
			else
			{
				SoundManager.Play(280);
			}
		}
	}

	/// <summary>
	/// A forced move or a success closes the screen. On a failure that allows retry, a Yes answer
	/// calls retrySignup. On other failures, the alert closes the screen and the back button is
	/// shown.
	/// </summary>
	private void setPushStatusDelegate (RequestParameter _parameter)
	{
		if (GameRequest.AppRequestHandling.IsForceMoving (_parameter)) {
			OnClose ();
			return;
		}

		if ((_parameter != null) && (_parameter.IsFailed)) {

			Debug.Log (_parameter.Error);
		
			//リトライするかどうか
			if (_parameter.EnableRetry) {
				string str = LocalizedString.Get ("errorMessageRetry");
				str = string.Format (str, _parameter.UserError);
				CommonAlert.Show (str, CommonAlert.CA_YESNO, retrySignup);
			} else {
				//キャンセルのみ
				CommonAlert.Show (_parameter.UserError, CommonAlert.CA_YES, OnClose);
				ButtonBackPrefab.SetActive (true);
			}
		} 
		else {
			OnClose ();
		}
	}

	/// <summary>
	/// Repeats the Sagawa step of setChangeValue with the last argument true. It still finds the
	/// change because notifications keeps the values from Start.
	/// </summary>
	void retrySignup()
	{
		//SAGAWA通知
		if(SagawaToggle)
		{
			if(notifications[(int)NotificationKind.SAGAWA] == 1 && !SagawaToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeySagawa, 0);
				GameRequest.User.SetPushStatus(setPushStatusApi_NoSend,setPushStatusDelegate,null,true);
			}
			else if (notifications[(int)NotificationKind.SAGAWA] == 0 && SagawaToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeySagawa, 1);
				GameRequest.User.SetPushStatus(setPushStatusApi_Send,setPushStatusDelegate,null,true);
			}
		}
	}

	//確認ダイアログ出すかどうかの判定
	bool checkFirstValue()
	{
		// Compares the float slider value with the integer snapshot and returns at the first
		// control that differs from the values read in Start.
		if(SESlider && SESlider.value != seVolume)
		{
			return true;
		}

		if(BGMSlider && BGMSlider.value != bgmVolume)
		{
			return true;
		}

		if(VibeToggle)
		{
			if(notifications[(int)NotificationKind.VIBE] == 1 && !VibeToggle.isOn
			|| notifications[(int)NotificationKind.VIBE] == 0 && VibeToggle.isOn)
			{
				return true;
			}
		}

		if(SagawaToggle)
		{
			if(notifications[(int)NotificationKind.SAGAWA] == 1 && !SagawaToggle.isOn
			|| notifications[(int)NotificationKind.SAGAWA] == 0 && SagawaToggle.isOn)
			{
				return true;
			}
		}

		if(StaminaToggle)
		{
			if(notifications[(int)NotificationKind.STAMINA] == 1 && !StaminaToggle.isOn
			|| notifications[(int)NotificationKind.STAMINA] == 0 && StaminaToggle.isOn)
			{
				return true;
			}
		}

		if(BattlePtToggle)
		{
			if(notifications[(int)NotificationKind.BATTLEPT] == 1 && !BattlePtToggle.isOn
			|| notifications[(int)NotificationKind.BATTLEPT] == 0 && BattlePtToggle.isOn)
			{
				return true;
			}
		}

		if(BurstQuestToggle)
		{
			if(notifications[(int)NotificationKind.BURSTQUEST] == 1 && !BurstQuestToggle.isOn
			|| notifications[(int)NotificationKind.BURSTQUEST] == 0 && BurstQuestToggle.isOn)
			{
				return true;
			}
		}

		return false;
	}

	//変更点のみ反映
	bool setChangeValue()
	{
		// Becomes true only when a Sagawa server request is sent.
		bool iRet = false;

		//変更点保存
		if(SESlider && SESlider.value != seVolume)
		{
			SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeySE,SESlider.value );
		}

		if(BGMSlider && BGMSlider.value != bgmVolume)
		{
			SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyBGM,BGMSlider.value );
		}

		if(VibeToggle)
		{
			if(notifications[(int)NotificationKind.VIBE] == 1 && !VibeToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyVibe,0);
			}
			else if(notifications[(int)NotificationKind.VIBE] == 0 && VibeToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyVibe,1);
			}
		}

		if(SagawaToggle)
		{
			if(notifications[(int)NotificationKind.SAGAWA] == 1 && !SagawaToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeySagawa,0);
				// The screen is not closed here; setPushStatusDelegate does that when the request
				// finishes.
				GameRequest.User.SetPushStatus(setPushStatusApi_NoSend,setPushStatusDelegate,null,false);
				iRet = true;
			}
			else if (notifications[(int)NotificationKind.SAGAWA] == 0 && SagawaToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeySagawa,1);
				GameRequest.User.SetPushStatus(setPushStatusApi_Send,setPushStatusDelegate,null,false);
				iRet = true;
			}
		}

		if(StaminaToggle)
		{
			if(notifications[(int)NotificationKind.STAMINA] == 1 && !StaminaToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyStamina, 0);
				PushNotification.Instance.LocalPushRemove( staminaLocalPushId );
			}
			else if (notifications[(int)NotificationKind.STAMINA] == 0 && StaminaToggle.isOn)
			{
				// The flag must be written as 1 before the call, because the helper reads it from
				// the cache and returns early unless it is 1.
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyStamina, 1);
				SetLocalNotificationsStamina();
			}
		}

		if(BattlePtToggle)
		{
			if(notifications[(int)NotificationKind.BATTLEPT] == 1 && !BattlePtToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyBattlePt, 0);
				PushNotification.Instance.LocalPushRemove( battlePtLocalPushId );
			}
			else if (notifications[(int)NotificationKind.BATTLEPT] == 0 && BattlePtToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyBattlePt, 1);
				// Same order rule as for stamina: the flag is saved first so
				// SetLocalNotificationsBattle schedules the push.
				SetLocalNotificationsBattle();
			}
		}

		if(BurstQuestToggle)
		{
			if(notifications[(int)NotificationKind.BURSTQUEST] == 1 && !BurstQuestToggle.isOn)
			{
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyBurstQuest, 0);
				// Turning burst quests off clears the whole id range, 3 to 32.
				for(int i = burstQuestLocalPushId; i < burstQuestLocalPushMax + burstQuestLocalPushId; i++ )
				{
					PushNotification.Instance.LocalPushRemove( i );
				}
			}
			else if (notifications[(int)NotificationKind.BURSTQUEST] == 0 && BurstQuestToggle.isOn)
			{
				// Saved before the call so SetLocalNotificationsBurstEvent passes its flag check.
				SingletonBehaviour<LocalCache>.Instance.Add(SaveChacheKeyBurstQuest, 1);
				SetLocalNotificationsBurstEvent();
			}
		}

		return iRet;
	}
}
