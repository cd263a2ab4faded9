/*
 * Shows a confirmation popup that spends gems or zeni to start a quest. One of the two static Show
 * methods stores the callbacks, the cost and the currency type in static fields, blocks menu
 * touches and loads this scene additively. Start then wires the buttons, and InitView builds the
 * texts from those statics and the cached player balances. When the balance is short, Yes opens
 * the matching store instead of confirming, and the store's close callback rebuilds the view so
 * the player can try again. OnClose restores touch and camera, runs any close callback, unloads
 * the scene and clears the static callbacks.
 */
using UnityEngine;
using System.Collections.Generic;     //List<>を使う場合はこちらを使う。
using PRIROVEL.Engine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StartSpecialQuestPopup : PFScene
{
	private static UnityAction mYesCall = null;     // Yesボタンが押されたときのコールバック（任意）
	private static UnityAction mNoCall = null;      // Noボタンが押されたときのコールバック（任意）
	/// <summary>
	/// Awake clears it, and OnClose runs it once and then clears it, so it lives for one showing of
	/// the popup.
	/// </summary>
	private static UnityAction closeCallback;
	private string serviceTitleText = "";
	/// <summary>
	/// Guards all three button handlers. OnYesButton clears it while a store is open, and the
	/// store's close callback sets it again.
	/// </summary>
	private bool mIsButtonActive = true;
	private static int mQuestNo;	//クエストNo
	private static int mBattleNo;	//バトルNo
	private static int mNecessaryGem;	//必要ジェム数
	/// <summary>
	/// Amount of gems or zeni the quest costs. InitView copies it into serviceGem, and the zeni
	/// checks compare it directly against the zeni balance.
	/// </summary>
	private static int needValueToStartQuest;
	/// <summary>
	/// Per-instance copy of the cost, used for display and for the gem shortfall check. In the zeni
	/// case it holds the zeni amount.
	/// </summary>
	private int serviceGem;
	private static bool mIsPlayerStatusChange = false;
	private static Umehoshi.ServiceType mServiceType;
	/// <summary>
	/// Controls whether InitView mirrors the Yes and No buttons. Both Show methods set it to true,
	/// so the layout stays as authored.
	/// </summary>
	private static bool mIsYesButtonLeft = true;

	/// <summary>
	/// ジェムを消費して、クエストを開始するポップアップを表示する。
	/// </summary>
	/// <param name="yesCall">開始するボタンのアクション</param>
	/// <param name="noCall">やめるボタンのアクション</param>
	/// <param name="gemCnt">必要なジェム数</param>
	public static void ShowStartQuestGem(UnityAction yesCall, UnityAction noCall, int gemCnt)
	{
		mYesCall = yesCall;
		mNoCall = noCall;
		needValueToStartQuest = gemCnt;
		// Menu touches stay blocked until OnClose re-enables them.
		Menu.SetInvalidTouch(true);
		Initialize(Umehoshi.ServiceType.StartQuestGem);
		SetYesButtonPosition(true);
		PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StartSpecialQuestPopup");
	}

	public static void ShowStartQuestZeni(UnityAction yesCall, UnityAction noCall, int zeniCnt)
	{
		mYesCall = yesCall;
		mNoCall = noCall;
		needValueToStartQuest = zeniCnt;
		Menu.SetInvalidTouch(true);
		Initialize(Umehoshi.ServiceType.StartQuestZeni);
		SetYesButtonPosition(true);
		PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StartSpecialQuestPopup");
	}

	/// <summary>
	/// Read-only view of the flag that Start resets to false for each showing.
	/// </summary>
	public static bool IsPlayerStatusChange
	{
		get { return mIsPlayerStatusChange; }
		private set { }
	}

	/// <summary>
	/// ポップアップの初期化
	/// </summary>
	private static void Initialize(Umehoshi.ServiceType serviceType)
	{
		mServiceType = serviceType;
	}

	private static void SetYesButtonPosition(bool isLeft)
	{
		mIsYesButtonLeft = isLeft;
	}

	private void Start()
	{
		mIsPlayerStatusChange = false;
		//親子設定
		this.transform.SetParent(GameObject.Find("AlertCanvas").transform, false);
		{
			// No plays the tap sound, runs the optional no callback, then closes. It is ignored
			// while a store opened from Yes is still up.
			this.transform.FindChild("ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<Button>().onClick.AddListener(delegate ()
			{
				if (!mIsButtonActive) return;
				playSe();
				if (mNoCall != null)
				{
					mNoCall();
				}
				OnClose();
			});
		}

		//Yesボタン処理
		{
			// There are two Yes buttons: one for the normal confirm and one shown when the balance
			// is short. InitView activates exactly one of them, and both route to OnYesButton.
			this.transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").GetComponent<Button>().onClick.AddListener(delegate ()
			{
				if (!mIsButtonActive) return;
				playSe();
				OnYesButton();
			});

			this.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack/ButtonYes").GetComponent<Button>().onClick.AddListener(delegate ()
			{
				if (!mIsButtonActive) return;
				playSe();
				OnYesButton();
			});
		}

		// The view is filled before the open animation starts, so the window already shows its
		// final texts as it scales in.
		InitView();
		this.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation();
	}

	/// <summary>
	/// Builds every text from the statics and the live cached balances. It runs again after a store
	/// closes, so the new balance is shown. Example: a gem cost of 50 with 30 gems owned sets isGem
	/// to true. The buy-gem prompt and the alternate Yes button then appear, the before/after panel
	/// hides, and the after value would read -20.
	/// </summary>
	private void InitView()
	{
		//isGem
		bool isGem = false;
		//serviceName
		string serviceName = "";
		//currentValue
		long currentValue = 0;
		//afterValue
		long afterValue = 0;

		switch (mServiceType)
		{
			case Umehoshi.ServiceType.StartQuestGem:
				//サービスタイトルテキスト
				serviceTitleText = LocalizedString.Get("startQuest");
				//サービスに必要値
				serviceGem = needValueToStartQuest;
				//現在のパラメータ
				currentValue = PlayerParameterCache.GetTotalGem();
				//使用した後のパラメータ
				afterValue = PlayerParameterCache.GetTotalGem() - needValueToStartQuest;
				//サービス名
				serviceName = LocalizedString.Get("serviceNameStartQuestGem");
				//ジェムの購入確認表示切り分け
				isGem = !IsEnoughGem(serviceGem);
				break;

			case Umehoshi.ServiceType.StartQuestZeni:
				//サービスタイトルテキスト
				serviceTitleText = LocalizedString.Get("startQuest");
				//サービスに必要値
				serviceGem = needValueToStartQuest;
				//現在のパラメータ
				currentValue = PlayerParameterCache.GetZeni();
				//使用した後のパラメータ
				afterValue = PlayerParameterCache.GetZeni() - needValueToStartQuest;
				//サービス名
				serviceName = LocalizedString.Get("serviceNameStartQuestZeni");
				// isGem is reused to mean a zeni shortfall, so the same buy prompt and alternate
				// Yes button appear for either currency.
				isGem = PlayerParameterCache.GetZeni() < needValueToStartQuest;
				break;
		}

		//購入確認テキスト
		var buyText = string.Empty;
		if (isGem)
		{
			// buyText fills the {2} slot of the title format.
			buyText = LocalizedString.Get("umehoshiPoppupAskBuyGem");
		}
		else
		{
			buyText = serviceTitleText + LocalizedString.Get("umehoshiPoppupAskDo");
		}
		this.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack").gameObject.SetActive(isGem);
		this.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").gameObject.SetActive(!isGem);

		//テキスト情報
		var textObj = this.transform.FindChild("ImageBg/TextParent").gameObject;
		string title = string.Empty;
		string param = string.Empty;
		if (mServiceType == Umehoshi.ServiceType.StartQuestGem)
		{
			title = LocalizedString.Get("umehoshiPoppupToStartQuestGem");
			param = serviceGem.ToString();
		}
		else if (mServiceType == Umehoshi.ServiceType.StartQuestZeni)
		{
			title = LocalizedString.Get("umehoshiPoppupToStartQuestZeni");
			param = PRIROVEL.Utility.Text.CommaText(serviceGem);
		}
		// The localized title format receives the amount as {0}, the service title as {1} and the
		// prompt as {2}. Zeni amounts get comma grouping, while gem amounts stay plain.
		textObj.transform.FindChild("Title").GetComponent<Text>().text = string.Format(title, param, serviceTitleText, buyText);

		string currentValueText;
		//現在の所持数
		if (mServiceType == Umehoshi.ServiceType.StartQuestZeni)
		{
			currentValueText = LocalizedString.Get("umehoshiPoppupCurrentZeni");
			textObj.transform.FindChild("Gem").GetComponent<Text>().text = string.Format(currentValueText, PRIROVEL.Utility.Text.CommaText(PlayerParameterCache.GetZeni()));
		}
		else
		{
			currentValueText = LocalizedString.Get("umehoshiPoppupCurrentGem");
			textObj.transform.FindChild("Gem").GetComponent<Text>().text = string.Format(currentValueText, PlayerParameterCache.GetTotalGem());
		}

		//使用後の所持数
		this.transform.FindChild("ImageBg/ContinueTitle").gameObject.SetActive(false);
		this.transform.FindChild("ImageBg/ContinueText").gameObject.SetActive(false);
		this.transform.FindChild("ImageBg/BeforeAfter").gameObject.SetActive(true);
		// Both supported types use the zeni before/after format strings, and the service name
		// tells the currencies apart.
		if (mServiceType == Umehoshi.ServiceType.StartQuestGem || mServiceType == Umehoshi.ServiceType.StartQuestZeni)
		{
			this.transform.FindChild("ImageBg/BeforeAfter/Before/Text").GetComponent<Text>().text = string.Format(LocalizedString.Get("umehoshiPoppupZeniBefore"), serviceName, PRIROVEL.Utility.Text.CommaText(currentValue));
			this.transform.FindChild("ImageBg/BeforeAfter/After/Text").GetComponent<Text>().text = string.Format(LocalizedString.Get("umehoshiPoppupZeniAfter"), serviceName, PRIROVEL.Utility.Text.CommaText(afterValue));
		}

		//二度目は表示させないようにする。（ジェムが足りてない時）
		if (mServiceType != Umehoshi.ServiceType.StartQuestZeni)
		{
			// The panel was reactivated above, so when InitView runs again after a store visit, it
			// stays visible only if the purchase now covers the cost.
			if (serviceGem > PlayerParameterCache.GetTotalGem())
			{
				this.transform.FindChild("ImageBg/BeforeAfter").gameObject.SetActive(false);
			}
		}
		else
        {
			//二度目は表示させないようにする。（ゼニーが足りてない時）
			if (needValueToStartQuest > PlayerParameterCache.GetZeni())
			{
				this.transform.FindChild("ImageBg/BeforeAfter").gameObject.SetActive(false);
			}
		}

		//YesボタンNoボタンの位置調整(NoボタンにYesの動作)
		var yesButtonpos = this.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").transform.localPosition;
		// Mirroring negates the Yes button's x for both Yes variants and moves No to the Yes
		// button's old spot. With x = -120, both Yes buttons go to 120 and No goes to -120.
		if (!mIsYesButtonLeft)
		{
			this.transform.FindChild("ImageBg/ButtonParent/ImageYesBack").transform.localPosition = new Vector3(-yesButtonpos.x, yesButtonpos.y, yesButtonpos.z);
			this.transform.FindChild("ImageBg/ButtonParent/ImageYesGemBack").transform.localPosition = new Vector3(-yesButtonpos.x, yesButtonpos.y, yesButtonpos.z);
			this.transform.FindChild("ImageBg/ButtonParent/ImageNoBack").transform.localPosition = new Vector3(yesButtonpos.x, yesButtonpos.y, yesButtonpos.z);
		}
	}

	/// <summary>
	/// A need of zero or less always counts as enough.
	/// </summary>
	private bool IsEnoughGem(int needs)
	{
		return needs <= PlayerParameterCache.GetTotalGem();
	}

	/// <summary>
	/// Disables the buttons first, so repeated taps cannot open a second store or confirm twice.
	/// When the balance is short, it opens the matching store and returns with the buttons still
	/// disabled. The store's close callback re-enables them and redraws, and the player must tap
	/// Yes again to confirm. Only when the balance covers the cost does it run the yes callback and
	/// close.
	/// </summary>
	private void OnYesButton()
	{
		mIsButtonActive = false;
		if (mServiceType != Umehoshi.ServiceType.StartQuestZeni)
		{
			if (serviceGem > PlayerParameterCache.GetTotalGem())
			{
				PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Store");
				Store.SetCloseCallback(delegate ()
				{
					mIsButtonActive = true;
					InitView();
				});
				//ジェムショップを起動してるので帰ってくるまで操作を止めている
				return;
			}
			mIsButtonActive = true;
		}
		else
        {
			//所持ゼニーが足りない時
			if (needValueToStartQuest > PlayerParameterCache.GetZeni())
			{
				PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StoreZeni");
				StoreZeni.SetCloseCallback(delegate ()
				{
					mIsButtonActive = true;
					InitView();
				});
				//ゼニーショップを起動してるので帰ってくるまで操作を止めている
				return;
			}
			mIsButtonActive = true;
		}

		// The yes callback runs before OnClose, while the popup scene is still loaded and touches
		// are still blocked.
		if (mYesCall != null)
		{
			mYesCall();
		}
		OnClose();
	}

	public virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Static so it can be called without an instance. The close callback runs before the scene is
	/// unloaded. The yes and no callbacks are then cleared, so a later showing starts without old
	/// handlers.
	/// </summary>
	public static void OnClose()
	{
		CameraUtil.GameCameraInit();
		Menu.SetInvalidTouch(false);

		if (closeCallback != null)
		{
			closeCallback();
		}

		PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Unload("StartSpecialQuestPopup");
		PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("StartSpecialQuestPopup");
		mYesCall = null;
		mNoCall = null;
		closeCallback = null;
	}

	/// <summary>
	/// このポップアップを閉じた時のコールバックを登録する
	/// </summary>
	/// <param name="callback">閉じた時に受け取るコールバック</param>
	public static void SetCloseCallback(UnityAction callback = null)
	{
		closeCallback = callback;
	}

	void Awake()
	{
		// Clears any close callback left from before, so each load of the scene starts without
		// one.
		closeCallback = null;
	}

	private static void playSe()
	{
		// ボタンタップ
		SoundManager.Play(275, -1, 100, false, false);
	}
}
