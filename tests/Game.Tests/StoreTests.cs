using System;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class StoreTests : IDisposable
{
	private const string ItemPath = "ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.0";
	private readonly GameSession session = new GameSession();

	public void Dispose()
	{
		session.Dispose();
	}

	/// <summary>The product list as the title loads it at start (getItemInfo, then the billing plugin's list), then the Store opened.</summary>
	private static GameObject openStore()
	{
		StoreManager.itemList = string.Empty;
		StoreManager.Instance.StoreGetItemInfo();
		GameSession.Until(() => StoreManager.Instance.getItemList().Length > 0);
		return GameSession.Open("Store");
	}

	/// <summary>Opens the Store, taps the first product and answers the age check with "18 or over" and YES.</summary>
	private GameObject buyFirstProduct()
	{
		GameObject store = openStore();
		Assert.Equal("ジェム10個", store.transform.Find(ItemPath + "/ImageTitleFrame/TextNumTitle").GetComponent<Text>().text);
		GameSession.Tap(store, ItemPath + "/ButtonFrame/ImageButtonBg/Button");
		GameSession.Until(() => GameSession.Child("AlertCanvas", "CheckAge") != null);
		GameObject age = GameSession.Child("AlertCanvas", "CheckAge");
		Assert.Equal(LocalizedString.Get("storeAgeTitle"), age.transform.Find("ImageBg/Title").GetComponent<Text>().text);
		GameSession.Tap(age, "ImageBg/Button3");
		Assert.Equal(LocalizedString.Get("storeErrorOver18"), GameSession.AlertText());
		GameSession.TapAlert();
		return store;
	}

	[Fact]
	public void PurchaseEndsUnpaidWithCancelMessageAndNoGems()
	{
		session.SignIn();
		long gems = PlayerParameterCache.GetTotalGem();

		buyFirstProduct();
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("storeErrorCancel"));

		Assert.Equal(1, session.Server.Player.AgeGrade);
		Assert.Equal(0, session.Server.Player.PaidGem);
		Assert.DoesNotContain("acceptSignature", session.Server.Commands);
		Assert.Equal(gems, PlayerParameterCache.GetTotalGem());
	}

	[Fact]
	public void PaidPurchaseIsAcceptedAndAddsGems()
	{
		session.SignIn();
		long gems = PlayerParameterCache.GetTotalGem();
		SingletonBehaviour<PurchasePlugin>.Instance.SetPaid("gem_010", "token-1");

		buyFirstProduct();
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("storeErrorBuyOk"));

		Assert.Equal(10, session.Server.Player.PaidGem);
		Assert.Equal(gems + 10, PlayerParameterCache.GetTotalGem());
	}

	[Fact]
	public void UnderFifteenOverTheMonthlyLimitIsRefused()
	{
		session.SignIn();
		session.Server.Player.AgeGrade = 3;
		session.Server.Player.MonthPaid = 4900;
		GameObject store = openStore();

		GameSession.Tap(store, ItemPath + "/ButtonFrame/ImageButtonBg/Button");
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("storeErrorLimit"));

		Assert.Equal(0, session.Server.Player.PaidGem);
	}

	[Fact]
	public void StaminaRefillSpendsGemsAndFillsStamina()
	{
		session.Server.Player.Stamina = 3;
		session.SignIn();
		GameSession.OpenMap();
		long gems = session.Server.Player.FreeGem;

		UmehoshiPopup.ShowPopupStamina();
		EngineHost.Step(3);
		GameSession.Until(() => UmehoshiPopup.isShowing);
		GameObject popup = SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup");
		GameSession.Tap(popup, "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("umehoshiShopItemName1") + "しました");

		Assert.Equal(33, session.Server.Player.Stamina);
		Assert.Equal(gems - 1, session.Server.Player.FreeGem);
		Assert.Equal(33, PlayerParameterCache.GetDisplayStamina());
		GameSession.TapAlert();
		Assert.False(UmehoshiPopup.isShowing);
	}

	[Fact]
	public void StaminaRefillAtFullStaminaShowsMaximumAndSendsNothing()
	{
		session.SignIn();
		int sent = session.Server.Commands.Count;

		UmehoshiPopup.ShowPopupStamina();
		EngineHost.Step(2);

		Assert.Equal(LocalizedString.Get("umehoshiPoppupStaminaMax"), GameSession.AlertText());
		Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"));
		Assert.Equal(sent, session.Server.Commands.Count);
	}

	[Fact]
	public void ExchangingGemsForZeniMovesBothBalances()
	{
		session.SignIn();
		GameSession.OpenMap();
		long gems = session.Server.Player.FreeGem;
		long zeni = session.Server.Player.Zeni;

		GameObject store = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("StoreZeni");
		EngineHost.Step(5);
		Assert.Equal("50,000ゼニ", store.transform.Find("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.1/ImageTitleFrame/TextNumTitle").GetComponent<Text>().text);
		GameSession.Tap(store, "ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.1/ButtonFrame/ImageButtonBg/Button");
		EngineHost.Step(3);
		GameSession.Until(() => UmehoshiPopup.isShowing);
		GameObject popup = SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup");
		GameSession.Tap(popup, "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
		GameSession.Until(() => PlayerParameterCache.GetZeni() != zeni);

		Assert.Equal(zeni + 50000, session.Server.Player.Zeni);
		Assert.Equal(gems - 5, session.Server.Player.FreeGem);
		Assert.Equal(zeni + 50000, PlayerParameterCache.GetZeni());
		Assert.Equal(gems - 5, PlayerParameterCache.GetTotalGem());
	}
}
