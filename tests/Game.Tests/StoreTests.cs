/*
 * Walks a signed-in player through the paid-currency screens by taps and checks the balances on
 * the server's player, the client caches and the requests sent. xUnit makes a new class instance
 * per test, so each test gets its own GameSession from the field initializer, which Dispose stops.
 * openStore reaches the Store the way a player with no gems meets it: a gacha draw refused for
 * lack of gems, then YES to the offer that follows. The other tests start from the field map or a
 * quest start and confirm in the shared purchase popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class StoreTests : IDisposable
{
	/// <summary>
	/// The first product row in the Store scene, relative to the scene object.
	/// </summary>
	private const string ItemPath = "ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.0";
	private readonly GameSession session = new GameSession();

	public void Dispose()
	{
		session.Dispose();
	}

	/// <summary>From Title to the field map by taps with no gems, then as a user meets the Store: Gacha by the map's button,
	/// its single draw, YES on the gems-short question.</summary>
	private GameObject openStore()
	{
		// Both balances are zeroed before sign-up, so the client has no gems when the draw is
		// tried.
		session.Server.Player.FreeGem = 0;
		session.Server.Player.PaidGem = 0;
		session.ToFieldMap();
		GameSession.Tap("FieldMapArea/moveButtonRight/GachaButton");
		EngineHost.Step(30);
		GameSession.Tap("Gacha/Window/ImageBgMask/BgBase2/BgBase1/GachaBase/GachaPageMask/GachaPageImage(Clone)/DoGachaImage/ImageBg1/ButtonGo");
		GameSession.Until(() => GameSession.AlertText() != null && GameSession.AlertText().EndsWith(LocalizedString.Get("doGachaNoJem")));
		// The draw is refused before any doGacha request is sent.
		Assert.DoesNotContain("doGacha", session.Server.Commands);
		GameSession.TapAlert();
		// Waits until the Store scene exists and has built its first product row.
		GameSession.Until(() => GameSession.Scene("Store") != null && GameSession.Scene("Store").transform.Find(ItemPath) != null);
		EngineHost.Step(5);
		return GameSession.Scene("Store");
	}

	[Fact]
	public void PurchaseOfTheFirstProductAsksTheAgeAndEndsUnpaidWithCancelMessageAndNoGems()
	{
		GameObject store = openStore();
		long gems = PlayerParameterCache.GetTotalGem();

		Assert.Equal("ジェム10個", store.transform.Find(ItemPath + "/ImageTitleFrame/TextNumTitle").GetComponent<Text>().text);
		GameSession.Tap(store, ItemPath + "/ButtonFrame/ImageButtonBg/Button");
		GameSession.Until(() => GameSession.Child("AlertCanvas", "CheckAge") != null);
		GameObject age = GameSession.Child("AlertCanvas", "CheckAge");
		Assert.Equal(LocalizedString.Get("storeAgeTitle"), age.transform.Find("ImageBg/Title").GetComponent<Text>().text);
		// "18 or over", then YES
		GameSession.Tap(age, "ImageBg/Button3");
		// The age answer brings up the storeErrorOver18 alert at once, with no frame stepped.
		Assert.Equal(LocalizedString.Get("storeErrorOver18"), GameSession.AlertText());
		GameSession.TapAlert();
		// After that alert the purchase ends on the storeErrorCancel message.
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("storeErrorCancel"));

		// The server keeps the chosen age grade, yet no signature is sent and no gems change hands
		// on either side.
		Assert.Equal(1, session.Server.Player.AgeGrade);
		Assert.Equal(0, session.Server.Player.PaidGem);
		Assert.DoesNotContain("acceptSignature", session.Server.Commands);
		Assert.Equal(gems, PlayerParameterCache.GetTotalGem());
	}

	[Fact]
	public void StaminaRefillAtAQuestStartSpendsGemsAndFillsStamina()
	{
		// too little stamina for quest 1 (4): its start offers the refill
		session.Server.Player.Stamina = 3;
		long gems = session.Server.Player.FreeGem;
		QuestTests.DecideFirstQuest(session);
		GameSession.Until(() => UmehoshiPopup.isShowing && GameSession.Scene("UmehoshiPopup") != null);
		EngineHost.Step(3);
		GameSession.Tap(GameSession.Scene("UmehoshiPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
		// Success is read from the alert text, the refill item's localized name followed by a
		// fixed suffix.
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("umehoshiShopItemName1") + "しました");

		// Stamina goes from 3 to 33 and one free gem is spent, with the displayed stamina matching
		// the server.
		Assert.Equal(33, session.Server.Player.Stamina);
		Assert.Equal(gems - 1, session.Server.Player.FreeGem);
		Assert.Equal(33, PlayerParameterCache.GetDisplayStamina());
		GameSession.TapAlert();
		Assert.False(UmehoshiPopup.isShowing);
	}
	[Fact]
	public void ExchangingGemsForZeniFromTheNewsMovesBothBalances()
	{
		session.ToFieldMap();
		long gems = session.Server.Player.FreeGem;
		long zeni = session.Server.Player.Zeni;
		// the notice that links to the gem services, its "Get zeni" row (fifth in the rows' order)
		GameSession.Tap("FieldMapArea/moveButtonLeft/NewsButton");
		EngineHost.Step(60);
		GameSession.Tap("NewsFrame/News/ImageBgMask/BgBase2/BgBase1/NewsScrollView/Content/NewsDetail(Clone)[8]/LinkButton");
		GameSession.Until(() => GameSession.Scene("Umehoshi") != null);
		EngineHost.Step(60);
		GameSession.Tap("Umehoshi/ImageBgMask/BgBase2/BgBase1/ShopView/ListBase/ImageScrollView/ScrollRect/PanelBase/Child4/ButtonBg/Button");
		GameSession.Until(() => GameSession.Scene("StoreZeni") != null);
		EngineHost.Step(5);
		GameObject store = GameSession.Scene("StoreZeni");
		Assert.Equal("50,000ゼニ", store.transform.Find("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.1/ImageTitleFrame/TextNumTitle").GetComponent<Text>().text);
		GameSession.Tap(store, "ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollStoreRect/PanelStoreBase/storeItem.1/ButtonFrame/ImageButtonBg/Button");
		GameSession.Until(() => UmehoshiPopup.isShowing && GameSession.Scene("UmehoshiPopup") != null);
		EngineHost.Step(3);
		GameSession.Tap(GameSession.Scene("UmehoshiPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
		// A change in the cached zeni shows the exchange answer was applied on the client.
		GameSession.Until(() => PlayerParameterCache.GetZeni() != zeni);

		// Worked numbers: 5 free gems buy 50,000 zeni, the amount the second row shows.
		Assert.Equal(zeni + 50000, session.Server.Player.Zeni);
		Assert.Equal(gems - 5, session.Server.Player.FreeGem);
		Assert.Equal(gems - 5, PlayerParameterCache.GetTotalGem());
	}
}
