/*
 * Runs the Umehoshi shop menu scene: a scroll list of service buttons that open the gem or zeni
 * stores or the service popups. Start loads a back button asynchronously, plays the open
 * animations, and fills six list rows in the order given by a localized comma list. It also clamps
 * the list while it scrolls. The hardware back key triggers the loaded back button unless a popup,
 * a store or a demo is showing. OnClose unloads everything under the scene's resource tag.
 */
using UnityEngine;
using System.Collections.Generic;     //List<>を使う場合はこちらを使う。
using PRIROVEL.Engine;
using System;
using UnityEngine.UI;
public class Umehoshi : PFScene
{
	/// <summary>
	/// Shared by this menu and the popups. StartQuestGem and StartQuestZeni are not in this menu's
	/// list and are used by the quest start popup.
	/// </summary>
	public enum ServiceType
	{
		GetGem,					//ジェムを購入
		StaminaRecovery,		//スタミナ回復
		PvPPointRecovery,       //PvPポイント回復
		CharaMaxExtension,		//所持上限拡張
		DeckMaxExtension,		//デッキ所持数拡張
		Continue,				//コンティニュー
		CurrentGem,				//ジェム所持数
		GetZeni,				//ゼニーを購入
		StartQuestGem,			//クエスト開始をジェムで行う
		StartQuestZeni,			//クエスト開始をゼニーで行う
	}

	/// <summary>
	/// OnClose also passes it as the scene name to UnloadScene.
	/// </summary>
	private const string resourceTag = "Umehoshi";                 // リソースのタグ（ロード時に取得し、アンロード時に破棄する）

	private GameObject m_bgBase1;
	private GameObject m_ListBase;
	/// <summary>
	/// Static so OnDestroy can remove it. It is parented to the main Canvas, outside this scene's
	/// hierarchy, so it is destroyed explicitly.
	/// </summary>
	private static GameObject mBackButton = null;
	private GameObject m_panelBase;
	private static UnityEngine.Events.UnityAction mCallbackA;
	private static UnityEngine.Events.UnityAction mCallbackB;
	private bool isButtonActive = true;
	/// <summary>
	/// Indexed by the numbers in the localized sort list, so index 5 is CurrentGem and index 6 is
	/// GetZeni. Continue and the quest start types are absent.
	/// </summary>
	private List<ServiceType> mServiceTypeList = new List<ServiceType>() { ServiceType.GetGem, ServiceType.StaminaRecovery, ServiceType.PvPPointRecovery, ServiceType.CharaMaxExtension, ServiceType.DeckMaxExtension, ServiceType.CurrentGem, ServiceType.GetZeni };

	/// <summary>
	/// ヘッダテキスト：梅星設定
	/// </summary>
	private void SetTitleText(string txt)
	{
		this.transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>().text = txt;
	}

	/// <summary>
	/// マーキー開く時の表示
	/// </summary>
	private void ShowMarquee(bool isShow)
	{
		this.transform.FindChild("HeaderBase/MarqueeBase").gameObject.SetActive(isShow);
		this.transform.FindChild("HeaderBase/MarqueeSub").gameObject.SetActive(!isShow);
	}


	/// <summary>
	/// マーキーテキスト取得
	/// </summary>
	private void SetMarqueeText()
	{
		this.transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Umehoshi_Umehoshi));
	}

	/// <summary>
	/// スクロールリストの項目表示
	/// </summary>
	private void InitScrollListItem(GameObject itemObj, int itemIndex)
	{
		// Both texts are looked up by the list index; for example, index 2 reads umehoshiItem2 and
		// umehoshiButton2.
		itemObj.transform.FindChild("ProductBg/Text").GetComponent<Text>().text = LocalizedString.Get("umehoshiItem" + itemIndex);
		itemObj.transform.FindChild("ButtonBg/Button/Text").GetComponent<Text>().text = LocalizedString.Get("umehoshiButton" + itemIndex);

		itemObj.transform.FindChild("ButtonBg/Button").GetComponent<Button>().onClick.AddListener(delegate
		{
			// itemIndex is captured separately for each call, so each button keeps its own service
			// type.
			OnTap(mServiceTypeList[itemIndex]);
		});
	}

	private void LoadButtonEndDelegate(PRIROVEL.Engine.LoadParameter _param)
	{
		if (_param.IsFailed == true)
		{
			Debug.Log("BackButton not create");
		}
		mBackButton = Instantiate(_param.ResultObject) as GameObject;
		mBackButton.transform.SetParent(GameObject.Find("Canvas").transform);

		// Subtracts the prefab's anchored offset from its local position and then adds (40, 40),
		// so the button sits at a fixed offset under the Canvas.
		Vector3 pos = (Vector3)mBackButton.GetComponent<RectTransform>().anchoredPosition;
		mBackButton.transform.localPosition -= pos;
		mBackButton.transform.localPosition += new Vector3(40, 40, 0);

		mBackButton.name = "ButtonBackUmehoshi";

		mBackButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			onBackKey();
		});
	}

	void Start()
	{
		// ロード直後のルートゲームオブジェクトのパスが空の場合はメインスレッド外で配置されたシーンなので、何もしない
		if (string.IsNullOrEmpty(SceneName) == true)
		{
			return;
		}
		m_bgBase1 = transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
		m_ListBase = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ShopView/ListBase/ImageScrollView").gameObject;
		m_panelBase = m_ListBase.transform.FindChild("ScrollRect/PanelBase").gameObject;

		SingletonBehaviour<ResourceManager>.Instance.LoadAsync("ButtonBack", typeof(GameObject), resourceTag, LoadButtonEndDelegate);

		gameObject.GetComponent<WindowAnimation>().PosStartAnimation();
		// The inner window animates after the outer one. When it stops, BgBase2 animates, and
		// after that Menu.LoadEndCallback reports the scene as opened.
		m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(onWindowAnimationStop);

		SetTitleText(LocalizedString.Get("titleUmehoshi"));
		ShowMarquee(true);
		SetMarqueeText();

		var buttonSortId = LocalizedString.Get("umehoshiButtonSort");
		string[] buttonSortText = buttonSortId.Split(',');
		// Reads six entries from the comma list. With a list starting "2,0,5", row 0 shows
		// PvPPointRecovery, row 1 shows GetGem and row 2 shows CurrentGem. Each entry must parse
		// as an integer within the service list.
		for (int i = 0; i < 6; i++)
		{
			int itemIndex = int.Parse(buttonSortText[i]);
			InitScrollListItem(m_panelBase.transform.GetChild(i).gameObject, itemIndex);
		}

		// Every scroll change re-clamps the panel through controllScroll.
		m_ListBase.transform.Find("ScrollRect").GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 vector2) =>
		{
			controllScroll(vector2);
		});

		//初回チュートリアル
		SingletonBehaviour<Tutorial>.Instance.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.STORE, Tutorial.FIRST_EXPLAIN.STORE);

		//起動したらバツボタンを表示
		Menu.SetBackVisilbe(true);
	}

	private void onWindowAnimationStop()
	{
		transform.FindChild("ImageBgMask/BgBase2").GetComponent<WindowAnimation>().PosStartAnimation(startCallBack);
	}

	//シーンが開かれた時に呼ばれる処理
	private void startCallBack()
	{
		Menu.LoadEndCallback();
	}

	void Update()
	{
		//バックキーを押した場合、シーンを自動で閉じる
		if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
		{
			// Back is ignored while a service popup, the gem popup or the Store scene is open, or
			// while an object named Demo(Clone) exists. The key closes this menu only when it is
			// on top.
			if (CurrentGemPopup.isShowing || UmehoshiPopup.isShowing || SingletonBehaviour<PFSceneManager>.Instance.GetScene("Store") != null)
			{
				return;
			}
			else
			{
				GameObject demo = GameObject.Find("Demo(Clone)");
				if (demo != null)
				{
					return;
				}
				// Invoking the button's onClick reuses the same path as a tap, including the back
				// sound and the isButtonActive guard.
				mBackButton.GetComponent<Button>().onClick.Invoke();
			}
		}
	}

	// 項目がタップされた時のタップ処理
	private void OnTap(ServiceType serviceType)
	{
		playSe();
		switch (serviceType)
		{
			// Store scenes load additively over this menu with an empty close callback, so nothing
			// here refreshes when they close.
			case ServiceType.GetGem:
				// ジェムショップが閉じられた時の処理は、中に記述して下さい。
				SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Store");
				Store.SetCloseCallback(delegate ()
				{
				});

				break;
			case ServiceType.StaminaRecovery:
				UmehoshiPopup.ShowPopupStamina();
				break;
			case ServiceType.PvPPointRecovery:
				UmehoshiPopup.ShowPopupPvP();
				break;
			case ServiceType.CharaMaxExtension:
				UmehoshiPopup.ShowPopupCharaMax();
				break;
			case ServiceType.DeckMaxExtension:
				UmehoshiPopup.ShowPopupDeckMax();
				break;
			case ServiceType.CurrentGem:
				CurrentGemPopup.ShowPopup();
				break;
			case ServiceType.GetZeni:
				// ゼニーショップが閉じられた時の処理は、中に記述して下さい。
				SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StoreZeni");
				Store.SetCloseCallback(delegate ()
				{
				});
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// バックキー処理
	/// </summary>
	private void onBackKey()
	{
		if (!isButtonActive) return;
		playSeBack();
		OnClose();
	}

	public virtual void OnDestroy()
	{
		if (mBackButton != null)
		{
			Destroy(mBackButton);
			mBackButton = null;
		}
	}

	/// <summary>
	/// シーンを閉じる
	/// </summary>
	public static void OnClose()
	{
		// Static, so the back button can call it without an instance. It notifies the menu before
		// releasing all resources loaded with this tag and unloading the scene.
		CameraUtil.GameCameraInit();
		//閉じたらバツボタンを非表示
		Menu.SetBackVisilbe(false);

		Menu.PopupCallback();
		// 終了時はシーンが1つしかない想定なので、全て破棄する（Manager系にリロードするメソッドがあればそちらを使う）
		SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
	}

	/// <summary>
	/// Clamps the panel's local y between 90 minus the view height and the panel height minus the
	/// view height. Example: a view of 600 and a panel of 1000 keep y between -510 and 400. The
	/// ScrollRect value passed in is not used; only the panel position is read.
	/// </summary>
	private void controllScroll(Vector2 vector2)
	{
		GameObject messageScrollRect = m_ListBase.transform.FindChild("ScrollRect/PanelBase").gameObject;
		float mScrollRectHeight = m_ListBase.transform.FindChild("ScrollRect").GetComponent<RectTransform>().sizeDelta.y;

		// 下のスクロール制限
		float Mobile = 90.0f;
		float tmpMinHeight = -mScrollRectHeight + Mobile;

		// 上のスクロール制限
		float tmpMaxHeight = messageScrollRect.GetComponent<RectTransform>().sizeDelta.y;

		// スクロール制限
		Vector3 tmpPosition = messageScrollRect.transform.localPosition;
		if (tmpPosition.y > tmpMaxHeight - mScrollRectHeight)
		{
			messageScrollRect.transform.localPosition = new Vector3(tmpPosition.x, (tmpMaxHeight - mScrollRectHeight), 0);
		}
		else if (tmpPosition.y < tmpMinHeight)
		{
			messageScrollRect.transform.localPosition = new Vector3(tmpPosition.x, tmpMinHeight, 0);
		}
	}

	private static void playSe()
	{
		// ボタンタップ
		SoundManager.Play(275, -1, 100, false, false);
	}

	private static void playSeBack()
	{
		// 戻る
		SoundManager.Play(278, -1, 100, false, false);
	}
}
