/*
 * Caches the player's owned items, read from server JSON, as a list of (itemNo, ItemClass) pairs.
 * SetTable replaces the whole list, Update merges counts in place, and Find searches the list in
 * order.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 所持アイテムキャッシュ(GetUserData の result.items : [{itemNo, itemCnt}])
/// </summary>
public static class ItemCache
{
	/// <summary>
	/// Update reuses an existing entry for a number already in the list, so each item number
	/// appears once.
	/// </summary>
	private static List<KeyValuePair<int, ItemClass>> items = new List<KeyValuePair<int, ItemClass>>();

	public static List<KeyValuePair<int, ItemClass>> Items
	{
		get { return items; }
	}

	/// <summary>
	/// 一覧を置き換える
	/// </summary>
	public static void SetTable(IList list)
	{
		items.Clear();
		Update(list);
	}

	/// <summary>
	/// 個数を更新する(無いアイテムは追加)
	/// </summary>
	public static void Update(IList list)
	{
		if (list == null)
		{
			return;
		}
		// Each element must be a Dictionary<string, object>, or the foreach cast throws.
		foreach (Dictionary<string, object> json in list)
		{
			int itemNo = JsonUtil.getIntValue(json, "itemNo");
			int itemCnt = JsonUtil.getIntValue(json, "itemCnt");
			ItemClass item = Find(itemNo);
			if (item == null)
			{
				items.Add(new KeyValuePair<int, ItemClass>(itemNo, new ItemClass(itemNo, itemCnt)));
			}
			else
			{
				// The count is overwritten, not added to: an owned count of 5 followed by an entry
				// of 3 leaves 3.
				item.ItemCnt = itemCnt;
			}
		}
	}

	public static ItemClass Find(int itemNo)
	{
		foreach (KeyValuePair<int, ItemClass> pair in items)
		{
			if (pair.Key == itemNo)
			{
				return pair.Value;
			}
		}
		return null;
	}

	public static void Clear()
	{
		items.Clear();
	}
}
