/*
 * Drives the Sell, Merge and Evolution screens by taps and checks both sides of each action: the
 * session server's player records and the client's CardCache and PlayerParameterCache. Each test
 * adds its cards with spareCards before the session reaches the field map, opens a screen from the
 * map's menu with openOverMap, and finds a card's list frame by serial with frameOf. xUnit builds
 * a new instance per test, so each test gets its own GameSession, which Dispose releases, while
 * the constructor resets the static CardCache shared across tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class CharaTests : IDisposable
{
	/// <summary>
	/// One session per test instance; every helper and test reads its server and player through
	/// this field.
	/// </summary>
	private readonly GameSession session = new GameSession();

	public CharaTests()
	{
		// the card cache is static: a test before may have left the library's room list in use
		CardCache.roomEnd();
	}

	/// <summary>
	/// xUnit calls this after each test because the class implements IDisposable, so no session
	/// outlives its test.
	/// </summary>
	public void Dispose()
	{
		session.Dispose();
	}

	/// <summary>Cards outside any team, added to the stand-in's player before sign-in.</summary>
	private List<GameServer.ServerCard> spareCards(params int[] _itemNos)
	{
		// The returned list keeps the argument order and allows repeats: spareCards(1, 1, 4) gives
		// two cards of item 1 and one of item 4, each with its own serial, so cards[i] matches
		// _itemNos[i].
		List<GameServer.ServerCard> cards = _itemNos.Select(n => session.Server.Player.NewCard(n, 0, 0)).ToList();
		session.Server.Player.Cards.AddRange(cards);
		return cards;
	}

	/// <summary>The list frame ("imageData.N") of a card in the screen's current order.</summary>
	private static GameObject frameOf(long _serial)
	{
		// Frames are named by their index in the cache's current order, not by serial, so a card's
		// frame changes with sorting or filtering; null means the serial is not in the list now,
		// which tests use both to wait for a frame and to check a card is hidden.
		for (int i = 0; i < CardCache.Count(); i++)
		{
			if (CardCache.GetSerial(i) == _serial) return GameObject.Find("imageData." + i);
		}
		return null;
	}

	/// <summary>From Title to the field map by taps, then the screen from the map's menu.</summary>
	private GameObject openOverMap(string _scene)
	{
		// ToFieldMap taps from Title, so spare cards must already be on the server before this
		// call for the client to load them.
		session.ToFieldMap();
		GameSession.Tap("MOUI/MenuButton");
		GameSession.Tap("MOUI/Icons/" + _scene);
		// The 30 frames let the menu's screen open before it is looked up by name.
		EngineHost.Step(30);
		return GameSession.Scene(_scene);
	}

	[Fact]
	public void SellingTwoCardsRemovesThemAndPaysTheirPrice()
	{
		List<GameServer.ServerCard> cards = spareCards(1, 2);
		long zeni = session.Server.Player.Zeni;

		GameObject sell = openOverMap("Sell");
		// The list may still be filling, so no tap is made until the second card's frame exists.
		GameSession.Until(() => frameOf(cards[1].Serial) != null);
		Assert.True(GameSession.Tap(frameOf(cards[0].Serial)));
		Assert.True(GameSession.Tap(frameOf(cards[1].Serial)));
		// The next test shows one item-1 card at "100", so the item-2 card accounts for 200 of
		// this 300.
		Assert.Equal(300, Calc.CalcSellCards(cards.Select(c => c.Serial).ToList()));
		GameSession.Tap("Sell/SellExecuteBtn");
		// The confirmation text must match exactly, with the price formatted as the string "300".
		Assert.Equal(string.Format(LocalizedString.Get("sellConfirmation"), "300"), GameSession.AlertText());
		GameSession.TapAlert();
		// The sale is only finished once the result alert appears; the checks below then expect
		// the 300 on the server and in the client's zeni cache alike.
		GameSession.Until(() => GameSession.AlertText() == string.Format(LocalizedString.Get("sellResult"), "300"));

		Assert.Equal(zeni + 300, session.Server.Player.Zeni);
		Assert.Null(session.Server.Player.FindCard(cards[0].Serial));
		Assert.Null(session.Server.Player.FindCard(cards[1].Serial));
		Assert.Null(CardCache.Find(cards[0].Serial));
		Assert.Equal(zeni + 300, PlayerParameterCache.GetZeni());
	}

	[Fact]
	public void ReleasingTheSelectionClearsItWhileAForceToggleHidesTheCard()
	{
		List<GameServer.ServerCard> cards = spareCards(1);
		Sell sell = openOverMap("Sell").GetComponent<Sell>();
		GameSession.Until(() => frameOf(cards[0].Serial) != null);
		Assert.True(GameSession.Tap(frameOf(cards[0].Serial)));
		// Selecting the single item-1 card sets the sell total to its price of 100.
		Assert.Equal("100", sell.SellTxt.text);

		// Toggle0 hides the selected card from the list, so frameOf then returns null while the
		// card stays selected.
		GameSession.Tap("Sell/SellSelectScript/Toggle0");
		EngineHost.Step(1);
		Assert.Null(frameOf(cards[0].Serial));
		// Release clears the selection even though the selected card is hidden: the total returns
		// to "0" and the execute button is disabled.
		GameSession.Tap("Sell/ReleaseButton");
		Assert.Equal("0", sell.SellTxt.text);
		Assert.False(sell.SellExecuteBtn.interactable);

		GameSession.Tap("Sell/SellSelectScript/Toggle0");
		EngineHost.Step(1);
		// Toggling back shows the card again without a SelectPrefab child, so the release really
		// dropped it from the selection.
		Assert.DoesNotContain(frameOf(cards[0].Serial).transform.Cast<Transform>(), t => t.name == "SelectPrefab");
	}

	[Fact]
	public void LockingACardInItsDetailsKeepsItFromBeingSold()
	{
		List<GameServer.ServerCard> cards = spareCards(1);
		GameObject sell = openOverMap("Sell");
		GameSession.Until(() => frameOf(cards[0].Serial) != null);

		// a long press on the character opens its details; the lock there goes through Card.LockCard
		Assert.True(EngineHost.Hold(EngineHost.PathOf(frameOf(cards[0].Serial)), 60));
		// The 60-frame hold is what counts as a long press; the details frame must be enabled
		// before its lock button is tapped.
		GameSession.Until(() => PRIROVEL.CharaDetail.CharaDetail.CheckEnable());
		PRIROVEL.CharaDetail.CharaDetail detail = SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaDetailFrame").GetComponent<PRIROVEL.CharaDetail.CharaDetail>();
		GameSession.Tap(detail.HScrollViewTransform.gameObject, "Containts/Param1/FavoriteLockButton/UnLockImage");
		// The client cache updates first; the server is then checked to agree that the card is
		// locked.
		GameSession.Until(() => CardCache.Find(cards[0].Serial).IsLock == 1);
		Assert.Equal(1, session.Server.Player.FindCard(cards[0].Serial).IsLock);
		GameSession.Tap("CharaDetailFrame/OutsideFrame");
		GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaDetailFrame") == null);

		GameSession.Tap(frameOf(cards[0].Serial));
		GameSession.Tap("Sell/SellExecuteBtn");
		// With the card locked, Sell does nothing: no alert, no sellCard command, and the card is
		// still owned.
		EngineHost.Step(5);

		Assert.Null(GameSession.AlertText());
		Assert.DoesNotContain("sellCard", session.Server.Commands);
		Assert.NotNull(session.Server.Player.FindCard(cards[0].Serial));
	}

	/// <summary>
	/// Shared path prefix under the Merge and Evolution scenes to their footers, scroll view and
	/// base status.
	/// </summary>
	private const string Footer = "ImageBgMask/BgBase2/BgBase1/";

	/// <summary>Opens Merge and taps the base character in its list.</summary>
	private Merge openMergeWithBase(long _base)
	{
		GameObject merge = openOverMap("Merge");
		GameSession.Until(() => frameOf(_base) != null);
		Assert.True(GameSession.Tap(frameOf(_base)));
		return merge.GetComponent<Merge>();
	}

	[Fact]
	public void MergingTwoMaterialsRaisesTheBaseAndRemovesThem()
	{
		List<GameServer.ServerCard> cards = spareCards(1, 1, 4);
		long zeni = session.Server.Player.Zeni;

		// The first item-1 card is the base; the second item-1 card and the item-4 card become
		// materials.
		Merge merge = openMergeWithBase(cards[0].Serial);
		Assert.True(GameSession.Tap(merge.transform.Find(Footer + "Footer0/ButtonMaterialBase/ImageBg/ButtonMaterial").gameObject));
		EngineHost.Step(2);
		GameSession.Until(() => frameOf(cards[2].Serial) != null);
		Assert.True(GameSession.Tap(frameOf(cards[1].Serial)));
		Assert.True(GameSession.Tap(frameOf(cards[2].Serial)));
		Assert.True(GameSession.Tap(merge.transform.Find(Footer + "Footer2/ButtonBaseOk/ImageBg/ButtonOk").gameObject));
		List<long> materials = new List<long> { cards[1].Serial, cards[2].Serial };
		// Calc's expected exp and zeni are taken before the merge, while the materials still
		// exist.
		Assert.Equal(500, Calc.CalcMergeExp(cards[0].Serial, materials));
		Assert.Equal(200, Calc.CalcMergeZeni(cards[0].Serial, materials));
		Assert.True(GameSession.Tap(merge.transform.Find(Footer + "Footer0/ButtonBase/ImageBg/ButtonGo").gameObject));
		// a material of the same character breaks the base's limit: the warning comes first
		Assert.Equal(LocalizedString.Get("mergeWarnBreak"), GameSession.AlertText());
		GameSession.TapAlert();
		// The merge is waited on through the server's card list, which must come down to 5.
		GameSession.Until(() => session.Server.Player.Cards.Count == 5);

		Assert.Null(session.Server.Player.FindCard(cards[1].Serial));
		Assert.Null(session.Server.Player.FindCard(cards[2].Serial));
		// 500 times the bonus the server drew (a great success multiplies it)
		int exp = session.Server.Player.FindCard(cards[0].Serial).Exp;
		// Each bonus row gives 500 times its merge_bonus, truncated to int; a row of 1.5, for
		// example, would give 750.
		Assert.Contains(exp, session.Server.Master.Rows("merge_bonus").Select(r => (int)(500 * Convert.ToDouble(r["merge_bonus"]))));
		Assert.Equal(Calc.CalcLvupLevel(cards[0].Serial, 1, 0, exp), session.Server.Player.FindCard(cards[0].Serial).Level);
		Assert.Equal(zeni - 200, session.Server.Player.Zeni);
		Assert.Equal(Calc.CalcStatus(cards[0].Serial, 1, 3, materials).LbAtk, session.Server.Player.FindCard(cards[0].Serial).LbAttack);
		// The client cache lags the server, so the test waits for it to hold the same exp.
		GameSession.Until(() => CardCache.Find(cards[0].Serial).Exp == exp);
		// the merge animation (blank) plays out and the result is shown
		GameSession.Until(() => merge.GetComponentsInChildren<SpriteStudio>().Any(s => s.name == "ui_merge_success.dss"));
		// The result screen must show the level the server stored, as "Lv" followed by the number.
		GameSession.Until(() => merge.transform.Find(Footer + "ImageBgBase/Status/BattleBaseParam/NextLevel").gameObject.activeInHierarchy && merge.transform.Find(Footer + "ImageBgBase/Status/BattleBaseParam/NextLevel").GetComponent<Text>().text == "Lv" + session.Server.Player.FindCard(cards[0].Serial).Level);
	}

	[Fact]
	public void ACardNewToTheCacheFromAnUpdateGetsItsCreationNumber()
	{
		session.ToFieldMap();
		GameServer.ServerCard card = session.Server.Player.NewCard(1, 0, 0);
		card.CreateDate = "2030-01-02 03:04:05";
		// as Merge sends it: the card it came from is the target
		CardCache.SetTargetSerial(session.Server.Player.Cards[0].Serial);
		// Only an addition: cardDel and zeni are null.
		CardCache.UpdateCard(new Dictionary<string, object> { { "cardAdd", card.ToJson() }, { "cardDel", null }, { "zeni", null } });

		// CreateNum is the creation date's digits run together as yyyyMMddHHmmss: "2030-01-02
		// 03:04:05" becomes 20300102030405.
		Assert.Equal(20300102030405, CardCache.Find(card.Serial).CreateNum);
	}

	[Fact]
	public void EvolutionsStyleSortShowsTheStylesAndKeepsTheKindTapped()
	{
		GameObject evolution = openOverMap("Evolution");
		// The tap and 60 frames move past what Evolution shows over itself when it opens, so the
		// sort button can be reached.
		GameSession.Tap("DemoCanvas");
		EngineHost.Step(60);
		GameSession.Tap(evolution, Footer + "Footer1/ImageBoard/ButtonSort");
		EngineHost.Step(30);
		GameSession.Tap("Canvas/CommonSort(Clone)/ImageSortBg/ImageButtonBack12/Button");
		EngineHost.Step(5);
		GameSession.Tap(evolution, Footer + "ImageScrollView/StyleFilterImage(Clone)/Kind2");
		EngineHost.Step(5);

		Assert.True(evolution.GetComponentInChildren<StyleSort>().gameObject.activeInHierarchy);
		// Tapping Kind2 stores "2" under the evolution style sort key in LocalCache.
		Assert.Equal("2", SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.EvolutionStyleSortKey).ToString());
	}

	[Fact]
	public void EvolvingACardWithItsItemsMovesItOn()
	{
		List<GameServer.ServerCard> cards = spareCards(37);
		// Level 20 is set on the server before sign-in, so the client loads the card already at
		// that level.
		cards[0].Level = 20;
		session.Server.Player.Items[2000005] = 5;
		long zeni = session.Server.Player.Zeni;

		GameObject evolution = openOverMap("Evolution");
		GameSession.Until(() => frameOf(cards[0].Serial) != null);
		GameSession.Tap(frameOf(cards[0].Serial), "");
		// the evolution path (Card 38), then its details, then the confirmation
		GameObject next = evolution.transform.Find("ImageBgMask/BgBase2/BgBase1/FooterSelectEvo/ButtonBg/Button").gameObject;
		GameSession.Until(() => next.activeInHierarchy);
		Assert.True(GameSession.Tap(next));
		Assert.True(GameSession.Tap(next));
		Assert.Equal(LocalizedString.Get("textAskEvoluiton"), GameSession.AlertText());
		GameSession.TapAlert();
		GameSession.Until(() => evolution.transform.Find("ImageBgMask/BgBase2/BgBase1/EvoDetailView/ResultAnim").GetComponentsInChildren<SpriteStudio>().Length > 0);

		Assert.Null(session.Server.Player.FindCard(cards[0].Serial));
		Assert.Single(session.Server.Player.Cards, c => c.ItemNo == 38);
		// Of the 5 items given, 3 remain, so this evolution used 2; its zeni cost is 1000.
		Assert.Equal(3, session.Server.Player.Items[2000005]);
		Assert.Equal(zeni - 1000, session.Server.Player.Zeni);
		Assert.Null(CardCache.Find(cards[0].Serial));
		// The client's list holds exactly one card of item 38, the evolved one.
		Assert.Equal(1, Enumerable.Range(0, CardCache.Count()).Count(i => CardCache.GetItemNo(i) == 38));
	}
}
