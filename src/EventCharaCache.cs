/*
 * Holds the map's event items and event battles as two static lists of EventCharaInfo. Each setter
 * replaces a whole list from server JSON, and the area queries return new filtered lists that are
 * left unchanged by later sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マップのイベントキャラ一覧(GetUserData の result.eventItems / result.eventBattles :
/// [{uniqueKey, keyCode, areaNo, viewNo, startDate, endDate}])
/// </summary>
public static class EventCharaCache
{
	private static List<EventCharaInfo> itemList = new List<EventCharaInfo>();
	private static List<EventCharaInfo> battleList = new List<EventCharaInfo>();

	public static void SetItemList(IList list)
	{
		set(itemList, list);
	}

	public static void SetBattleList(IList list)
	{
		set(battleList, list);
	}

	public static List<EventCharaInfo> ItemList(int areaNo)
	{
		return itemList.FindAll(info => info.AreaNo == areaNo);
	}

	public static List<EventCharaInfo> BattleList(int areaNo)
	{
		return battleList.FindAll(info => info.AreaNo == areaNo);
	}

	private static void set(List<EventCharaInfo> target, IList list)
	{
		// The list is cleared first, so a null or empty input leaves the cache empty instead of
		// keeping the old entries.
		target.Clear();
		if (list == null)
		{
			return;
		}
		foreach (Dictionary<string, object> json in list)
		{
			EventCharaInfo info = new EventCharaInfo();
			info.UniquKey = JsonUtil.getStringValue(json, "uniqueKey");
			info.KeyCode = JsonUtil.getIntValue(json, "keyCode");
			info.AreaNo = JsonUtil.getIntValue(json, "areaNo");
			info.EventItemViewNo = JsonUtil.getIntValue(json, "viewNo");
			// DateTime.Parse throws on text it cannot read; entries added before that row stay in
			// the list.
			info.StartDate = DateTime.Parse(JsonUtil.getStringValue(json, "startDate"));
			info.EndDate = DateTime.Parse(JsonUtil.getStringValue(json, "endDate"));
			target.Add(info);
		}
	}
}
