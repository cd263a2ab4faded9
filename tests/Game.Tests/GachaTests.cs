/*
 * Drives the gacha screen through a GameSession and checks that the session's server player, the
 * client caches and the screen's hierarchy agree. Each test reaches the screen by taps from the
 * field map through openGacha, and tapSingleDraw builds on it. tapSingleDraw returns with the
 * draw's confirmation alert still open, so callers must tap it themselves. xUnit builds a fresh
 * instance for each fact, so every test gets its own session, which Dispose releases.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class GachaTests : IDisposable
{
	/// <summary>
	/// Created per test instance and disposed in Dispose, so no state carries from one fact to the
	/// next.
	/// </summary>
	private readonly GameSession session = new GameSession();

	public void Dispose()
	{
		session.Dispose();
	}

	/// <summary>
	/// Prefix from the scene root to the first page's clone, for the Tap calls that take full
	/// paths.
	/// </summary>
	const string Page = "Gacha/Window/ImageBgMask/BgBase2/BgBase1/GachaBase/GachaPageMask/GachaPageImage(Clone)/";

	/// <summary>Opens Gacha by the field map's button.</summary>
	private static GameObject openGacha(GameSession _session)
	{
		FieldMapTests.OpenFieldMap(_session);
		GameSession.Tap("FieldMapArea/moveButtonRight/GachaButton");
		// Steps the engine so the screen opened by the tap exists before Scene looks it up.
		EngineHost.Step(30);
		return GameSession.Scene("Gacha");
	}

	/// <summary>Opens Gacha and taps the single draw of the first page.</summary>
	private static GameObject tapSingleDraw(GameSession _session)
	{
		GameObject gacha = openGacha(_session);
		// The mask's first child is the first page, the same page the Page prefix reaches.
		Transform page = gacha.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/GachaBase/GachaPageMask").GetChild(0);
		// the page shows the shipped gacha: one draw for 5 gems, ten for 50
		Assert.Equal("1回", page.Find("DoGachaImage/1UseJemImage/Title").GetComponent<Text>().text);
		Assert.Equal("<color=#ff6565>×5</color>", page.Find("DoGachaImage/1UseJemImage/Text").GetComponent<Text>().text);
		// Leaves the draw's confirmation alert open for the caller.
		GameSession.Tap(Page + "DoGachaImage/ImageBg1/ButtonGo");
		EngineHost.Step(5);
		return gacha;
	}

	[Fact]
	public void DrawSpendsGemsAndAddsTheDrawnCard()
	{
		long gems = session.Server.Player.FreeGem;
		int cards = session.Server.Player.Cards.Count;

		tapSingleDraw(session);
		Assert.StartsWith("Gem", GameSession.AlertText());
		GameSession.TapAlert();
		// The draw completes only after the alert is accepted, so the card count is polled instead
		// of read once.
		GameSession.Until(() => session.Server.Player.Cards.Count == cards + 1);

		// A single draw costs 5 gems, so 100 free gems before leaves 95.
		Assert.Equal(gems - 5, session.Server.Player.FreeGem);
		GameServer.ServerCard drawn = session.Server.Player.Cards.Last();
		// The client cache fills after the response arrives, so it is polled before the item
		// numbers are compared.
		GameSession.Until(() => CardCache.Find(drawn.Serial) != null);
		Assert.Equal(drawn.ItemNo, CardCache.Find(drawn.Serial).ItemNo);
		Assert.Equal(gems - 5, PlayerParameterCache.GetTotalGem());
		// the reveal plays and ends, then the drawn character's detail opens with the result's buttons; "again" draws once more
		GameSession.Until(() => GameObject.Find("GachaYesNoBase(Clone)") != null, 1200);
		GameSession.Tap("CharaDetailFrame/MainWindow/GachaYesNoBase(Clone)/ButtonBase/YesImageBg/ButtonGo");
		GameSession.Until(() => GameSession.AlertText() != null);
		GameSession.TapAlert();
		GameSession.Until(() => session.Server.Player.Cards.Count == cards + 2);
		// Two single draws at 5 each, so the total is gems - 10.
		Assert.Equal(gems - 10, session.Server.Player.FreeGem);
	}

	[Fact]
	public void ADrawIntoAFullBoxShowsTheCardKeptAsideAtTheAlertsSize()
	{
		// With CharaMax equal to the current count there is no free slot, which is the full-box
		// case the gachaResultTemp alert reports.
		session.Server.Player.CharaMax = session.Server.Player.Cards.Count;
		tapSingleDraw(session);
		GameSession.TapAlert();
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("gachaResultTemp"), 1200);

		Transform frame = GameSession.LastAlert().transform.Find("ImageBg/ImageFrame1").GetChild(0);
		Assert.Equal(Vector3.one, frame.localScale);
	}

	[Fact]
	public void TheCardListShowsTheCardsTheServerLists()
	{
		GameObject gacha = openGacha(session);
		GameSession.Tap(Page + "DoGachaImage/InfoImageBg/ButtonGo");
		GameSession.Until(() => gacha.GetComponentsInChildren<Transform>().Any(t => t.name.StartsWith("GachaInfoCharaBase")));

		Assert.Contains("getGachaCardList", session.Server.Commands);
		System.Collections.Generic.List<string> names = gacha.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("GachaInfoCharaBase")).Select(t => t.Find("Name").GetComponent<Text>().text).ToList();
		// The first gacha_detail row's gacha_do1_no is the gacha shown on the first page.
		int doNo = Convert.ToInt32(session.Server.Master.Rows("gacha_detail").First()["gacha_do1_no"]);	// the shipped gacha (the first page)
		System.Collections.IDictionary listed = (System.Collections.IDictionary)GameSession.Run(cb => GameRequest.Gacha.GetGachaCardList(doNo, cb)).Response["result"];
		// Flattens every entry's output_cards into card numbers and maps them to names through
		// Master, dropping numbers that have no entity.
		System.Collections.Generic.List<string> expected = listed.Values.Cast<System.Collections.IDictionary>().SelectMany(r => ((System.Collections.IList)r["output_cards"]).Cast<object>())
			.Select(n => Master.Instance.FindEntity<CardEntity>().Find(Convert.ToInt32(n))).Where(d => d != null).Select(d => d.Name).ToList();
		Assert.NotEmpty(expected);
		// Both sides are sorted, so the order on screen is ignored, but duplicate names must still
		// match in count.
		Assert.Equal(expected.OrderBy(n => n), names.OrderBy(n => n));
	}
}
