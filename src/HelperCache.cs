/*
 * Holds the friend and helper entries in one static list. SetTable rebuilds the list wholesale,
 * and the other methods look up and count entries.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ヘルパー(フレンド)キャッシュ(GetUserData の result.helpers)
/// </summary>
public static class HelperCache
{
	private static List<HelperClass> helpers = new List<HelperClass>();

	/// <summary>
	/// 一覧を置き換える
	/// </summary>
	public static void SetTable(IList list)
	{
		helpers.Clear();
		if (list == null)
		{
			return;
		}
		// Each entry must be a Dictionary<string, object>; the foreach cast throws on anything
		// else.
		foreach (Dictionary<string, object> json in list)
		{
			helpers.Add(HelperClass.CreateFromJSON(json));
		}
	}

	public static List<HelperClass> GetAll()
	{
		// Returns the live list, so any changes the caller makes alter the cache.
		return helpers;
	}

	public static HelperClass Find(string friendCode)
	{
		// Returns the first helper with that code, or null if none matches.
		return helpers.Find(helper => helper.FriendCode == friendCode);
	}

	/// <summary>
	/// フレンド数(キャンペーンフレンドは数えない)
	/// </summary>
	public static string GetFriendCnt()
	{
		int count = 0;
		foreach (HelperClass helper in helpers)
		{
			if (helper.FriendStatus == FRIEND_STATUS.FRIEND && !helper.IsCampaignFriend())
			{
				count++;
			}
		}
		return count.ToString();
	}

	public static void Clear()
	{
		helpers.Clear();
	}
}
