/*
 * Works out whether each episode location is Lock, Next, New or Default from master location data
 * and the quest cache, and can store per-area results in a static cache. CreateCache and
 * GetLocationStateList each call GetNextLocationNo(true) once and pass the result to
 * GetLocationState for every location whose LocationType is 1. While the cache is set,
 * GetLocationStateList copies from it; otherwise it queries master data for that area. A location
 * with no quest rows counts as unlocked; otherwise it is unlocked when any of its quests is open.
 */
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 拠点の解放状態を求めるクラス.
/// 拠点は、そこで遊ぶクエスト(QuestLocation)のどれかが解放済み(QuestCache にある)なら解放、
/// クエストの無い拠点は最初から解放とする.
/// 次に向かう拠点(Next)は、解放済みで一番新しいメインクエストがまだクリアされていない時、そのクエストの拠点.
/// 新しい拠点(New)は、解放済みでまだ遊んでいないクエストがある拠点.
/// FieldMap の間は CreateCache で作ったキャッシュ(エリアごとの状態)を使う.
/// </summary>
public static class FieldMapLocationInfo
{
	/// <summary>
	/// エピソードのある拠点の種類(LocationDetail.LocationType).
	/// </summary>
	private const int EpisodeLocationType = 1;

	/// <summary>
	/// Area number to (location number to state). Null means no cache, and GetLocationStateList
	/// then computes states live.
	/// </summary>
	private static Dictionary<int, Dictionary<int, LocationUnlockState>> cache = null;

	/// <summary>
	/// キャッシュを作る.
	/// </summary>
	public static void CreateCache()
	{
		// Cleared first, so if the location entity is missing and the method returns early,
		// readers compute live instead of using old states.
		cache = null;
		Dictionary<int, Dictionary<int, LocationUnlockState>> newCache = new Dictionary<int, Dictionary<int, LocationUnlockState>>();
		LocationEntity locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
		if (locationEntity == null)
		{
			return;
		}
		// Computed once for the whole loop rather than once per location.
		int latestLocationNo = GetNextLocationNo(true);
		foreach (LocationDetail detail in locationEntity.FindCollection("locationNo > 0"))
		{
			if (detail.LocationType != EpisodeLocationType)
			{
				continue;
			}
			Dictionary<int, LocationUnlockState> areaDic;
			if (!newCache.TryGetValue(detail.AreaNo, out areaDic))
			{
				areaDic = new Dictionary<int, LocationUnlockState>();
				newCache.Add(detail.AreaNo, areaDic);
			}
			// The indexer is used instead of Add, so a repeated location number in the same area
			// overwrites the earlier entry instead of throwing.
			areaDic[detail.LocationNo] = GetLocationState(detail.LocationNo, latestLocationNo);
		}
		// Assigned only after the loop finishes, so the cache is never seen half built.
		cache = newCache;
	}

	/// <summary>
	/// キャッシュを消す.
	/// </summary>
	public static void DeleteCache()
	{
		cache = null;
	}

	/// <summary>
	/// エリアにあるエピソードの拠点の状態(拠点番号→状態).
	/// </summary>
	public static Dictionary<int, LocationUnlockState> GetLocationStateList(int _areaNo)
	{
		// Always a new dictionary, so callers may change the result without touching the cache.
		Dictionary<int, LocationUnlockState> ret = new Dictionary<int, LocationUnlockState>();
		if (cache != null)
		{
			Dictionary<int, LocationUnlockState> areaDic;
			if (cache.TryGetValue(_areaNo, out areaDic))
			{
				foreach (KeyValuePair<int, LocationUnlockState> pair in areaDic)
				{
					ret.Add(pair.Key, pair.Value);
				}
			}
			// With a cache present, an area missing from it gives an empty result and does not
			// fall back to a live lookup.
			return ret;
		}

		LocationEntity locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
		if (locationEntity == null)
		{
			return ret;
		}
		int latestLocationNo = GetNextLocationNo(true);
		foreach (LocationDetail detail in locationEntity.FindCollection("areaNo == " + _areaNo))
		{
			if (detail.LocationType != EpisodeLocationType)
			{
				continue;
			}
			ret[detail.LocationNo] = GetLocationState(detail.LocationNo, latestLocationNo);
		}
		return ret;
	}

	/// <summary>
	/// 拠点の状態. _latestLocationNo は GetNextLocationNo(true) の値.
	/// </summary>
	public static LocationUnlockState GetLocationState(int _locationNo, int _latestLocationNo)
	{
		List<QuestLocationDetail> quests = getLocationQuests(_locationNo);
		// The lock test runs before the Next test, so a locked location is never reported as Next.
		if (!isUnlock(quests))
		{
			return LocationUnlockState.Lock;
		}
		// A value of 0 means there is no next location, so location 0 is not matched.
		if (_latestLocationNo > 0 && _locationNo == _latestLocationNo)
		{
			return LocationUnlockState.Next;
		}
		foreach (QuestLocationDetail quest in quests)
		{
			QuestClass questClass = QuestCache.Find(quest.QuestNo);
			// Quests that are missing from QuestCache are skipped. One quest with Play_Cnt 0 or
			// less is enough to make the location New.
			if (questClass != null && questClass.Play_Cnt <= 0)
			{
				return LocationUnlockState.New;
			}
		}
		return LocationUnlockState.Default;
	}

	/// <summary>
	/// 拠点が解放されているか.
	/// </summary>
	public static bool IsUnlock(int _locationNo)
	{
		return isUnlock(getLocationQuests(_locationNo));
	}

	/// <summary>
	/// 次に向かう拠点.
	/// _isNext が true の時は、解放済みで一番新しいメインクエストがクリア前ならその拠点、そうでなければ0.
	/// false の時は始めに立つ拠点として、その拠点が無ければ解放済みの最初のエピソードの拠点を返す.
	/// </summary>
	public static int GetNextLocationNo(bool _isNext)
	{
		int newestQuestNo = 0;
		// The newest main quest number comes back through the ref argument.
		bool isAllClear = QuestCache.IsMainAllClear(ref newestQuestNo);

		int locationNo = 0;
		if (newestQuestNo > 0)
		{
			QuestClass questClass = QuestCache.Find(newestQuestNo);
			bool isClear = (questClass != null && questClass.Complete_Flag == 1);
			// With _isNext true, a location is taken only when neither the quest nor all main
			// quests are cleared. With false, the newest quest's location is used whether it is
			// cleared or not.
			if (!_isNext || (!isAllClear && !isClear))
			{
				locationNo = getQuestLocationNo(newestQuestNo);
			}
		}
		// With _isNext true, even 0 is returned here. With false, the method goes on only when no
		// location was found.
		if (locationNo > 0 || _isNext)
		{
			return locationNo;
		}

		LocationEntity locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
		if (locationEntity == null)
		{
			return 0;
		}
		int firstLocationNo = 0;
		foreach (LocationDetail detail in locationEntity.FindCollection("locationNo > 0"))
		{
			if (detail.LocationType != EpisodeLocationType)
			{
				continue;
			}
			// Keeps the first episode location in collection order, which is returned when none is
			// unlocked.
			if (firstLocationNo == 0)
			{
				firstLocationNo = detail.LocationNo;
			}
			if (IsUnlock(detail.LocationNo))
			{
				return detail.LocationNo;
			}
		}
		return firstLocationNo;
	}

	private static int getQuestLocationNo(int _questNo)
	{
		QuestLocationEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>();
		if (entity == null)
		{
			return 0;
		}
		QuestLocationDetail detail = entity.Find(_questNo);
		return (detail != null) ? detail.LocationNo : 0;
	}

	private static List<QuestLocationDetail> getLocationQuests(int _locationNo)
	{
		QuestLocationEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>();
		if (entity == null)
		{
			return new List<QuestLocationDetail>();
		}
		return entity.FindCollection("locationNo == " + _locationNo);
	}

	private static bool isUnlock(List<QuestLocationDetail> _quests)
	{
		// No quest rows means the location is open from the start.
		if (_quests.Count <= 0)
		{
			return true;
		}
		foreach (QuestLocationDetail quest in _quests)
		{
			if (QuestCache.IsOpenQuest(quest.QuestNo))
			{
				return true;
			}
		}
		return false;
	}
}
