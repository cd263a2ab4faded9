/*
 * Tracks which areas and locations have already shown their unlock presentation, storing two
 * comma-separated ID lists in LocalCache. Every public query first calls load, which reads both
 * lists once per instance. If either key is missing, load seeds both lists from what is unlocked
 * now, so those count as already seen. Queries compare the non-Lock states from
 * FieldMapLocationInfo against these lists to find pending areas or locations. SetArea and
 * SetLocation append to the lists and save them.
 */
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 拠点・エリアの解放演出を済ませたかを覚えておくクラス(LocalCache に保存する).
/// 解放されていて演出をまだ見ていない拠点・エリアが、解放演出の対象になる.
/// 初めて使う時は、その時点で解放済みのものを見たことにする(最初からある拠点は演出しない).
/// </summary>
public class FieldMapUnlockCache : SingletonBehaviour<FieldMapUnlockCache>
{
	/// <summary>
	/// 保存キー.
	/// </summary>
	public static string SaveAreaKey = "FieldMapUnlockCacheArea";
	public static string SaveLocationKey = "FieldMapUnlockCacheLocation";

	/// <summary>
	/// 演出で移動する場所.
	/// </summary>
	public class EffectInfo
	{
		public int areaNo = 0;
		public int locationNo = 0;
		public int questNo = 0;

		public void Set(int _areaNo, int _locationNo, int _questNo)
		{
			areaNo = _areaNo;
			locationNo = _locationNo;
			questNo = _questNo;
		}

		public void Clear()
		{
			Set(0, 0, 0);
		}

		public bool Valid()
		{
			return (areaNo > 0 || locationNo > 0);
		}
	}

	/// <summary>
	/// 演出する拠点.
	/// </summary>
	public class UnlockDetail
	{
		public int areaNo = 0;
		public int locationNo = 0;
	}

	/// <summary>
	/// 演出するエリア(エリア番号→エリア番号).
	/// </summary>
	public class UnlockAreaInfo
	{
		public Dictionary<int, int> areaNoDic = new Dictionary<int, int>();
	}

	/// <summary>
	/// エリアで演出する拠点(拠点番号→拠点).
	/// </summary>
	public class UnlockLocationInfo
	{
		public Dictionary<int, UnlockDetail> UnlockDic = new Dictionary<int, UnlockDetail>();
	}

	/// <summary>
	/// The same instance is returned every time; callers change it with Set and Clear.
	/// </summary>
	private EffectInfo beforeEffectInfo = new EffectInfo();
	/// <summary>
	/// Null until load runs.
	/// </summary>
	private List<int> areaList = null;			// 演出済みのエリア
	private List<int> locationList = null;		// 演出済みの拠点

	/// <summary>
	/// 演出の前にいた場所.
	/// </summary>
	public EffectInfo BeforeEffectInfo
	{
		get { return beforeEffectInfo; }
	}

	private static List<int> loadList(string _key)
	{
		// A missing key returns null, and load then seeds both lists.
		object value = SingletonBehaviour<LocalCache>.Instance.Get(_key);
		if (value == null)
		{
			return null;
		}
		List<int> list = new List<int>();
		// The stored value is turned into a string and split on commas; pieces that do not parse
		// are dropped.
		foreach (string str in (value + string.Empty).Split(','))
		{
			int no;
			if (int.TryParse(str, out no))
			{
				list.Add(no);
			}
		}
		return list;
	}

	private static void saveList(string _key, List<int> _list)
	{
		// For example, [3, 5] is saved as "3,5".
		SingletonBehaviour<LocalCache>.Instance.Add(_key, string.Join(",", _list.ConvertAll(no => no.ToString()).ToArray()));
	}

	/// <summary>
	/// 解放済みの拠点(エリア番号→拠点のリスト).
	/// </summary>
	private static Dictionary<int, List<int>> getUnlockLocations()
	{
		Dictionary<int, List<int>> ret = new Dictionary<int, List<int>>();
		AreaEntity areaEntity = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>();
		if (areaEntity == null)
		{
			return ret;
		}
		// Every area gets an entry, even one with no unlocked locations. The states come from
		// FieldMapLocationInfo's cache when it exists.
		foreach (AreaDetail area in areaEntity.FindCollection("areaNo > 0"))
		{
			List<int> list = new List<int>();
			foreach (KeyValuePair<int, LocationUnlockState> pair in FieldMapLocationInfo.GetLocationStateList(area.AreaNo))
			{
				if (pair.Value != LocationUnlockState.Lock)
				{
					list.Add(pair.Key);
				}
			}
			ret[area.AreaNo] = list;
		}
		return ret;
	}

	/// <summary>
	/// 保存した演出済みの一覧を読む. 初めての時は今解放されているものを演出済みにする.
	/// </summary>
	private void load()
	{
		if (areaList != null && locationList != null)
		{
			return;
		}
		areaList = loadList(SaveAreaKey);
		locationList = loadList(SaveLocationKey);
		// Returns only when both keys were found. If either is missing, both lists are rebuilt and
		// overwritten.
		if (areaList != null && locationList != null)
		{
			return;
		}

		areaList = new List<int>();
		locationList = new List<int>();
		foreach (KeyValuePair<int, List<int>> pair in getUnlockLocations())
		{
			// An area counts as seen only if it has at least one unlocked location.
			if (pair.Value.Count > 0)
			{
				areaList.Add(pair.Key);
			}
			locationList.AddRange(pair.Value);
		}
		saveList(SaveAreaKey, areaList);
		saveList(SaveLocationKey, locationList);
	}

	/// <summary>
	/// 解放されて演出をまだしていないエリア(無ければnull).
	/// </summary>
	public UnlockAreaInfo GetUnlockAreaInfo()
	{
		load();
		UnlockAreaInfo info = null;
		foreach (KeyValuePair<int, List<int>> pair in getUnlockLocations())
		{
			// An area is pending when it has an unlocked location but is not in areaList.
			if (pair.Value.Count <= 0 || areaList.Contains(pair.Key))
			{
				continue;
			}
			if (info == null)
			{
				info = new UnlockAreaInfo();
			}
			info.areaNoDic[pair.Key] = pair.Key;
		}
		return info;
	}

	/// <summary>
	/// エリアで解放されて演出をまだしていない拠点(無ければnull).
	/// </summary>
	public UnlockLocationInfo GetUnlockLocationInfo(int _areaNo)
	{
		load();
		UnlockLocationInfo info = null;
		foreach (KeyValuePair<int, LocationUnlockState> pair in FieldMapLocationInfo.GetLocationStateList(_areaNo))
		{
			// Locked locations and locations already in locationList are skipped.
			if (pair.Value == LocationUnlockState.Lock || locationList.Contains(pair.Key))
			{
				continue;
			}
			if (info == null)
			{
				info = new UnlockLocationInfo();
			}
			UnlockDetail detail = new UnlockDetail();
			detail.areaNo = _areaNo;
			detail.locationNo = pair.Key;
			info.UnlockDic[pair.Key] = detail;
		}
		return info;
	}

	/// <summary>
	/// ほかのエリアにまだ演出していない拠点があれば、その場所(無ければnull).
	/// </summary>
	public EffectInfo GetMoveEffectInfo(int _areaNo)
	{
		load();
		foreach (KeyValuePair<int, List<int>> pair in getUnlockLocations())
		{
			// The current area is skipped. The first pending location found in another area is
			// returned, with questNo 0.
			if (pair.Key == _areaNo)
			{
				continue;
			}
			foreach (int locationNo in pair.Value)
			{
				if (locationList.Contains(locationNo))
				{
					continue;
				}
				EffectInfo info = new EffectInfo();
				info.Set(pair.Key, locationNo, 0);
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// エリアの演出を済ませた.
	/// </summary>
	public void SetArea(int _areaNo)
	{
		load();
		// No duplicates are added, and the list is saved only when it changes.
		if (!areaList.Contains(_areaNo))
		{
			areaList.Add(_areaNo);
			saveList(SaveAreaKey, areaList);
		}
	}

	/// <summary>
	/// 拠点の演出を済ませた.
	/// </summary>
	public void SetLocation(int _locationNo)
	{
		load();
		// As with areas, a repeated call changes nothing and does not save.
		if (!locationList.Contains(_locationNo))
		{
			locationList.Add(_locationNo);
			saveList(SaveLocationKey, locationList);
		}
	}
}
