// Stand-in for the DNSound sound middleware (base class of SoundManager). No audio is played: the engine
// keeps in memory what the game asks of it (master/category/label/instance volumes, pauses, the playing
// instances and their handles) so every call returns the value the middleware would. Return codes follow
// the middleware: 0 = success, -1 = unknown handle or name. The system is ready at once (status 2) and
// tables load at once (no label waits).
using System.Collections.Generic;
using UnityEngine;

public class DNSound : MonoBehaviour
{
	public const int SYSTEM_READY = 2;
	public const int TABLE_DONE = 2;

	// マスタ: 0=BGM 1=SE 2=VOICE
	static readonly string[] masterNames = { "MASTER_BGM", "MASTER_SE", "MASTER_VOICE" };
	// カテゴリ: 0,1=BGM 2=SE 3=VOICE 4=ENV
	static readonly string[] categoryNames = { "CATE_BGM_A", "CATE_BGM_B", "CATE_SE", "CATE_VOICE", "CATE_ENV" };

	/// <summary>One playing sound.</summary>
	public class Instance
	{
		public int handle;
		public int labelId;
		public string labelName;
		public int category;
		public int volume;
		public bool paused;
	}

	static int[] masterVolume = { 100, 100, 100 };
	static bool[] masterPaused = new bool[3];
	static int[] categoryVolume = { 100, 100, 100, 100, 100 };
	static bool[] categoryPaused = new bool[5];
	static Dictionary<string, int> labelVolume = new Dictionary<string, int>();
	static Dictionary<string, bool> labelPaused = new Dictionary<string, bool>();
	static Dictionary<int, Instance> instances = new Dictionary<int, Instance>();
	static Dictionary<int, int> addTables = new Dictionary<int, int>();
	static Dictionary<int, int> updateTables = new Dictionary<int, int>();
	static int nextHandle = 1;
	static bool initialized;
	static bool loaded;
	static bool suspended;
	static string tablePath = string.Empty;
	static string fileNameList = string.Empty;

	/// <summary>Sounds playing now (for a run or a test to look at).</summary>
	public static List<Instance> Playing
	{
		get
		{
			return new List<Instance>(instances.Values);
		}
	}

	public static int InitSystemOption(int _option, string _tablePath, string _soundPath, string _rawPath)
	{
		tablePath = _tablePath;
		initialized = true;
		return 0;
	}

	public static int GetSystemStatus()
	{
		return SYSTEM_READY;
	}

	public static int GetCategoryNum()
	{
		return categoryNames.Length;
	}

	public static int GetCacheMemSize()
	{
		return 0;
	}

	// ---- テーブル ----

	public static void AddTable(int _id, string _fileName, string _path, int _loadId, bool _load)
	{
		addTables[_id] = TABLE_DONE;
	}

	public static int GetAddTableStatus(int _id)
	{
		int status;
		if (addTables.TryGetValue(_id, out status))
		{
			return status;
		}
		return -1;
	}

	public static void RemoveAddTable()
	{
		addTables.Clear();
	}

	public static void UpdateTable(string _path, int _id, bool _load)
	{
		tablePath = _path;
		updateTables[_id] = TABLE_DONE;
	}

	public static int GetUpdateTableStatus(int _id)
	{
		int status;
		if (updateTables.TryGetValue(_id, out status))
		{
			return status;
		}
		return -1;
	}

	public static void SetFileNameList(string _list)
	{
		fileNameList = _list;
	}

	public static void LoadAll()
	{
		loaded = true;
	}

	public static void UnloadAll()
	{
		instances.Clear();
		loaded = false;
	}

	public static int GetLoadWaitLabelNum()
	{
		return 0;
	}

	public static void Suspend()
	{
		suspended = true;
	}

	public static void Resume()
	{
		suspended = false;
	}

	// ---- 再生 ----

	static string labelKey(int _labelId)
	{
		return "#" + _labelId;
	}

	/// <summary>
	/// The table that tells a label's category is not shipped: names starting with BGM go to
	/// the first BGM category, VOICE to voice, ENV to environment, everything else (and every
	/// label id) to SE.
	/// </summary>
	static int categoryOf(string _labelName)
	{
		if (_labelName == null)
		{
			return 2;
		}
		string name = _labelName.ToUpperInvariant();
		if (name.StartsWith("BGM"))
		{
			return 0;
		}
		if (name.StartsWith("VOICE") || name.StartsWith("VO_"))
		{
			return 3;
		}
		if (name.StartsWith("ENV"))
		{
			return 4;
		}
		return 2;
	}

	static int start(int _labelId, string _labelName, int _volume)
	{
		Instance instance = new Instance();
		instance.handle = nextHandle++;
		instance.labelId = _labelId;
		instance.labelName = _labelName;
		instance.category = categoryOf(_labelName);
		instance.volume = Mathf.Clamp(_volume, 0, 100);
		instances[instance.handle] = instance;
		return instance.handle;
	}

	public static int Play(int _labelId, int _fadeTime, int _volume, bool _duckingTrigger, bool _resetPosition)
	{
		return start(_labelId, null, _volume);
	}

	public static int PlayWithName(string _labelName, int _fadeTime, int _volume, bool _duckingTrigger, bool _resetPosition)
	{
		if (string.IsNullOrEmpty(_labelName))
		{
			return -1;
		}
		return start(-1, _labelName, _volume);
	}

	public static int PlayOption(int _labelId, int _fadeTime, int _volume, int _pan, int _panTo, int _movePanTime, int _pitch, int _pitchTo, int _movePitchTime, bool _duckingTrigger, bool _resetPosition)
	{
		return start(_labelId, null, _volume);
	}

	public static int PlayOptionWithName(string _labelName, int _fadeTime, int _volume, int _pan, int _panTo, int _movePanTime, int _pitch, int _pitchTo, int _movePitchTime, bool _duckingTrigger, bool _resetPosition)
	{
		if (string.IsNullOrEmpty(_labelName))
		{
			return -1;
		}
		return start(-1, _labelName, _volume);
	}

	// ---- 停止 ----

	delegate bool Match(Instance _instance);

	static List<Instance> select(Match _match)
	{
		List<Instance> list = new List<Instance>();
		foreach (Instance instance in instances.Values)
		{
			if (_match(instance))
			{
				list.Add(instance);
			}
		}
		return list;
	}

	static int stop(List<Instance> _list)
	{
		foreach (Instance instance in _list)
		{
			instances.Remove(instance.handle);
		}
		return 0;
	}

	static int categoryIndex(string _name)
	{
		return System.Array.IndexOf(categoryNames, _name);
	}

	static int masterIndex(string _name)
	{
		return System.Array.IndexOf(masterNames, _name);
	}

	/// <summary>Masters: category 0 and 1 belong to BGM, 3 to voice, the others to SE.</summary>
	static int masterOf(int _category)
	{
		if (_category <= 1)
		{
			return 0;
		}
		if (_category == 3)
		{
			return 2;
		}
		return 1;
	}

	static bool labelIs(Instance _instance, int _labelId)
	{
		return _instance.labelName == null && _instance.labelId == _labelId;
	}

	public static int Stop(int _handle, int _fadeTime)
	{
		return instances.Remove(_handle) ? 0 : -1;
	}

	public static int StopLabel(int _labelId, int _fadeTime)
	{
		return stop(select(delegate (Instance i) { return labelIs(i, _labelId); }));
	}

	public static int StopLabelWithName(string _labelName, int _fadeTime)
	{
		return stop(select(delegate (Instance i) { return i.labelName == _labelName; }));
	}

	public static int StopCategory(int _category, int _fadeTime)
	{
		if (_category < 0 || _category >= categoryNames.Length)
		{
			return -1;
		}
		return stop(select(delegate (Instance i) { return i.category == _category; }));
	}

	public static int StopCategoryWithName(string _name, int _fadeTime)
	{
		return StopCategory(categoryIndex(_name), _fadeTime);
	}

	public static int StopMaster(int _master, int _fadeTime)
	{
		if (_master < 0 || _master >= masterNames.Length)
		{
			return -1;
		}
		return stop(select(delegate (Instance i) { return masterOf(i.category) == _master; }));
	}

	public static int StopMasterWithName(string _name, int _fadeTime)
	{
		return StopMaster(masterIndex(_name), _fadeTime);
	}

	public static int StopAll(int _fadeTime)
	{
		instances.Clear();
		return 0;
	}

	// ---- ポーズ ----

	static int pause(List<Instance> _list, bool _paused)
	{
		foreach (Instance instance in _list)
		{
			instance.paused = _paused;
		}
		return 0;
	}

	static int setPause(int _handle, bool _paused)
	{
		Instance instance;
		if (!instances.TryGetValue(_handle, out instance))
		{
			return -1;
		}
		instance.paused = _paused;
		return 0;
	}

	static int setLabelPause(string _key, bool _paused)
	{
		labelPaused[_key] = _paused;
		return 0;
	}

	static int setCategoryPause(int _category, bool _paused)
	{
		if (_category < 0 || _category >= categoryNames.Length)
		{
			return -1;
		}
		categoryPaused[_category] = _paused;
		return 0;
	}

	static int setMasterPause(int _master, bool _paused)
	{
		if (_master < 0 || _master >= masterNames.Length)
		{
			return -1;
		}
		masterPaused[_master] = _paused;
		return 0;
	}

	public static int OnPause(int _handle, int _fadeTime)
	{
		return setPause(_handle, true);
	}

	public static int OffPause(int _handle, int _fadeTime)
	{
		return setPause(_handle, false);
	}

	public static int OnPauseLabel(int _labelId, int _fadeTime)
	{
		return setLabelPause(labelKey(_labelId), true);
	}

	public static int OffPauseLabel(int _labelId, int _fadeTime)
	{
		return setLabelPause(labelKey(_labelId), false);
	}

	public static int OnPauseLabelWithName(string _labelName, int _fadeTime)
	{
		return setLabelPause(_labelName, true);
	}

	public static int OffPauseLabelWithName(string _labelName, int _fadeTime)
	{
		return setLabelPause(_labelName, false);
	}

	public static int OnPauseCategory(int _category, int _fadeTime)
	{
		return setCategoryPause(_category, true);
	}

	public static int OffPauseCategory(int _category, int _fadeTime)
	{
		return setCategoryPause(_category, false);
	}

	public static int OnPauseCategoryWithName(string _name, int _fadeTime)
	{
		return setCategoryPause(categoryIndex(_name), true);
	}

	public static int OffPauseCategoryWithName(string _name, int _fadeTime)
	{
		return setCategoryPause(categoryIndex(_name), false);
	}

	public static int OnPauseMaster(int _master, int _fadeTime)
	{
		return setMasterPause(_master, true);
	}

	public static int OffPauseMaster(int _master, int _fadeTime)
	{
		return setMasterPause(_master, false);
	}

	public static int OnPauseMasterWithName(string _name, int _fadeTime)
	{
		return setMasterPause(masterIndex(_name), true);
	}

	public static int OffPauseMasterWithName(string _name, int _fadeTime)
	{
		return setMasterPause(masterIndex(_name), false);
	}

	public static int OnPauseAll(int _fadeTime)
	{
		return pause(new List<Instance>(instances.Values), true);
	}

	public static int OffPauseAll(int _fadeTime)
	{
		return pause(new List<Instance>(instances.Values), false);
	}

	// ---- ボリューム ----

	public static int SetInstanceVolume(int _handle, int _volume, int _moveTime)
	{
		Instance instance;
		if (!instances.TryGetValue(_handle, out instance))
		{
			return -1;
		}
		instance.volume = Mathf.Clamp(_volume, 0, 100);
		return 0;
	}

	public static int SetLabelVolume(int _labelId, int _volume, int _moveTime)
	{
		labelVolume[labelKey(_labelId)] = Mathf.Clamp(_volume, 0, 100);
		return 0;
	}

	public static int SetLabelVolumeWithName(string _labelName, int _volume, int _moveTime)
	{
		if (string.IsNullOrEmpty(_labelName))
		{
			return -1;
		}
		labelVolume[_labelName] = Mathf.Clamp(_volume, 0, 100);
		return 0;
	}

	public static int GetLabelVolume(int _labelId)
	{
		int volume;
		if (labelVolume.TryGetValue(labelKey(_labelId), out volume))
		{
			return volume;
		}
		return 100;
	}

	public static int SetCategoryVolume(int _category, int _volume, int _moveTime)
	{
		if (_category < 0 || _category >= categoryNames.Length)
		{
			return -1;
		}
		categoryVolume[_category] = Mathf.Clamp(_volume, 0, 100);
		return 0;
	}

	public static int SetCategoryVolumeWithName(string _name, int _volume, int _moveTime)
	{
		return SetCategoryVolume(categoryIndex(_name), _volume, _moveTime);
	}

	public static int GetCategoryVolume(int _category)
	{
		if (_category < 0 || _category >= categoryNames.Length)
		{
			return 0;
		}
		return categoryVolume[_category];
	}

	public static int SetMasterVolume(int _master, int _volume, int _moveTime)
	{
		if (_master < 0 || _master >= masterNames.Length)
		{
			return -1;
		}
		masterVolume[_master] = Mathf.Clamp(_volume, 0, 100);
		return 0;
	}

	public static int SetMasterVolumeWithName(string _name, int _volume, int _moveTime)
	{
		return SetMasterVolume(masterIndex(_name), _volume, _moveTime);
	}

	/// <summary>Not in the middleware's API: the master volume as set, for a run or a test to look at.</summary>
	public static int GetMasterVolume(int _master)
	{
		if (_master < 0 || _master >= masterNames.Length)
		{
			return 0;
		}
		return masterVolume[_master];
	}
}
