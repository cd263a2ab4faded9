/*
 * Holds the player's mission list, parsed from a server result with normal, daily and event
 * arrays, and answers badge and reward questions from it. SetTable replaces the whole list and
 * then fires CacheUpdateCallback; MarkCurrentMissionAsOld records every current key as seen and
 * fires it too. makeList builds the reward lists for the receive request: it sorts completed
 * missions by subclass, and GetItemNo splits character rewards from item rewards by item number.
 * Seen keys survive SetTable, so a mission stays not-new across refreshes while its Key is
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// ミッションキャッシュ(Mission.GetMissionList / SetMissionReward の result.missions :
/// { normal:[...], daily:[...], event:[...] })
/// </summary>
public static class MissionCache
{
	public delegate void UpdateCacheDelegate();

	// キャッシュ更新時に呼ばれる
	public static UpdateCacheDelegate CacheUpdateCallback = () => { };

	/// <summary>
	/// Public and mutable; SetTable clears this same list in place, so anyone holding the reference
	/// sees the new contents.
	/// </summary>
	public static List<MissionClassBase> mMissionList = new List<MissionClassBase>();

	// 一覧で既に見たミッション
	private static HashSet<string> oldMissionKeys = new HashSet<string>();

	/// <summary>
	/// 一覧を置き換える
	/// </summary>
	public static void SetTable(Dictionary<string, object> json)
	{
		// Cleared before parsing, so a null json leaves an empty list and still fires the
		// callback.
		mMissionList.Clear();
		if (json != null)
		{
			foreach (Dictionary<string, object> item in getList(json, "normal"))
			{
				mMissionList.Add(MissionNormalClass.CreateFromJSON(item));
			}
			foreach (Dictionary<string, object> item in getList(json, "daily"))
			{
				mMissionList.Add(MissionDailyClass.CreateFromJSON(item));
			}
			foreach (Dictionary<string, object> item in getList(json, "event"))
			{
				mMissionList.Add(MissionEventClass.CreateFromJSON(item));
			}
		}
		// The field is public and may be set to null by callers, hence the check.
		if (CacheUpdateCallback != null)
		{
			CacheUpdateCallback();
		}
	}

	private static IList getList(Dictionary<string, object> json, string key)
	{
		// A missing key, a null value or a non-list value all give an empty list, so a result
		// without one of the kinds parses without error.
		if (json.ContainsKey(key) && json[key] is IList)
		{
			return (IList)json[key];
		}
		return new List<object>();
	}

	/// <summary>
	/// 達成済み(未受取)の数
	/// </summary>
	public static int GetAchieveCount()
	{
		// Only the Completed state counts; missions in progress or already received are excluded.
		return mMissionList.FindAll(mission => mission.IsCompleted).Count;
	}

	public static bool HasAchieve()
	{
		return GetAchieveCount() > 0;
	}

	/// <summary>
	/// キャラ以外の報酬の達成済みミッションがあるか
	/// </summary>
	public static bool HasNoCharaAchieve()
	{
		foreach (MissionClassBase mission in mMissionList)
		{
			if (!mission.IsCompleted)
			{
				continue;
			}
			bool isItem = false;
			int itemNo = 0;
			// A missing master or row leaves isItem false, so that mission is treated as a
			// character reward and ignored here.
			GetItemNo(mission, ref isItem, ref itemNo);
			if (isItem)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 報酬のアイテム番号。キャラ(2000000未満)なら _isCorrectItem は false
	/// </summary>
	public static void GetItemNo(MissionClassBase _mission, ref bool _isCorrectItem, ref int _itemNo)
	{
		_isCorrectItem = false;
		_itemNo = 0;
		EmissionItemEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>();
		EmissionItemDetail detail = entity != null ? entity.Find(_mission.EmissionItemNo) : null;
		if (detail == null)
		{
			return;
		}
		_itemNo = detail.ItemNo;
		// Threshold check: item number 1999999 counts as a character, 2000000 as an item.
		_isCorrectItem = _itemNo >= 2000000;
	}

	/// <summary>
	/// 新しいミッション(進行中で一覧をまだ見ていない)か
	/// </summary>
	public static bool IsNewMission(MissionClassBase _mission)
	{
		// Completed and received missions are never new, whatever the seen keys hold.
		return _mission.CurrentMissionState == MissionClassBase.MissionState.InProgress && !oldMissionKeys.Contains(_mission.Key);
	}

	public static bool HasNewMission()
	{
		return mMissionList.Exists(mission => IsNewMission(mission));
	}

	public static void MarkCurrentMissionAsOld()
	{
		foreach (MissionClassBase mission in mMissionList)
		{
			// The HashSet ignores keys already present, so repeated calls add nothing new.
			oldMissionKeys.Add(mission.Key);
		}
		if (CacheUpdateCallback != null)
		{
			CacheUpdateCallback();
		}
	}

	/// <summary>
	/// 達成済みミッション全ての受取リスト。キャラ報酬の数を _charaCount に足す
	/// </summary>
	public static void getAllMisisonNoList(out List<int> _normal, out List<Hashtable> _daily, out List<int> _event, ref int _charaCount)
	{
		// The caller's _charaCount is replaced by this call's count, not added to.
		int charaCount = 0;
		makeList(out _normal, out _daily, out _event, true, ref charaCount);
		_charaCount = charaCount;
	}

	/// <summary>
	/// キャラ報酬以外の達成済みミッションの受取リスト
	/// </summary>
	public static void getAllMisisonNoListExceptChara(out List<int> _normal, out List<Hashtable> _daily, out List<int> _event)
	{
		int charaCount = 0;
		// With _withChara false, character rewards are skipped, so this count stays 0 and is
		// dropped.
		makeList(out _normal, out _daily, out _event, false, ref charaCount);
	}

	private static void makeList(out List<int> _normal, out List<Hashtable> _daily, out List<int> _event, bool _withChara, ref int _charaCount)
	{
		_normal = new List<int>();
		_daily = new List<Hashtable>();
		_event = new List<int>();
		foreach (MissionClassBase mission in mMissionList)
		{
			if (!mission.IsCompleted)
			{
				continue;
			}
			bool isItem = false;
			int itemNo = 0;
			GetItemNo(mission, ref isItem, ref itemNo);
			// Non-item rewards are skipped when _withChara is false; otherwise their count is
			// added and they are still listed below.
			if (!isItem)
			{
				if (!_withChara)
				{
					continue;
				}
				// Example: two completed character missions with EmissionItemCnt 1 and 3 give a
				// count of 4.
				_charaCount += getEmissionItemCnt(mission);
			}
			if (mission is MissionNormalClass)
			{
				_normal.Add(mission.MissionNo);
			}
			else if (mission is MissionDailyClass)
			{
				// A daily entry carries missionNo with its dailyLimit, because the same number
				// repeats on different days.
				_daily.Add(((MissionDailyClass)mission).GetRequestDictionary());
			}
			else if (mission is MissionEventClass)
			{
				_event.Add(mission.MissionNo);
			}
		}
	}

	private static int getEmissionItemCnt(MissionClassBase _mission)
	{
		// Returns 0 when the mission has no master row.
		if (_mission is MissionNormalClass && ((MissionNormalClass)_mission).Detail != null)
		{
			return ((MissionNormalClass)_mission).Detail.EmissionItemCnt;
		}
		if (_mission is MissionDailyClass && ((MissionDailyClass)_mission).Detail != null)
		{
			return ((MissionDailyClass)_mission).Detail.EmissionItemCnt;
		}
		if (_mission is MissionEventClass && ((MissionEventClass)_mission).Detail != null)
		{
			return ((MissionEventClass)_mission).Detail.EmissionItemCnt;
		}
		return 0;
	}
}
