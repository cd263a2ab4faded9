/*
 * Implements an additive-scene confirmation popup for spending gems on a service: stamina or PvP
 * point recovery, character or deck limit extension, a battle continue, or buying zeni; it also
 * has zeni and gem quest-start cases. The static Show methods store the chosen service type and
 * callbacks in static fields, block menu touch and load the "UmehoshiPopup" scene; the loaded
 * instance's Start wires the buttons and calls InitView to fill in texts. Yes either opens a store
 * or sends a server request, whose reply in ShopBuyDelegate shows a result alert and then calls
 * OnClose. OnClose restores touch, unloads the scene and clears the static callbacks, so each
 * popup configures from scratch. A small License scene sits alongside it and shows a bundled
 * license HTML file as text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
public class UmehoshiPopup : PFScene
{
	/// <summary>
	/// Set true in Start and false in OnClose, so other code can tell whether the popup is open.
	/// </summary>
	public static bool isShowing = false;

	/// <summary>
	/// Runs from the success alert's button, just before OnClose; set only by ShowContinue and
	/// cleared by OnClose.
	/// </summary>
	private static UnityAction mYesCall = null;
	/// <summary>
	/// Runs when No (or the back key) is pressed, before OnClose.
	/// </summary>
	private static UnityAction mNoCall = null;
	private static UnityAction closeCallback = null;
	/// <summary>
	/// Runs once on a successful continue reply and is then nulled, so a retried or repeated reply
	/// cannot run it twice.
	/// </summary>
	private static UnityAction mContinueSuccessCall = null;
	private static int mQuestNo = 0;
	private static int mBattleNo = 0;
	private static  int mContinueCnt = 0;
	private static int mNecessaryGem = 0;
	/// <summary>
	/// Both quest-start cases read this as the price, in gems or in zeni.
	/// </summary>
	private static int needValueToStartQuest = 0;
	/// <summary>
	/// Price shown and checked for the current service; it is refilled on every InitView, including
	/// the refresh after a store closes.
	/// </summary>
	private int serviceGem = 0;
	/// <summary>
	/// Gem total taken just before the request, so ShopBuyDelegate can tell whether gems were
	/// actually spent.
	/// </summary>
	private long mTotalGemBefore = 0;
	private static bool mIsPlayerStatusChange = false;

	private string serviceTitleText = string.Empty;
	private string popupYesText = string.Empty;
	
	/// <summary>
	/// False while a request is in flight, so extra taps on Yes or No do nothing; ShopBuyDelegate
	/// sets it back to true first thing.
	/// </summary>
	private bool mIsButtonActive = true;
	/// <summary>
	/// Static, so only one configuration exists at a time; a second Show call before the scene
	/// starts overwrites the first.
	/// </summary>
	private static Umehoshi.ServiceType mServiceType;
	/// <summary>
	/// True puts Yes on the left and No on the right; InitView reads it when placing the buttons.
	/// </summary>
	private static bool mIsYesButtonLeft = true;

	#region static public methods
	/// <summary>
	/// When stamina is already at or above its max, only a one-button notice appears and no scene
	/// loads; otherwise touch is blocked, the type and button side are stored, and the scene is
	/// loaded. The next three methods follow the same pattern for their own limits.
	/// </summary>
	public static void ShowPopupStamina()
	{
		if (PlayerParameterCache.GetDisplayStamina() >= PlayerParameterCache.GetStaminaMax())
		{
			CommonAlert.Show (
				LocalizedString.Get ("umehoshiPoppupStaminaMax"), 
				CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty
			);
		}else{
			Menu.SetInvalidTouch (true);
			Initialize (Umehoshi.ServiceType.StaminaRecovery);
			SetYesButtonPosition (true);
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
		}
	}

	/// <summary>
	/// PvP points use the display value against the battle max, like stamina.
	/// </summary>
	public static void ShowPopupPvP()
	{
		if (PlayerParameterCache.GetDisplayBattlePnt() >= PlayerParameterCache.GetBattleMax())
		{
			CommonAlert.Show (
				LocalizedString.Get ("umehoshiPoppupPvpPointMax"), 
				CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty
			);
		}else{
			Menu.SetInvalidTouch (true);
			Initialize (Umehoshi.ServiceType.PvPPointRecovery);
			SetYesButtonPosition (true);
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
		}
	}

	/// <summary>
	/// Here the check compares the current character limit with the system cap, not a held count.
	/// </summary>
	public static void ShowPopupCharaMax()
	{
		if (PlayerParameterCache.GetCharaMax() >= PlayerParameterCache.GetCharaSysLimit())
		{
			CommonAlert.Show (
				LocalizedString.Get ("umehoshiPoppupCharaMax"),
				CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty
			);
		} else {
			Menu.SetInvalidTouch (true);
			Initialize (Umehoshi.ServiceType.CharaMaxExtension);
			SetYesButtonPosition (true);
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
		}
	}

	public static void ShowPopupDeckMax()
	{
		if (PlayerParameterCache.GetTeamMax () >= PlayerParameterCache.GetTeamSysLimit ()) {
			CommonAlert.Show (LocalizedString.Get ("umehoshiPoppupDeckMax"),
				CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty
			);
		} else {
			Menu.SetInvalidTouch (true);
			Initialize (Umehoshi.ServiceType.DeckMaxExtension);
			SetYesButtonPosition (true);
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
		}
	}

	/// <summary>
	/// The only entry that sets the quest, battle and continue count sent by RoundContinue. It also
	/// puts Yes on the right instead of the left.
	/// </summary>
	public static void ShowContinue(
		UnityAction yesCall, UnityAction noCall, 
		int QuestNo, int BattleNo, int ContinueCnt,
		UnityAction continueSuccessCall = null
		)
	{
		mYesCall = yesCall;
		mNoCall = noCall;
		mQuestNo = QuestNo;
		mBattleNo = BattleNo;
		mContinueCnt = ContinueCnt;
		mContinueSuccessCall = continueSuccessCall;
		Menu.SetInvalidTouch (true);
		Initialize (Umehoshi.ServiceType.Continue);
		SetYesButtonPosition (false);
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
	}

	/// <summary>
	/// The gem count passed in is both the price shown and the amount sent to BuyZeni.
	/// </summary>
	public static void ShowGetZeni(int necessaryGem)
	{
		mNecessaryGem = necessaryGem;
		Menu.SetInvalidTouch (true);
		Initialize (Umehoshi.ServiceType.GetZeni);
		SetYesButtonPosition (true);
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("UmehoshiPopup");
	}

	/// <summary>
	/// Nothing is shown when the player already has enough zeni.
	/// </summary>
	public static void CalcAndShowZeniPopup(long necessaryZeni)
	{
		int necessaryGem = 0;
		long lackZeni = necessaryZeni - PlayerParameterCache.GetZeni();
		if (lackZeni > 0) {

			ShopExchangeZeniDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<ShopExchangeZeniEntity>().Find(1);
			int charge = detail.Charge;
			// Integer division plus one. For example, needing 1500 while holding 200 with a charge
			// of 100 gives 1300 / 100 + 1 = 14 gems, and a lack of 1250 gives 12 + 1 = 13. A
			// charge of zero throws DivideByZeroException.
			necessaryGem = (int)(lackZeni / (long)charge) + 1;
			ShowGetZeni(necessaryGem);
		}
		
	}
	#endregion

	#region protected methods

	/// <summary>
	/// Runs after the additive scene loads, so the static fields set by a Show method are already
	/// in place.
	/// </summary>
	private void Start()
	{
		MapTouchAgent mta = MapTouchAgent.Instance;
		if (mta)
		{
			mta.Invalid("UmehoshiPopup");
		}

		mIsPlayerStatusChange = false;
		isShowing = true;

		// Passing false keeps the local layout values rather than the world position while moving
		// under the alert canvas.
		base.transform.SetParent(GameObject.Find("AlertCanvas").transform, false);

		// All three button handlers check mIsButtonActive first, so taps are ignored while a
		// request is pending.
		base.transform.FindChild("ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<Button>().onClick.AddListener(
			() =>
			{
				if (mIsButtonActive == false)
				{
					return;
				}
				playSeNo();
				if(mNoCall != null){
					mNoCall();
				}
				OnClose();
			}
		);
		
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.AddListener(
			() =>
			{
				if (mIsButtonActive == false)
				{
					return;
				}
				playSeYes();
				OnYesButton();
			}
		);
		
		// Both Yes variants run the same handler; InitView decides which of the two is visible.
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack/ButtonYes").GetComponent<Button>().onClick.AddListener(
			() =>
			{
				if (mIsButtonActive == false)
				{
					return;
				}
				playSeYes();
				OnYesButton();
			}
		);
		
		// Listeners are attached before the view is filled, and the open animation starts only
		// after the texts are set.
		InitView();

		base.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	/// <summary>
	/// Called from Start and again when a store opened from Yes is closed, so every value is reread
	/// from the player cache each time.
	/// </summary>
	private void InitView()
	{
		ShopItemListDetail shopDetail = null;
		int shoppingId = 0;
		bool isEnough = false;
		string serviceType = string.Empty;
		long before = 0;
		long after = 0;
		int max = 0;

		// In each case isEnough ends up true when the player lacks the price, not when they have
		// it. That value selects the buy-gem prompt and the gem-style Yes button.
		switch (mServiceType)
		{
			case Umehoshi.ServiceType.StaminaRecovery:
			shoppingId = 1;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceTitleText = LocalizedString.Get ("umehoshiShopItemName" + shoppingId);
			serviceGem = shopDetail.Cost;
			before = PlayerParameterCache.GetDisplayStamina();
			// After-value is the current stamina plus a full max. For example, 20 with a max of 50
			// shows 70 of 50.
			after = PlayerParameterCache.GetDisplayStamina() + PlayerParameterCache.GetStaminaMax();
			max = PlayerParameterCache.GetStaminaMax();
			serviceType = LocalizedString.Get ("serviceNameStamina");
			popupYesText = LocalizedString.Get("umehoshiAlertYes" + shoppingId);
			isEnough = !IsEnoughGem(serviceGem);
			break;
		case Umehoshi.ServiceType.PvPPointRecovery:
			shoppingId = 2;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceTitleText = LocalizedString.Get ("umehoshiShopItemName" + shoppingId);
			serviceGem = shopDetail.Cost;
			before = PlayerParameterCache.GetDisplayBattlePnt();
			after = PlayerParameterCache.GetBattleMax();
			max = PlayerParameterCache.GetBattleMax();
			serviceType = LocalizedString.Get ("serviceNamePvpPoint");
			popupYesText = LocalizedString.Get("umehoshiAlertYes" + shoppingId);
			isEnough = !IsEnoughGem(serviceGem);
			break;
		case Umehoshi.ServiceType.CharaMaxExtension:
			shoppingId = 3;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceTitleText = LocalizedString.Get ("umehoshiShopItemName" + shoppingId);
			serviceGem = shopDetail.Cost;
			before = PlayerParameterCache.GetCharaMax();
			// Shows the character limit growing by 5 and uses the system cap as the max.
			after = PlayerParameterCache.GetCharaMax() + 5;
			max = PlayerParameterCache.GetCharaSysLimit();
			serviceType = LocalizedString.Get ("serviceNameCharaExtension");
			popupYesText = LocalizedString.Get("umehoshiAlertYes" + shoppingId);
			isEnough = !IsEnoughGem(serviceGem);
			break;
		case Umehoshi.ServiceType.DeckMaxExtension:
			shoppingId = 4;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceTitleText = LocalizedString.Get ("umehoshiShopItemName" + shoppingId);
			popupYesText = LocalizedString.Get("umehoshiAlertYes" + shoppingId);

			int teamCount = TeamCache.GetCount();
			// Looks up the price row whose condition matches the current team count. Only exactly
			// one match sets a price and the before and after values.
			List<ShopAddTeamDetail> shopAddTeamDetails = SingletonBehaviour<Master>.Instance.FindEntity<ShopAddTeamEntity>().FindCollection("cond == " + teamCount);
			if (shopAddTeamDetails != null && shopAddTeamDetails.Count == 1)
			{
				serviceGem = shopAddTeamDetails[0].Cost;
				before = teamCount;
				after = teamCount + 1;
				max = PlayerParameterCache.GetTeamSysLimit();
				serviceType = LocalizedString.Get ("serviceNameTeamExtension");
				isEnough = !IsEnoughGem (serviceGem);
			} else {
				// With no single match the price is zero, and before, after and max stay 0.
				serviceGem = 0;
			}
			break;
		case Umehoshi.ServiceType.Continue:
			shoppingId = 5;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceGem = shopDetail.Cost;
			serviceTitleText = LocalizedString.Get ("serviceNameContinue");
			popupYesText = LocalizedString.Get("umehoshiAlertYes" + shoppingId);
			isEnough = !IsEnoughGem (serviceGem);
			break;

		case Umehoshi.ServiceType.GetZeni:
			shoppingId = 6;
			shopDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopItemListEntity>().Find(shoppingId);
			serviceTitleText = shopDetail.Name;
			serviceGem = mNecessaryGem;
			
			ShopExchangeZeniDetail exChangeZeniDetail = SingletonBehaviour<Master>.Instance.FindEntity<ShopExchangeZeniEntity>().Find(1);
			int charge = exChangeZeniDetail.Charge;
			before = PlayerParameterCache.GetZeni();
			// For example, 1000 zeni, a charge of 100 and 14 gems show 1000 before and 2400 after.
			after = PlayerParameterCache.GetZeni() + charge * mNecessaryGem;
			serviceType = LocalizedString.Get ("serviceNameGetZeni");
			isEnough = !IsEnoughGem(serviceGem);
			break;
		case Umehoshi.ServiceType.StartQuestGem:
			serviceTitleText = LocalizedString.Get ("startQuest");
			serviceGem = needValueToStartQuest;
			before = PlayerParameterCache.GetTotalGem();
			after = PlayerParameterCache.GetTotalGem() - needValueToStartQuest;
			serviceType = LocalizedString.Get ("serviceNameStartQuestGem");
			isEnough = !IsEnoughGem(serviceGem);
			break;
		case Umehoshi.ServiceType.StartQuestZeni:
			serviceTitleText = LocalizedString.Get ("startQuest");
			serviceGem = needValueToStartQuest;
			before = PlayerParameterCache.GetZeni();
			after = PlayerParameterCache.GetZeni() - needValueToStartQuest;
			serviceType = LocalizedString.Get ("serviceNameStartQuestZeni");
			// The zeni case compares zeni directly instead of calling IsEnoughGem.
			isEnough = PlayerParameterCache.GetZeni() < needValueToStartQuest;
			break;
		}

		// The first line asks to buy gems when the player is short; otherwise it is the service
		// title plus a do-it question.
		string alert = string.Empty;
		if (isEnough)
		{
			alert = LocalizedString.Get ("umehoshiPoppupAskBuyGem");
		} else {
			alert = serviceTitleText + LocalizedString.Get ("umehoshiPoppupAskDo");
		}

		// Exactly one of the two Yes backs is visible, chosen by isEnough.
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack").gameObject.SetActive (isEnough);
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").gameObject.SetActive (!isEnough);
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes/Text").GetComponent<Text>().text = popupYesText;

		if (mServiceType == Umehoshi.ServiceType.Continue) {
			base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes/Text").GetComponent<Text>().fontSize = 26;
		}
			
				
		GameObject textParent = base.transform.FindChild("ImageBg/TextParent").gameObject;

		string message = string.Empty;
		string setText = string.Empty;
		if (mServiceType == Umehoshi.ServiceType.StartQuestGem)
		{
			message = LocalizedString.Get ("umehoshiPoppupToStartQuestGem");
			setText = serviceGem.ToString();
		}else if (mServiceType == Umehoshi.ServiceType.StartQuestZeni)
		{
			message = LocalizedString.Get ("umehoshiPoppupToStartQuestZeni");
			setText = PRIROVEL.Utility.Text.CommaText(serviceGem);
		}else {
			message = LocalizedString.Get ("umehoshiPoppupUseGemToService");
			setText = serviceGem.ToString();
		}

		// Every template gets the same three arguments: the price, the title and the alert line.
		// Each localized string picks the ones it uses.
		textParent.transform.FindChild("Title").GetComponent<Text>().text = 
			string.Format(message, setText, serviceTitleText, alert);

		string currentMessage = string.Empty;
		if (mServiceType == Umehoshi.ServiceType.StartQuestZeni)
		{
			currentMessage = LocalizedString.Get("umehoshiPoppupCurrentZeni");
		}else{
			currentMessage = LocalizedString.Get("umehoshiPoppupCurrentGem");
		}
		// The current-gem line is filled with the gem total in every case, even when the template
		// is the zeni one.
		textParent.transform.FindChild("Gem").GetComponent<Text>().text = 
			string.Format(currentMessage, PlayerParameterCache.GetTotalGem());
		
		if (mServiceType == Umehoshi.ServiceType.Continue)
		{
			textParent.transform.FindChild("Alert").gameObject.SetActive(true);
			textParent.transform.FindChild("Alert").GetComponent<Text>().text = LocalizedString.Get("umehoshiPopupContinueAlert");
		}else{
			textParent.transform.FindChild("Alert").gameObject.SetActive(false);
		}
		
		
		base.transform.FindChild("ImageBg/ContinueTitle").gameObject.SetActive(mServiceType == Umehoshi.ServiceType.Continue);
		if (mServiceType == Umehoshi.ServiceType.Continue)
		{
			base.transform.FindChild("ImageBg/ContinueTitle/Text").GetComponent<Text>().text = LocalizedString.Get("umehoshiPoppupContinueTitleText");
		}

		base.transform.FindChild("ImageBg/ContinueText").gameObject.SetActive(false);

		// Continue hides the before and after panel entirely, so its branch below is empty.
		base.transform.FindChild("ImageBg/BeforeAfter").gameObject.SetActive(!(mServiceType == Umehoshi.ServiceType.Continue));
		if (mServiceType == Umehoshi.ServiceType.Continue){
		}else if (mServiceType == Umehoshi.ServiceType.GetZeni){
			base.transform.FindChild("ImageBg/BeforeAfter/Before/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupZeniBefore"), serviceType, PRIROVEL.Utility.Text.CommaText(before));
			base.transform.FindChild("ImageBg/BeforeAfter/After/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupZeniAfter"), serviceType, PRIROVEL.Utility.Text.CommaText(after));
		}else if (mServiceType == Umehoshi.ServiceType.StartQuestGem || mServiceType == Umehoshi.ServiceType.StartQuestZeni){
			base.transform.FindChild("ImageBg/BeforeAfter/Before/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupZeniBefore"), serviceType, PRIROVEL.Utility.Text.CommaText(before));
			base.transform.FindChild("ImageBg/BeforeAfter/After/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupZeniAfter"), serviceType, PRIROVEL.Utility.Text.CommaText(after));
		}else {
			base.transform.FindChild("ImageBg/BeforeAfter/Before/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupBefore"), serviceType, before, max);
			base.transform.FindChild("ImageBg/BeforeAfter/After/Text").GetComponent<Text>().text = 
				string.Format(LocalizedString.Get("umehoshiPoppupAfter"), serviceType, after, max);
		}

		
		// Takes the Yes back's distance from the centre from the scene layout. For example, x =
		// -150 places Yes at -150 and No at 150 when Yes is on the left, and Yes at 150 and No at
		// -150 otherwise.
		Vector3 yesBackPos = base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").transform.localPosition;
		float posLimitX = Mathf.Abs(yesBackPos.x);
		if (!mIsYesButtonLeft)
		{
			posLimitX *= -1;
		}
		
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").transform.localPosition = new Vector3(-posLimitX, yesBackPos.y, yesBackPos.z);
		base.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack").transform.localPosition = new Vector3(-posLimitX, yesBackPos.y, yesBackPos.z);
		base.transform.FindChild("ImageBg/ButtonParent/ImageNoBack").transform.localPosition = new Vector3(posLimitX, yesBackPos.y, yesBackPos.z);
	}

	/// <summary>
	/// Compares with the total gem count; an equal amount counts as enough.
	/// </summary>
	private bool IsEnoughGem(int needs)
	{
		return needs <= PlayerParameterCache.GetTotalGem();
	}

	/// <summary>
	/// Reset to false in Start and set true after a successful reply, so a caller can check it
	/// after the popup closes.
	/// </summary>
	public static bool IsPlayerStatusChange{
		get{return mIsPlayerStatusChange;}
		private set{}
	}

	/// <summary>
	/// When the player is short, the matching store loads instead of a request. Its close callback
	/// reruns InitView so the popup shows the new balance, and the popup stays open.
	/// </summary>
	private void OnYesButton()
	{
		if (mServiceType != Umehoshi.ServiceType.StartQuestZeni)
		{
			if (serviceGem > PlayerParameterCache.GetTotalGem())
			{
				SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Store");
				Store.SetCloseCallback(() => {
					InitView();							
				});
				return;
			}
		}else {
			if (needValueToStartQuest > PlayerParameterCache.GetZeni())
			{
				SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StoreZeni");
				Store.SetCloseCallback(() => {
					InitView();							
				});
				return;
			}
		}

		// Saved right before the request so ShopBuyDelegate can compare against the post-reply
		// total.
		mTotalGemBefore = PlayerParameterCache.GetTotalGem();
		DoRequest(false);
	}
	
	/// <summary>
	/// The shop item ids sent here match the shoppingId values that InitView uses for the same
	/// service types.
	/// </summary>
	private void DoRequest(bool isRetry)
	{
		// Stays false until ShopBuyDelegate runs, which blocks the popup's buttons meanwhile.
		mIsButtonActive = false;

		switch (mServiceType)
		{
			case Umehoshi.ServiceType.StaminaRecovery:
				GameRequest.Shop.Buy(1, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
			case Umehoshi.ServiceType.PvPPointRecovery:
				GameRequest.Shop.Buy(2, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
			case Umehoshi.ServiceType.CharaMaxExtension:
				GameRequest.Shop.Buy(3, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
			case Umehoshi.ServiceType.DeckMaxExtension:
				GameRequest.Shop.Buy(4, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
			case Umehoshi.ServiceType.Continue:
				GameRequest.Quest.RoundContinue(mQuestNo, mBattleNo, mContinueCnt, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
			case Umehoshi.ServiceType.GetZeni:
				GameRequest.Shop.BuyZeni(mNecessaryGem, new RequestDelegate(ShopBuyDelegate), null, false);
				break;
		}
	}

	/// <summary>
	/// Must run before the scene loads, since Start and InitView read the stored type.
	/// </summary>
	private static void Initialize(Umehoshi.ServiceType serviceType)
	{
		mServiceType = serviceType;
	}

	private static void SetYesButtonPosition(bool isLeft)
	{
		mIsYesButtonLeft = isLeft;
	}

	/// <summary>
	/// Receives the reply for every request type that DoRequest sends.
	/// </summary>
	private void ShopBuyDelegate(RequestParameter _parameter)
	{
		mIsButtonActive = true;
		// When the request handler forces a move, the popup just closes through ToHome.
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome))
		{
			return;
		}

		if (_parameter.IsFailed)
		{
			// A retryable failure offers a button that resends the same request; any other failure
			// closes the popup when its alert is dismissed.
			if (_parameter.EnableRetry)
			{
				CommonAlert.Show (_parameter.UserError,
								CommonAlert.CA_YES, () => DoRequest(true), 
				                 null, null, "リトライ", string.Empty);
			}else {
				CommonAlert.Show (_parameter.UserError,
				                 CommonAlert.CA_YES, () => OnClose(), 
				                 null, null, string.Empty, string.Empty);
			}
			
			return;
		}

		Hashtable r = _parameter.Response;
		Debug.Log (_parameter.ResponseText);
		// Only a response whose "result" entry is a dictionary counts as success. Anything else
		// ends here with no alert, though the buttons are enabled again.
		if ((r.ContainsKey("result")) && ((r["result"] as IDictionary) != null))
		{
			mIsPlayerStatusChange = true;
			if(mContinueSuccessCall != null)
			{
				mContinueSuccessCall();
				mContinueSuccessCall = null;
				// The local flag is cleared only on a successful continue.
				SingletonBehaviour<LocalCache>.Instance.Add("isContinueInterruption", false);
			}
			playSeGets();
			
			string title = string.Empty;
			// If the gem total dropped, the title is the service name with a completion suffix. If
			// it did not, stamina and PvP show their already-at-max notices, and other types still
			// use the completion suffix.
			if(mTotalGemBefore > PlayerParameterCache.GetTotalGem()){
				title = serviceTitleText + "しました";
			}else{
				switch(mServiceType){
				case Umehoshi.ServiceType.StaminaRecovery:
					title = LocalizedString.Get("umehoshiPoppupStaminaMax");
					break;
				case Umehoshi.ServiceType.PvPPointRecovery:
					title = LocalizedString.Get("umehoshiPoppupPvpPointMax");
					break;
				default:
					title = serviceTitleText + "しました";
					break;
				}
			}
			
			// Yes callback, then OnClose, all run from the alert button, so the popup stays until
			// the player dismisses the result.
			CommonAlert.Show (title,
			                 CommonAlert.CA_YES, () => 
			                 {
								if(mYesCall != null){
									mYesCall();
								}

								OnClose();
							}, 
			                 null, null, string.Empty, string.Empty);
		}
	}

	private void ToHome()
	{
		OnClose();
	}
	#endregion

	#region static public methods
	public virtual void OnDestroy()
	{

	}

	/// <summary>
	/// Static, so alerts and lambdas can close the popup without an instance. The touch restores
	/// run before the close callback, and the static callbacks are cleared only after the scene is
	/// unloaded.
	/// </summary>
	public static void OnClose()
	{
		MapTouchAgent mta = MapTouchAgent.Instance;
		if (mta)
		{
			mta.Valid("UmehoshiPopup");
		}

		Menu.SetInvalidTouch(false);
		if(closeCallback != null){
			closeCallback();
		}

		SingletonBehaviour<ResourceManager>.Instance.Unload ("UmehoshiPopup");
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("UmehoshiPopup");

		// Clears the callbacks so a later Show cannot reuse them; the service type and quest
		// values are left as they were.
		mYesCall = null;
		mNoCall = null;
		closeCallback = null;
		mContinueSuccessCall = null;
		isShowing = false;
	}

	/// <summary>
	/// Because Awake clears this field, a callback set before the popup's Awake runs is lost.
	/// </summary>
	public static void SetCloseCallback(UnityAction callback = null)
	{
		closeCallback = callback;
	}
	#endregion

	//===============================
	//	初期化メソッド
	//===============================

	private void Awake()
	{
		// Resets any leftover close callback each time a popup instance wakes.
		closeCallback = null;
	}

	//===============================
	//	ボタンに登録されて起動するメソッド
	//===============================

	private static void playSeYes()
	{
		SoundManager.Play ( 282 , -1 , 100 , false , false );
	}

	private static void playSeNo()
	{
		SoundManager.Play (283, -1, 100, false, false);
	}

	private static void playSeGets()
	{
		SoundManager.Play (286, -1, 100, false, false);
	}

	/// <summary>
	/// A back press triggers the No button's listener, so it takes the same guarded path, including
	/// the in-flight check.
	/// </summary>
	private void Update()
	{
		if(SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
		{
			this.transform.FindChild("ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<Button>().onClick.Invoke();
		}
	}
}

/// <summary>
/// Shows the bundled license file as plain text in a scrolling view with a back button.
/// </summary>
public class License : PFScene
{
	[SerializeField]
	private Text headerText;	// 固定文字

	[SerializeField]
	private Text bodyText;	    // 固定文字

    private GameObject ButtonBack;

	/// <summary>
	/// Looks up both text fields by path, so any values set in the inspector are overwritten here.
	/// </summary>
	private void Awake()
	{
        /* Header */
        headerText = this.transform.FindChild("Back/Header/Text").GetComponent<Text>();
        bodyText = this.transform.FindChild("Back/ScrollRect/Content").GetComponent<Text>();
        headerText.text = "ライセンス";
        setBackButton();
        HideBgTapArea();
    }
	private IEnumerator Start()
	{
		string fileName = "osl_android.html";
		// Loads the file from the platform asset path with WWW and waits for it. The raw file
		// text, markup included, goes straight into the body.
		WWW www = new WWW( System.IO.Path.Combine ( Platform.AssetPath , fileName ));
		yield return www;
		bodyText.text = www.text;
	}

	/// <summary>
	/// The back key and the back button play the same sound and both close the scene.
	/// </summary>
	private void Update()
	{
		if(SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
		{
			SoundManager.Play ("SE_SYS_MODORU", -1, 100, false, false);
			OnClose();
		}
	}

	private void OnDestroy() 
	{ 

	}

	public void OnClose()
	{
		// Unloads whichever scene name this PFScene holds.
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(SceneName);
	}

	/// <summary>
	/// Moves the back button to 40, 40 units away from the point its anchored position is measured
	/// from, then reparents it to this object, keeping its world position. Its click plays the back
	/// sound and closes the scene.
	/// </summary>
	private void setBackButton()
	{
		
        ButtonBack = transform.FindChild("ButtonBack").gameObject;
        
        Vector3 fromPosition = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
        ButtonBack.transform.localPosition -= fromPosition;
        ButtonBack.transform.localPosition += new Vector3(40f, 40f, 0f);
        ButtonBack.name = "ButtonBack";
        ButtonBack.transform.SetParent(transform, true);

        this.ButtonBack.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);
            OnClose();
        });
        ButtonBack.GetComponent<Image>().enabled = true;

    }

	/// <summary>
	/// Hides the background tap area; Awake calls this so it starts hidden.
	/// </summary>
	public void HideBgTapArea()
	{
		transform.FindChild("ImageBgTapArea").gameObject.SetActive(false);
	}

	public void ShowBgTapArea()
	{
		transform.FindChild("ImageBgTapArea").gameObject.SetActive(true);
	}
}
