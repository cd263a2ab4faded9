using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static facade over DNSound: nearly every member is static, so volumes, the status machine and
/// the label and category lists are shared by all instances and all callers.
/// </summary>
public class SoundManager : DNSound
{
	/// <summary>
	/// Table ID used both to add the external table and to poll its progress in Update; the two
	/// uses must stay equal.
	/// </summary>
	const int addTableId = 1;
	const int addTableLoadId = 1;

	// 音情報
	public static List<SoundLabelInfo> labelInfoList;

	// ステータス
	public enum Status
	{
		InitSound,
		InitWait,
		AddTableStart,
		AddTableWait,
		LoadStart,
		LoadWait,
		StatusWait
	}
	/// <summary>
	/// Drives the Update state machine; Awake sets it to InitSound, so the first Update calls
	/// audioInit again before waiting on the engine.
	/// </summary>
	private static Status status;

	// ボリューム
	public static int MasterVolume;
	private static int bgmVolume;
	private static int seVolume;

	// カテゴリステータスリスト
	public static List<int> CategoryStatusList;


	/**
	 *デバック用、ログ
	 */ 
	private static string logs = string.Empty;


	//============================================
	//パス
	private static string audioPath = "Audio";
	//============================================
	public static string AudioPath
	{
		get
		{
			return audioPath;
		}

		set
		{
			audioPath = value;
		}
	}

	public static string AudioAssetsPath
	{
	get
		{
			// Built from Platform.AssetPath plus the current audioPath, so changing AudioPath
			// changes every path handed to InitSystemOption afterwards.
			string str = Platform.AssetPath + "/" + audioPath;
			return str;
		}
	}

	public static string AudioTemporaryPath
	{
	get
		{
			string str = Platform.TemporaryPath + "/" + audioPath;
			return str;
		}
	}

	/// <summary>
	/// 現在の状態を取得する
	/// </summary>
	/// <returns>状態</returns>
	public static Status GetCurrentStatus()
	{
		return status;
	}
	


	/// <summary>
	/// 現在キャッシュされているメモリ容量を取得する
	/// </summary>
	/// <returns>AudioCache内のメモリ使用量(Byte)</returns>
	new public int GetCacheMemSize()
	{
		return DNSound.GetCacheMemSize();
	}



	// -------------------------------------------------------------
	// Unityイベント
	// -------------------------------------------------------------

	/// <summary>
	/// 起動時初期化処理
	/// </summary>
	private void Awake()
	{
		init();
	}

	/// <summary>
	/// 静的イニシャライザ
	/// </summary>
	private void init()
	{
		status = Status.InitSound;
		audioInit();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public static void audioInit()
	{
		// Called twice at startup (Awake, then Update's InitSound case), so every step here
		// reruns, including reloading volumes and rebuilding both lists.
		status = Status.InitSound;

		//既定値
		MasterVolume = 100;

		int ret = 0;
		// Each platform gets its own sound table and format folder: the Windows and Android
		// branches use a_sound.sdt with ogg, iPhone uses i_sound.sdt with m4a. The last argument
		// is the raw-file folder without asset bundles and the temporary path with them.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			if (ApplicationInfomation.Instance.Environment.UseAssetBundle == false)
			{
				ret = DNSound.InitSystemOption(0, AudioAssetsPath + "/a_sound.sdt", AudioAssetsPath + "/ogg/", Platform.AssetPath + "/RawFile/" + audioPath + "/ogg/");
			}
			else
			{
				ret = DNSound.InitSystemOption(0, AudioAssetsPath + "/a_sound.sdt", AudioAssetsPath + "/ogg/", AudioTemporaryPath + "/");
			}
			Debug.Log("!!!! init win, system ret:" + ret);
		}else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (ApplicationInfomation.Instance.Environment.UseAssetBundle == false)
			{
				ret = DNSound.InitSystemOption(0, AudioAssetsPath + "/i_sound.sdt", AudioAssetsPath + "/m4a/", Platform.AssetPath + "/RawFile/" + audioPath + "/m4a/");
			}
			else
			{
				ret = DNSound.InitSystemOption(0, AudioAssetsPath + "/i_sound.sdt", AudioAssetsPath + "/m4a/", AudioTemporaryPath + "/");
			}
			Debug.Log("!!!! init ios, system ret:" + ret);
		}else if(Application.platform == RuntimePlatform.Android)
		{
			if (ApplicationInfomation.Instance.Environment.UseAssetBundle == false)
			{
				// Android passes paths relative to audioPath rather than AudioAssetsPath, unlike
				// the Windows and iPhone branches.
				ret = DNSound.InitSystemOption(0, audioPath + "/a_sound.sdt", audioPath + "/ogg/", Platform.AssetPath + "/RawFile/" + audioPath + "/ogg/");
			}
			else
			{
				ret = DNSound.InitSystemOption(0, audioPath + "/a_sound.sdt", audioPath + "/ogg/", AudioTemporaryPath + "/");
			}
			Debug.Log("!!!! init android, system ret:" + ret);
		}
		else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			// On macOS the engine is not started and status jumps to StatusWait, but Update's
			// InitSound case still runs first and sets InitWait.
			status = Status.StatusWait;
		}

		// A new list is made on every call, so labels recorded by earlier PlayOption calls are
		// dropped on reinit.
		labelInfoList = new List<SoundLabelInfo>();


		// A missing saved setting leaves the volume at 100; a stored value that is not an integer
		// makes int.Parse throw and stops the rest of init.
		object w = LocalCache.Instance.Get("AppSet_BGMVolume");
		bgmVolume = 100;
		if(w != null)
		{
			bgmVolume = int.Parse(w + "");
		}

		//音量を更新
		SetMasterVolume(0,bgmVolume,0);

		object s = LocalCache.Instance.Get("AppSet_SEVolume");
		seVolume = 100;
		if(s != null)
		{
			seVolume = int.Parse(s + "");
		}

		//音量を更新
		SetMasterVolume(1,seVolume,0);
		SetMasterVolume(2,seVolume,0);

		DebugViewer.Log(DNSound.GetCategoryNum());
	
		// One flag per engine category, all starting at 0 (not paused); the Stop, OnPause and
		// OffPause category methods index into this list.
		CategoryStatusList = new List<int>();
		for(int i=0;i<DNSound.GetCategoryNum();i++)
		{
			CategoryStatusList.Add(0);
		}
		
	}
	
	/// <summary>
	/// ポーズデリゲート
	/// </summary>
	/// <param name="paused">True=アプリ一時停止</param>
	private void OnApplicationPause(bool paused)
	{
		// All three masters are muted before Suspend, and restored only after Resume, using 100 ms
		// fades back to the cached bgmVolume and seVolume.
		if(paused) {
			//ミュート
			SetMasterVolume(0,0,0);
			SetMasterVolume(1,0,0);
			SetMasterVolume(2,0,0);
			DNSound.Suspend();
		} else {
			DNSound.Resume();
			//再生
			SetMasterVolume(0,bgmVolume,100);
			SetMasterVolume(1,seVolume,100);
			SetMasterVolume(2,seVolume,100);
		}
	}
	
	/// <summary>
	/// アプリケーションフォーカス
	/// </summary>
	/// <param name="focus">フォーカス判定</param>
	void OnApplicationFocus(bool focus)
	{
	}

	void Update()
	{
		// Update moves only forward: InitSound, then InitWait, then LoadStart, LoadWait and
		// finally StatusWait. AddTableStart is never entered from this switch.
		switch (status)
		{
			// 準備中
			case Status.InitSound:
				Debug.Log("(0)  Init Sound");
				audioInit();
				status = Status.InitWait;
				break;
			// 待ち
			case Status.InitWait:
				Debug.Log("(1)  Init Sound wait");
				int sound_ret = DNSound.GetSystemStatus ();
				// An engine status of 2 means ready and moves on to loading. 1000 parks the
				// machine in StatusWait with an error; any other value keeps polling every frame.
				if (sound_ret == 2)
				{
					status = Status.LoadStart;
				}
				// Error
				// DNSound.GetSystemStatus ()の戻り値が1000だとエラー
				if (sound_ret == 1000)
				{
					Debug.LogError ("DNSound Init Error.");
					status = Status.StatusWait;
				}
				break;
			case Status.AddTableStart:
				Debug.Log("(2)  AddTable Start");
				addAudioTable();
				status = Status.AddTableWait;
				break;
			case Status.AddTableWait:
				Debug.Log("(3)  AddTable Start");
				// Leaves AddTableWait as soon as the add-table status is anything other than 1,
				// which includes error values.
				if (DNSound.GetAddTableStatus (addTableId) != 1)
				{
					status = Status.LoadStart;
				}
				break;
			case Status.LoadStart:
				Debug.Log("(4)  Load Start");
				DNSound.LoadAll ();
				status = Status.LoadWait;
				break;
			case Status.LoadWait:
				Debug.Log("(5)  Load Wait");
				// Loading counts as finished once no labels remain waiting.
				if(DNSound.GetLoadWaitLabelNum() == 0)
				{
					Debug.Log("(6)  Load Finish");
					status = Status.StatusWait;
				}

				break;
			default:
			    break;
		}
	}

	/// <summary>
	/// 外部音源テーブルの追加
	/// </summary>
	private void addAudioTable()
	{
		string path = string.Empty;
		string filename = string.Empty;
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			// Windows and iPhone read the extra table from temporaryCachePath, while Android reads
			// it from persistentDataPath. On any other platform path and filename stay empty.
			path = Application.temporaryCachePath + "/";
			filename = path + "a_sound.sdt";
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			path = Application.temporaryCachePath + "/";
			filename = path + "i_sound.sdt";
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			path = Application.persistentDataPath + "/";
			filename = path + "a_sound.sdt";
		}
		DNSound.AddTable (addTableId, filename, path, addTableLoadId, true);
	}

	// -------------------------------------------------------------
	// サウンド再生・停止関係
	// -------------------------------------------------------------

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="duckingTrigger">	ダッキング発動	</param>
	/// <param name="resetPosition">	再生位置リセット</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int Play(int labelId, int fadeTime = -1, int volume = 100, bool duckingTrigger = false, bool resetPosition = false)
	{
		bool randomPitch = IsRandomPitchLabel(labelId);
		bool randomVolume = IsRandomVolumeLabel(labelId);

		// Labels listed in the random volume enum ignore the caller's volume and get a value in
		// 0..99, since the integer Random.Range excludes its maximum.
		if (randomPitch || randomVolume)
		{
			SoundLabelInfo labelInfo = new SoundLabelInfo();
			labelInfo.fadeTime = fadeTime;
			labelInfo.volume = volume;

			if (randomPitch)
			{
				// Random pitch lies in -1200..1199, a tenth of the documented ±12000 range.
				labelInfo.pitch = UnityEngine.Random.Range(-1200, 1200);
				labelInfo.pitchTo = UnityEngine.Random.Range(-1200, 1200);
			}

			if (randomVolume)
			{
				labelInfo.volume = UnityEngine.Random.Range(0, 100);
				labelInfo.volumeTo = UnityEngine.Random.Range(0, 100);
			}

			// Only this path records the play in labelInfoList, through the ref overload of
			// PlayOption.
			return PlayOption(labelId, ref labelInfo, duckingTrigger, resetPosition);
		}

		int instanceId = DNSound.Play(labelId, fadeTime, volume, duckingTrigger, resetPosition);

		return instanceId;
	}

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="labelName">	ラベル名		</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="duckingTrigger">	ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット</param>
	/// <returns>	:再生開始したインスタンスのユニークＩＤ	</returns>
	public static int Play(string labelName, int fadeTime= -1, int volume=100, bool duckingTrigger=false, bool resetPosition=false)
	{
		int instanceId = DNSound.PlayWithName(labelName,fadeTime,volume,duckingTrigger,resetPosition);

		return instanceId;
	}

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="pan">	パン(-100～100)		</param>
	/// <param name="panTo">	移動先パン(-100～100)	</param>
	/// <param name="movePanTime">	パン移動時間(ms)		</param>
	/// <param name="pitch">	ピッチ(-12000～12000)	</param>
	/// <param name="pitchTo">	移動先ピッチ(-12000～12000)	</param>
	/// <param name="movePitchTime">ピッチ移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット</param>
	/// <returns>	:再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayOption(int labelId,int fadeTime=-1,int volume=100,int pan=0,int panTo=0,int movePanTime=0,int pitch=0,int pitchTo=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		return DNSound.PlayOption (labelId, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="labelName">	ラベル名		</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="pan">	パン(-100～100)		</param>
	/// <param name="panTo">	移動先パン(-100～100)	</param>
	/// <param name="movePanTime">	パン移動時間(ms)		</param>
	/// <param name="pitch">	ピッチ(-12000～12000)	</param>
	/// <param name="pitchTo">	移動先ピッチ(-12000～12000)	</param>
	/// <param name="movePitchTime">ピッチ移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット</param>
	/// <returns>	:再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayOption(string labelName,int fadeTime=-1,int volume=100,int pan=0,int panTo=0,int movePanTime=0,int pitch=0,int pitchTo=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		return DNSound.PlayOptionWithName (labelName, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="labelInfo">情報構造体		</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット</param>
	/// <returns>	:再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayOption(int labelId,ref SoundLabelInfo labelInfo,bool duckingTrigger=false,bool resetPosition=false)
	{
		// Writes the instance ID back into the caller's object before storing it in the list; the
		// caller and the list share the same object.
		labelInfo.instance_id = DNSound.PlayOption(labelId,labelInfo.fadeTime,labelInfo.volume,labelInfo.pan,labelInfo.panTo,labelInfo.movePanTime,labelInfo.pitch,labelInfo.pitchTo,labelInfo.movePitchTime,duckingTrigger,resetPosition);
		AddLabelList(labelInfo);
		return labelInfo.instance_id;
	}

	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="minVolume">ボリューム(0～100)の最小値	</param>
	/// <param name="maxVolume">ボリューム(0～100)の最大値	</param>
	/// <param name="minPan">panの最小値(-100～100)		</param>
	/// <param name="maxPan">panの最大値(-100～100)		</param>
	/// <param name="minPanTo">移動先Panの最小値(-100～100)	</param>
	/// <param name="maxPanTo">移動先Panの最大値(-100～100)</param>
	/// <param name="minPitch">ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitch">ピッチの最大値(-12000～12000)	</param>
	/// <param name="minPitchTo">移動先ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitchTo">移動先ピッチの最大値(-12000～12000)	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="movePanTime">pan移動時間(ms)			</param>
	/// <param name="movePitchTime">pitch移動時間(ms)		</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandom(int labelId,int minVolume=0,int maxVolume=100,int minPan=-100,int maxPan=100,int minPanTo=-100,int maxPanTo=100,int minPitch=-1200,int maxPitch=1200,int minPitchTo=-1200,int maxPitchTo=1200,int fadeTime=-1,int movePanTime=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		// Integer Random.Range excludes the maximum, so with maxVolume=100 the result is 0..99,
		// and with minVolume equal to maxVolume the result is that value.
		int volume = UnityEngine.Random.Range(minVolume,maxVolume);
		int pan = UnityEngine.Random.Range(minPan,maxPan);
		int panTo = UnityEngine.Random.Range(minPanTo,maxPanTo);
		int pitch = UnityEngine.Random.Range(minPitch,maxPitch);
		int pitchTo = UnityEngine.Random.Range(minPitchTo,maxPitchTo);

		return DNSound.PlayOption (labelId, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelName">	ラベル名			</param>
	/// <param name="minVolume">ボリューム(0～100)の最小値	</param>
	/// <param name="maxVolume">ボリューム(0～100)の最大値	</param>
	/// <param name="minPan">panの最小値(-100～100)		</param>
	/// <param name="maxPan">panの最大値(-100～100)		</param>
	/// <param name="minPanTo">移動先Panの最小値(-100～100)	</param>
	/// <param name="maxPanTo">移動先Panの最大値(-100～100)</param>
	/// <param name="minPitch">ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitch">ピッチの最大値(-12000～12000)	</param>
	/// <param name="minPitchTo">移動先ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitchTo">移動先ピッチの最大値(-12000～12000)	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="movePanTime">pan移動時間(ms)			</param>
	/// <param name="movePitchTime">pitch移動時間(ms)		</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandom(string labelName,int minVolume=0,int maxVolume=100,int minPan=-100,int maxPan=100,int minPanTo=-100,int maxPanTo=100,int minPitch=-1200,int maxPitch=1200,int minPitchTo=-1200,int maxPitchTo=1200,int fadeTime=-1,int movePanTime=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int volume = UnityEngine.Random.Range(minVolume,maxVolume);
		int pan = UnityEngine.Random.Range(minPan,maxPan);
		int panTo = UnityEngine.Random.Range(minPanTo,maxPanTo);
		int pitch = UnityEngine.Random.Range(minPitch,maxPitch);
		int pitchTo = UnityEngine.Random.Range(minPitchTo,maxPitchTo);

		return DNSound.PlayOptionWithName (labelName, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}
	
	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="minVolume">ボリューム(0～100)の最小値	</param>
	/// <param name="maxVolume">ボリューム(0～100)の最大値	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <param name="pan">pan(-100～100)		</param>
	/// <param name="panTo">移動先Pan(-100～100)	</param>
	/// <param name="movePanTime">pan移動時間(ms)	</param>
	/// <param name="pitch">pitch(-12000～12000)	</param>
	/// <param name="pitchTo">移動先pitch(-12000～12000)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomVolume(int labelId,int minVolume=0,int maxVolume=100,int fadeTime=-1,int pan=0,int panTo=0,int movePanTime=0,int pitch=0,int pitchTo=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int volume = UnityEngine.Random.Range(minVolume,maxVolume);
		return DNSound.PlayOption (labelId, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelName">	ラベル名			</param>
	/// <param name="minVolume">ボリューム(0～100)の最小値	</param>
	/// <param name="maxVolume">ボリューム(0～100)の最大値	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <param name="pan">pan(-100～100)		</param>
	/// <param name="panTo">移動先Pan(-100～100)	</param>
	/// <param name="movePanTime">pan移動時間(ms)	</param>
	/// <param name="pitch">pitch(-12000～12000)	</param>
	/// <param name="pitchTo">移動先pitch(-12000～12000)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomVolume(string labelName,int minVolume=0,int maxVolume=100,int fadeTime=-1,int pan=0,int panTo=0,int movePanTime=0,int pitch=0,int pitchTo=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int volume = UnityEngine.Random.Range(minVolume,maxVolume);
		return DNSound.PlayOptionWithName (labelName, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}
	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="minPan">panの最小値(-100～100)			</param>
	/// <param name="maxPan">panの最大値(-100～100)		</param>
	/// <param name="minPanTo">移動先Panの最小値(-100～100)	</param>
	/// <param name="maxPanTo">移動先Panの最大値(-100～100)</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="movePanTime">pan移動時間(ms)	</param>
	/// <param name="pitch">pitch(-12000～12000)	</param>
	/// <param name="pitchTo">移動先pitch(-12000～12000)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomPan(int labelId,int minPan=-100,int maxPan=100,int minPanTo=-100,int maxPanTo=100,int fadeTime=-1,int volume=100,int movePanTime=0,int pitch=0,int pitchTo=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int pan = UnityEngine.Random.Range(minPan,maxPan);
		int panTo = UnityEngine.Random.Range(minPanTo,maxPanTo);
		return DNSound.PlayOption (labelId, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}
	
	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelName">	ラベル名			</param>
	/// <param name="minPan">panの最小値(-100～100)			</param>
	/// <param name="maxPan">panの最大値(-100～100)		</param>
	/// <param name="minPanTo">移動先Panの最小値(-100～100)	</param>
	/// <param name="maxPanTo">移動先Panの最大値(-100～100)</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="movePanTime">pan移動時間(ms)	</param>
	/// <param name="pitch">pitch(-12000～12000)	</param>
	/// <param name="pitchTo">移動先pitch(-12000～12000)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomPan(string labelName, int minPan = -100, int maxPan = 100, int minPanTo = -100, int maxPanTo = 100, int fadeTime = -1, int volume = 100, int movePanTime = 0, int pitch = 0, int pitchTo = 0, int movePitchTime = 0, bool duckingTrigger = false, bool resetPosition = false)
	{

		int pan = UnityEngine.Random.Range (minPan, maxPan);
		int panTo = UnityEngine.Random.Range (minPanTo, maxPanTo);
		return DNSound.PlayOptionWithName (labelName, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <param name="minPitch">ピッチ(-12000～12000)の最小値	</param>
	/// <param name="maxPitch">ピッチ(-12000～12000)の最大値	</param>
	/// <param name="minPitchTo">移動先ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitchTo">移動先ピッチの最大値(-12000～12000)	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="pan">Pan(-100～100)		</param>
	/// <param name="panTo">移動先Pan(-100～100)	</param>
	/// <param name="movePanTime">Pan移動時間(ms)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomPitch(int labelId,int minPitch=-1200,int maxPitch=1200,int minPitchTo=-1200,int maxPitchTo=1200,int fadeTime=-1,int volume=100,int pan=0,int panTo=0,int movePanTime=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int pitch = UnityEngine.Random.Range(minPitch,maxPitch);
		int pitchTo = UnityEngine.Random.Range(minPitchTo,maxPitchTo);
		return DNSound.PlayOption (labelId, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}

	/// <summary>
	/// サウンドを再生する（ランダム値を指定できる）
	/// </summary>
	/// <param name="labelName">	ラベル名			</param>
	/// <param name="minPitch">ピッチ(-12000～12000)の最小値	</param>
	/// <param name="maxPitch">ピッチ(-12000～12000)の最大値	</param>
	/// <param name="minPitchTo">移動先ピッチの最小値(-12000～12000)	</param>
	/// <param name="maxPitchTo">移動先ピッチの最大値(-12000～12000)	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <param name="volume">	ボリューム(0～100)	</param>
	/// <param name="pan">Pan(-100～100)		</param>
	/// <param name="panTo">移動先Pan(-100～100)	</param>
	/// <param name="movePanTime">Pan移動時間(ms)	</param>
	/// <param name="movePitchTime">pitch移動時間(ms)</param>
	/// <param name="duckingTrigger">ダッキング発動	</param>
	/// <param name="resetPosition">再生位置リセット	</param>
	/// <returns>	：再生開始したインスタンスのユニークＩＤ	</returns>
	public static int PlayRandomPitch(string labelName,int minPitch=-1200,int maxPitch=1200,int minPitchTo=-1200,int maxPitchTo=1200,int fadeTime=-1,int volume=100,int pan=0,int panTo=0,int movePanTime=0,int movePitchTime=0,bool duckingTrigger=false,bool resetPosition=false)
	{
		int pitch = UnityEngine.Random.Range(minPitch,maxPitch);
		int pitchTo = UnityEngine.Random.Range(minPitchTo,maxPitchTo);
		return DNSound.PlayOptionWithName (labelName, fadeTime, volume, pan, panTo, movePanTime, pitch, pitchTo, movePitchTime, duckingTrigger, resetPosition);
	}
	
	/// <summary>
	/// 指定されたサウンドラベルがランダムピッチ可能か判定する
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <returns>	:true ランダムピッチ可能	</returns>
	public static bool IsRandomPitchLabel(int labelId)
	{
		// Zero and negative IDs never count as random labels. Otherwise the check is a plain match
		// against the values defined in the enum.
		if (0 >= labelId)
		{
			return false;
		}

		//Enumをチェック
		if (Enum.IsDefined(typeof (SoundDefine.RandomPitchLabel), labelId))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 指定されたサウンドラベルがランダムピッチ可能か判定する
	/// </summary>
	/// <param name="labelName">ラベル名			</param>
	/// <returns>	：true ランダムピッチ可能	</returns>
	public static bool IsRandomPitchLabel(string labelName)
	{
		// A label name never counts as random pitch.
		return false;
	}

	/// <summary>
	/// 指定されたサウンドラベルがランダムボリューム可能か判定する
	/// </summary>
	/// <param name="labelId">	ラベルID			</param>
	/// <returns>	：true ランダムボリューム可能	</returns>
	public static bool IsRandomVolumeLabel(int labelId)
	{
		if (0 >= labelId)
		{
			return false;
		}

		//Enumをチェック
		if (Enum.IsDefined(typeof (SoundDefine.RandomVolumeLabel), labelId))
		{
			return true;
		}
		
		return false;
	}

	//============================================
	//サウンドを停止する
	//============================================
	/// <summary>
	/// サウンドを停止する
	/// </summary>
	/// <param name="instanceId">停止インスタンスの  ユニークＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int Stop(int instanceId,int fadeTime = -1)
	{
		int ret = DNSound.Stop (instanceId, fadeTime);
		return ret;
	}

	/// <summary>
	///サウンドを停止する
	/// </summary>
	/// <param name="labelId">停止インスタンスのラベルＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopLabel(int labelId,int fadeTime)
	{
		int ret = DNSound.StopLabel (labelId,fadeTime);
		return ret;
	}

	/// <summary>
	///サウンドを停止する
	/// </summary>
	/// <param name="labelName">停止インスタンスのラベル名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopLabelWithName(string labelName,int fadeTime)
	{
		int ret = DNSound.StopLabelWithName(labelName,fadeTime);
		return ret;
	}
	
	/// <summary>
	/// カテゴリを停止する
	/// </summary>
	/// <param name="categoryId">	カテゴリＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)    </param>
	/// <returns> Successの場合は 0</returns>
	public static int StopCategory(int categoryId,int fadeTime)
	{
		// A category marked paused is stopped too; it stays paused (only OffPauseCategory resumes it).
		int ret = DNSound.StopCategory(categoryId,fadeTime);
		return ret;
	}


	/// <summary>
	/// カテゴリを停止する
	/// </summary>
	/// <param name="categoryName">停止インスタンスのカテゴリ名</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopCategoryWithName(string categoryName,int fadeTime = -1)
	{
		int ret = DNSound.StopCategoryWithName(categoryName,fadeTime);
		return ret;
	}


	/// <summary>
	/// マスターを停止する
	/// </summary>
	/// <param name="masterId">停止マスタＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopMaster(int masterId,int fadeTime)
	{
		int ret = DNSound.StopMaster(masterId,fadeTime);
		return ret;
	}

	/// <summary>
	///マスターを停止する
	/// </summary>
	/// <param name="masterName">停止マスタ名</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopMasterWithName(string masterName,int fadeTime)
	{
		int ret = DNSound.StopMasterWithName(masterName,fadeTime);
		return ret;
	}

	/// <summary>
	///全サウンドを停止する
	/// </summary>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int StopAll(int fadeTime)
	{
		int ret = DNSound.StopAll (fadeTime);
		return ret;
	}


	//============================================
	//ポーズ系
	//============================================

	/// <summary>
	/// サウンドを一時停止する
	/// </summary>
	/// <param name="instanceId">	インスタンスのユニークＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPause(int instanceId,int fadeTime)
	{
		int ret = DNSound.OnPause (instanceId, fadeTime);
		return ret;
	}
	
	/// <summary>
	/// サウンドを一時停止にする
	/// </summary>
	/// <param name="labelId">	ラベルID	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseLabel(int labelId,int fadeTime)
	{
		int ret = DNSound.OnPauseLabel(labelId,fadeTime);
		return ret;
	}

	/// <summary>
	///サウンドを一時停止にする
	/// </summary>
	/// <param name="labelName">	ラベル名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseLabelWithName(string labelName,int fadeTime)
	{
		int ret = DNSound.OnPauseLabelWithName(labelName,fadeTime);
		return ret;
	}

	/// <summary>
	/// カテゴリを一時停止にする
	/// </summary>
	/// <param name="categoryId">	カテゴリＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseCategory(int categoryId,int fadeTime)
	{
		// A category already marked paused is skipped and reports 0, so a second pause call does
		// not reach the engine again.
		if (categoryId < CategoryStatusList.Count)
		{
			if(CategoryStatusList[categoryId] == 1)
			{
				return 0;
			}
		}

		int ret = DNSound.OnPauseCategory(categoryId,fadeTime);

		// The paused flag is set only when the engine reports success and the ID lies inside the
		// list.
		if(0 == ret)
		{
			if (categoryId < CategoryStatusList.Count)
			{
				CategoryStatusList[categoryId] = 1;
			}
		}
		
		return ret;
	}

	/// <summary>
	/// カテゴリを一時停止にする
	/// </summary>
	/// <param name="categoryName">	カテゴリ名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseCategoryWithName(string categoryName,int fadeTime)
	{
		int ret = DNSound.OnPauseCategoryWithName(categoryName,fadeTime);
		return ret;
	}

	/// <summary>
	/// マスターを一時停止にする
	/// </summary>
	/// <param name="masterId">	マスタＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseMaster(int masterId,int fadeTime)
	{
		int ret = DNSound.OnPauseMaster (masterId, fadeTime);
		return ret;
	}

	/// <summary>
	///マスターを一時停止にする
	/// </summary>
	/// <param name="masterName">マスタ名 </param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseMasterWithName(string masterName,int fadeTime)
	{
		int ret = DNSound.OnPauseMasterWithName(masterName,fadeTime);
		return ret;
	}

	/// <summary>
	///全サウンドを一時停止にする
	/// </summary>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OnPauseAll(int fadeTime)
	{
		int ret = DNSound.OnPauseAll (fadeTime);
		return ret;
	}

	/// <summary>
	/// サウンドの一時停止を解除する
	/// </summary>
	/// <param name="instanceId">	インスタンスのユニークＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPause(int instanceId,int fadeTime)
	{
		int ret = DNSound.OffPause(instanceId,fadeTime);
		return ret;
	}

	/// <summary>
	/// サウンドの一時停止を解除する
	/// </summary>
	/// <param name="labelId">	ラベルID	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseLabel(int labelId,int fadeTime)
	{
		int ret = DNSound.OffPauseLabel(labelId,fadeTime);
		return ret;
	}

	/// <summary>
	///サウンドの一時停止を解除する
	/// </summary>
	/// <param name="labelName">	ラベル名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseLabelWithName(string labelName,int fadeTime)
	{
		int ret = DNSound.OffPauseLabelWithName(labelName,fadeTime);
		return ret;
	}
	
	/// <summary>
	/// カテゴリの一時停止を解除する
	/// </summary>
	/// <param name="categoryId">	カテゴリＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseCategory(int categoryId,int fadeTime)
	{


		// Resume is always sent to the engine; the paused flag is cleared only on success.
		int ret = DNSound.OffPauseCategory(categoryId,fadeTime);
		if(0 == ret)
		{
			if (categoryId < CategoryStatusList.Count)
			{
				CategoryStatusList[categoryId] = 0;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// カテゴリの一時停止を解除する
	/// </summary>
	/// <param name="categoryName">	カテゴリ名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseCategoryWithName(string categoryName,int fadeTime)
	{
		int ret = DNSound.OffPauseCategoryWithName(categoryName,fadeTime);
		return ret;
	}
	
	/// <summary>
	/// マスターの一時停止を解除する
	/// </summary>
	/// <param name="masterId">	マスタＩＤ	</param>
	/// <param name="fadeTime">フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseMaster(int masterId,int fadeTime)
	{
		int ret = DNSound.OffPauseMaster (masterId, fadeTime);
		return ret;
	}
	
	/// <summary>
	///マスターの一時停止を解除する
	/// </summary>
	/// <param name="masterName">	マスタ名	</param>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns> Successの場合は 0</returns>
	public static int OffPauseMasterWithName(string masterName,int fadeTime)
	{
		int ret = DNSound.OffPauseMasterWithName(masterName,fadeTime);
		return ret;
	}
	
	/// <summary>
	/// 全サウンドの一時停止を解除する
	/// </summary>
	/// <param name="fadeTime">	フェード時間(ms)	</param>
	/// <returns>  Successの場合は 0</returns>
	public static int OffPauseAll(int fadeTime)
	{
		int ret = DNSound.OffPauseAll (fadeTime);
		return ret;
	}


	/// <summary>
	/// 音情報リストに追加
	/// </summary>
	/// <param name="label_info">	音情報構造体	</param>
	public static void AddLabelList(SoundLabelInfo label_info)
	{
		labelInfoList.Add(label_info);
	}


	/// <summary>
	/// 音情報リストをクリア
	/// </summary>
	public static void ClearLabelList()
	{
		labelInfoList.Clear();
	}
	

	/**
	 *debug用
	 * ログ
	 */ 
	public static string GetLogs()
	{
		return logs;
	}

	/// <summary>
	/// 指定したインスタンスのボリュームを変更する
	/// </summary>
	/// <param name="instanceId">インスタンスＩＤ	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetInstanceVolume(int instanceId,int volume,int moveTime)
	{
		int ret = DNSound.SetInstanceVolume (instanceId, volume, moveTime);
		return ret;
	}

	/// <summary>
	/// 指定したラベルのボリュームを変更する
	/// </summary>
	/// <param name="labelId">	ラベルＩＤ	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetLabelVolume(int labelId,int volume,int moveTime)
	{
		int ret = DNSound.SetLabelVolume (labelId, volume, moveTime);
		return ret;
	}

	/// <summary>
	///指定したラベルのボリュームを変更する
	/// </summary>
	/// <param name="labelName">ラベル名	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetLabelVolumeWithName(string labelName,int volume,int moveTime)
	{
		int ret = DNSound.SetLabelVolumeWithName(labelName,volume,moveTime);
		return ret;
	}

	/// <summary>
	/// ラベルの現在のボリューム取得
	/// </summary>
	/// <param name="labelId">	ラベルＩＤ	</param>	    
	/// <returns>ボリューム(0～100)	</returns>
	public static int GetLabelVolume(int labelId)
	{
		return DNSound.GetLabelVolume(labelId);
	}

	/// <summary>
	/// 指定したカテゴリのボリュームを変更する
	/// </summary>
	/// <param name="categoryId">	カテゴリＩＤ	</param>
	/// <param name="volume">ボリューム(0～100)	</param>	
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetCategoryVolume(int categoryId,int volume,int moveTime)
	{
		int ret = DNSound.SetCategoryVolume(categoryId,volume,moveTime);
		return ret;
	}

	/// <summary>
	///指定したカテゴリのボリュームを変更する
	/// </summary>
	/// <param name="categoryName">カテゴリ名 </param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetCategoryVolumeWithName(string categoryName,int volume,int moveTime)
	{
		int ret = DNSound.SetCategoryVolumeWithName(categoryName,volume,moveTime);
		return ret;
	}

	/// <summary>
	/// 指定したマスタボリュームを変更する
	/// </summary>
	/// <param name="masterId">マスタＩＤ	</param>
	/// <param name="volume">ボリューム(0～100)	</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns> Successの場合は 0</returns>
	public static int SetMasterVolume(int masterId,int volume,int moveTime = 0)
	{
		int ret = DNSound.SetMasterVolume (masterId, volume, moveTime);
		return ret;
	}

	/// <summary>
	///指定したマスタボリュームを変更する
	/// </summary>
	/// <param name="masterName">マスタ名	</param>
	/// <param name="volume">	ボリューム(0～100)		</param>
	/// <param name="moveTime">移動時間	</param>
	/// <returns>  Successの場合は 0</returns>
	public static int SetMasterVolumeWithName(string masterName,int volume,int moveTime)
	{
		int ret = DNSound.SetMasterVolumeWithName(masterName,volume,moveTime);
		return ret;
	}

	/// <summary>
	/// タップ音のラベルID((int)で渡す)
	/// </summary>
	public enum SE
	{
		TAP_DECIDE = 275,	// 決定
		TAP_CLOSE = 278,	// 閉じる
	}

	/// <summary>
	/// SEのラベルID(そのままPlayに渡す)
	/// </summary>
	public static class SEID
	{
		public const int SE_OK = 275;
		public const int SE_CANCEL = 278;
		public const int SE_AREA_ABILITY_UNLOCKING_DECISION = 282;
		public const int SE_AREA_ABILITY_UNLOCK_NORMAL = 286;
	}

	/// <summary>
	/// SE再生時の既定値(フェード時間の位置に渡される: -1 = 既定のまま)
	/// </summary>
	public static class SeVolMod
	{
		public const int ACB_VOLUME_DEFAULT = -1;
	}

	/// <summary>
	/// 音情報構造体
	/// </summary>
	public class SoundLabelInfo
	{
		public int	 instance_id;			//インスタンスID
		public string	 labelName;			//ラベル名
		public int	 pitch;			//ピッチ(-12000～12000)
		public int	 pitchTo;			//移動先ピッチ(-12000～12000)
		public int	 movePitchTime;	//ピッチ移動時間
		public int	 pan;			//パン(-100～100)
		public int	 panTo;			//移動先パン(-100～100)
		public int 	 movePanTime;	//パン移動時間
		public int 	 volume;			//ボリューム(0～100)
		public int 	 volumeTo;		//移動先ボリューム(0～100)

		public int 	 fadeTime;

		/// <summary>
		/// instance_id starts at -1 until PlayOption stores the engine's returned ID.
		/// </summary>
		public SoundLabelInfo(int _fade_time = -1 , int _volume = 100 , int _volume_to = 100)
		{
			instance_id = -1;
			labelName = string.Empty;
			pitch = 0;
			pitchTo = 0;
			movePitchTime = 0;
			pan = 0;
			panTo = 0;
			movePanTime = 0;
			volume = _volume;
			volumeTo = _volume_to;
			fadeTime = _fade_time;
		}
		
		public override string ToString()
		{
			string s = "SoundLabelInfo\n";
			s += "instance_id:" + instance_id + "\n";
			s += "fadeTime:" + fadeTime + "\n";
			s += "volume:" + volume + "\n";
			s += "volumeTo:" + volumeTo + "\n";
			s += "pitch:" + pitch + "\n";
			s += "pitchTo:" + pitchTo + "\n";
			s += "pan:" + pan + "\n";
			s += "panTo:" + panTo + "\n";
			s += "movePanTime:" + movePanTime + "\n";
			return s;
		}
	}
}
