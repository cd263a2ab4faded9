using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class ItemLibraryTests
{
	const int GrowthStone = 2000005;

	/// <summary>Opens the screen from the field map's menu.</summary>
	static GameObject fromMenu(string _scene)
	{
		GameSession.Tap("MOUI/MenuButton");
		GameSession.Tap("MOUI/Icons/" + _scene);
		EngineHost.Step(2);
		return GameSession.Scene(_scene);
	}

	[Fact]
	public void ItemListsTheHeldItemsOfTheChosenKindAndLeadsToAreaAbilities()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			fromMenu("Item");
			ItemSelect select = GameSession.Scene("Item").transform.Find("ItemSelect").GetComponent<ItemSelect>();
			Transform icons = GameSession.Scene("Item").transform.Find("ItemSelect/ImageBgMask/BgBase2/SelectBase/HelperListBase/ImageScrollView/ScrollRect/PanelBase");
			Func<List<string>> listed = () => { EngineHost.Step(40); List<string> names = new List<string>(); foreach (Transform icon in icons) names.Add(icon.GetComponent<ItemIcon>().itemName.text); return names; };

			// "すべて": the held items of the kinds the list shows, one of each tab's
			Assert.Equal(new List<string> { "Friend Point", "Stamina Drink", "Growth Stone" }, listed());
			Assert.Equal("5", icons.GetChild(2).GetComponent<ItemIcon>().cnt.text);
			Assert.False(select.NonItemTextImage.activeSelf);

			// each tab: "V進化" (emblems), "地区ボーナス" (fame points), "その他" (tickets)
			foreach (string[] tab in new[] { new[] { "EvolutionBtn", "Growth Stone" }, new[] { "AreaBonusBtn", "Friend Point" }, new[] { "AnotherBtn", "Stamina Drink" } })
			{
				GameSession.Tap("Item/ItemSelect/itemSelectButton");
				GameSession.Tap("Item/ItemSelect/ChangeScript/" + tab[0]);
				Assert.Equal(new List<string> { tab[1] }, listed());
			}
			Assert.Equal("その他", select.itemSelectText.text);

			GameSession.Tap("Item/ItemSelect/AreaLink");
			EngineHost.Step(2);
			Assert.Null(GameSession.Scene("Item"));
			Assert.NotNull(GameSession.Scene("AreaAbilityTop"));
		}
	}

	// the area-ability screen: an area chosen, its first (locked) ability tapped and its unlock confirmed
	[Fact]
	public void AnAreaAbilityIsUnlockedFromTheAreaAbilityScreen()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			fromMenu("AreaAbilityTop");
			AreaAbilityTop top = GameSession.Scene("AreaAbilityTop").GetComponent<AreaAbilityTop>();
			Assert.True(GameSession.Tap(top.SceneAreaSelect.GetComponent<AreaSelect>().areaButtons[0].gameObject));
			EngineHost.Step(2);
			AreaAbilitySelect select = top.SceneAreaAbilitySelect.GetComponent<AreaAbilitySelect>();
			AAIcon icon = select.AAMapObj.GetComponentsInChildren<AAIcon>().First(i => i.AreaAbilityDetail.AreaAbilityNo == 1);
			Assert.Equal(AAIcon.LockStatus.LOCK, icon.NowLockStatus);

			Assert.True(GameSession.Tap(icon.BtnLock.gameObject));
			EngineHost.Step(1);
			Assert.True(select.AAUnlockWindowObj.activeSelf);
			Assert.Equal("500", select.AAUnlockWindowScript.ZeniText.text);
			GameSession.Tap("AreaAbilityTop/AreaAbilitySelect/AAUnlockWindowObj/OkButton");
			GameSession.Until(() => !select.AAUnlockWindowObj.activeSelf);
			EngineHost.Step(2);

			Assert.Equal(4, session.Server.Player.Items[GrowthStone]);
			Assert.Equal(9500, session.Server.Player.Zeni);
			Assert.Contains(1L, AreaAbilityCache.Find(1).UnlockList.Cast<object>().Select(Convert.ToInt64));
			// unlocked: it can be set once the area has the fame points it costs
			Assert.Equal(AAIcon.LockStatus.OFF_NOTPOINT, icon.NowLockStatus);
		}
	}

	/// <summary>The album's shown frames: the text under each, in order.</summary>
	static List<string> album(Transform _panel)
	{
		List<string> labels = new List<string>();
		foreach (Transform frame in _panel)
		{
			if (frame.gameObject.activeSelf) labels.Add(frame.Find("TextLabel").GetComponent<Text>().text);
		}
		return labels;
	}

	[Fact]
	public void TheAlbumShowsEveryCharacterWithTheOnesObtainedAndFiltersByForce()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			Library library = fromMenu("Library").GetComponent<Library>();
			GameSession.Tap("Library/LibSelectObj/CardButton");
			LibCard card = library.LibCardObj.GetComponent<LibCard>();
			Transform panel = library.LibCardObj.transform.Find("PanelBase");
			GameSession.Until(() => album(panel).Count == 8);

			// the sub-info button: HP (max + limit break) under the characters obtained (cards 1 to 4), nothing under the others
			GameSession.Tap("Library/LibCardObj/SubSortButton");
			Assert.Equal(new List<string> { "3500", "3600", "3700", "3800", "", "", "", "" }, album(panel));

			// force 1 (cards 1 and 4) filtered out
			GameSession.Tap("Library/LibCardObj/SellSelectScript/Toggle0");
			EngineHost.Step(1);
			Assert.Equal(new List<string> { "3600", "3700", "", "", "", "" }, album(panel));
		}
	}
}
