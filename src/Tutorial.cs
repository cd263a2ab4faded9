/*
 * Drives the tutorial's guide overlays. Enum values are mapped to a demo file name and an entry
 * name. The "Demo" scene is then loaded additively and both names are passed to
 * Demo.Demo.SetParam. IsTutorialStep checks the player's stored step against a TutorialStep. Next
 * to the navi it can show a finger animation, a finger image and an attention effect. Each is
 * loaded asynchronously, with its placement carried in a Hashtable to a callback that attaches it
 * and keeps one instance per slot. First-explain navis show once. StartFirstExplain checks a
 * LocalCache flag and covers the screen with a wall, and Update saves the flag and removes the
 * wall when the navi's fade-out ends.
 */
using UnityEngine;
using System.Collections;
using Demo;
using PRIROVEL.Engine;

public class Tutorial : SingletonBehaviour<Tutorial>
{
	/// <summary>
	/// Indexed by DEMO_NAVI_FILE_NO, so its seven entries must stay in enum order: values 0 to 5
	/// give "Tutorial_UI" and FIRST_EXPLAIN (6) gives "First_Explain".
	/// </summary>
	private string[] m_DemoNaviFileList = { 
		"Tutorial_UI",
		"Tutorial_UI",
		"Tutorial_UI",
		"Tutorial_UI",
		"Tutorial_UI",
		"Tutorial_UI",
		"First_Explain",
	};

	/// <summary>
	/// Indexed by DEMO_NAVI_NAME_NO: the 63 entries line up one to one with enum values 0 to 62, so
	/// EVOLUTION (55) reads "evolution". Inserting a name here without the matching enum member
	/// shifts every later lookup.
	/// </summary>
	private string[] m_DemoNaviNameList = { 
		"tutorial2ndQuestMap",
		"tutorial2ndQuest01",
		"tutorial2ndQuest02",
		"tutorial2ndQuest03",
		"tutorial2ndQuest04",
		"tutorialSetTeamMap",
		"tutorialSetTeam01",
		"tutorialSetTeam02",
		"tutorialSetTeam03",
		"tutorialPresentMap",
		"tutorial3rdQuestMap",
		"tutorial3rdQuest01",
		"tutorial3rdQuest02",
		"tutorial3rdQuest03",
		"tutorial3rdQuest04",
		"tutorialGachaMap",
		"tutorialGacha01",
		"tutorialGacha02",
		"tutorialAssetMap",
		"tutorialMissionMap",
		"tutorialMission01",
		"tutorialMission02",
		"tutorialLast",
		// バトルチュートリアル
		"tutorialBattle1_01",
		"tutorialBattle1_02",
		"tutorialBattle1_03",
		"tutorialBattle1_04",
		"tutorialBattle1_05",
		"tutorialBattle1_06",
		"tutorialBattle1_07",
		"tutorialBattle1_08",
		"tutorialBattle1_09",
		"tutorialBattle1_10",
		"tutorialBattle1_11",
		"tutorialBattle1_12",
		"tutorialBattle1_miss",
		"tutorialBattle2_01",
		"tutorialBattle2_02",
		"tutorialBattle2_03",
		"tutorialBattle2_04",
		"tutorialBattle2_05",
		"tutorialBattle2_06",
		"tutorialBattle2_07",
		"tutorialBattle2_08",
		"tutorialBattle2_09",
		"tutorialBattle2_10",
		"tutorialBattle2_10_2",
		"tutorialBattle3_01",
		"tutorialBattle3_02",
		"tutorialBattle3_03",
		"tutorialBattle3_04",
		"tutorialBattle3_05",
		"tutorialBattle3_06",
		"tutorialBattle3_07",
		"tutorialBattle3_08",
		// 初回説明
		"evolution",
		"merge",
		"moveArea",
		"areaAbility",
		"sell",
		"store",
		"friend",
		"PvP",
	};
	/// <summary>
	/// FILE_MAX (7) equals the length of m_DemoNaviFileList and is the upper bound checked before
	/// indexing.
	/// </summary>
	public enum DEMO_NAVI_FILE_NO
	{
		QUEST_02 = 0,
		SET_TEAM,
		PRESENT,
		QUEST_03,
		GACHA,
		MISSION,
		FIRST_EXPLAIN,
		FILE_MAX,
	}
	/// <summary>
	/// NAVI_MAX (63) equals the length of m_DemoNaviNameList and is the bound both Start methods
	/// check before indexing.
	/// </summary>
	public enum DEMO_NAVI_NAME_NO
	{
		QUEST_02_MAP = 0,
		QUEST_02_01,
		QUEST_02_02,
		QUEST_02_03,
		QUEST_02_04,
		SET_TEAM_MAP,
		SET_TEAM_01,
		SET_TEAM_02,
		SET_TEAM_03,
		PRESENT_MAP,
		QUEST_03_MAP,
		QUEST_03_01,
		QUEST_03_02,
		QUEST_03_03,
		QUEST_03_04,
		GACHA_MAP,
		GACHA_01,
		GACHA_02,
		ASSET_DOWNLOAD_MAP,
		MISSION_MAP,
		MISSION_01,
		MISSION_02,
		LAST,

		BATTLE1_01,
		BATTLE1_02,
		BATTLE1_03,
		BATTLE1_04,
		BATTLE1_05,
		BATTLE1_06,
		BATTLE1_07,
		BATTLE1_08,
		BATTLE1_09,
		BATTLE1_10,
		BATTLE1_11,
		BATTLE1_12,
		BATTLE1_MISS,

		BATTLE2_01,
		BATTLE2_02,
		BATTLE2_03,
		BATTLE2_04,
		BATTLE2_05,
		BATTLE2_06,
		BATTLE2_07,
		BATTLE2_08,
		BATTLE2_09,
		BATTLE2_10, 
		BATTLE2_10_2,

		BATTLE3_01,
		BATTLE3_02,
		BATTLE3_03,
		BATTLE3_04,
		BATTLE3_05,
		BATTLE3_06,
		BATTLE3_07,
		BATTLE3_08,

		// 初回説明
		EVOLUTION,
		MERGE,
		MOVE_AREA,
		AREA_ABILITY,
		SELL,
		STORE,
		FRIEND,
		PVP,

		NAVI_MAX,
	}

	public const int TUTORIAL_QUEST_NO_01 = 101;
	public const int TUTORIAL_QUEST_NO_02 = 102;
	public const int TUTORIAL_QUEST_NO_03 = 103;

	public const int TUTORIAL_GACHA_DISP_NO = 1;		// ガチャチュートリアル見せ用の番号

	/// <summary>
	/// When false, IsTutorialStep reports only TutorialStep.END as current, so every step-gated
	/// branch behaves as if the tutorial were finished.
	/// </summary>
	public bool doTutorial = true;	// チュートリアルを行うか（全スキップ用）
	/**
	 * チュートリアルステップ判定
	 * @return   指定のステップ中は true, そうでない場合 false が返る
	 */
	public bool IsTutorialStep(TutorialStep step)
	{
		// Reads the flag from the singleton instance rather than this object.
		if(!Tutorial.Instance.doTutorial)
		{
			if(step == TutorialStep.END)
			{
				return true;
			}
			return false;
		}

		// The step comes from PlayerParameterCache and is compared as an integer against the
		// TutorialStep value.
		int step_cache = PlayerParameterCache.GetStep();

		// END also matches any stored step above it, so a cache already past END still counts as
		// finished; every other step needs an exact match.
		if(step == TutorialStep.END && step_cache >= (int)step)
		{
			return true;
		}

		return (step_cache == (int)step);
	}
	
	/// <summary>
	/// Tears down the current navi and all three overlays; any overlay load still in progress is
	/// not cancelled here.
	/// </summary>
	public void OnEnd()
	{
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			Demo.Demo.OnClose();
		}

		DeleteFingerAnime();
		DeleteFingerImage();
		DeleteEffAttention();

		// The field-update flag is turned back on only while the tutorial is still running; after
		// END it keeps whatever value callers set.
		if(!IsTutorialStep(TutorialStep.END))
		{
			m_FieldUpdate = true;
		}
	}

	/// <summary>
	/// Exposed through FieldUpdate for outside code to read and set; within this class it is only
	/// ever set to true.
	/// </summary>
	private bool m_FieldUpdate = true;
	public bool FieldUpdate {
		get {
			return m_FieldUpdate;
		}
		set {
			m_FieldUpdate = value;
		}
	}

	// デモナビ表示
	public void StartDemoNavi( DEMO_NAVI_FILE_NO demoFile, Tutorial.DEMO_NAVI_NAME_NO demoNo )
	{
		// Clears the first-explain flag so Update does not save an explanation for a plain navi
		// opened over it. The explanation's tap-blocking wall is removed here, as Update no
		// longer will.
		m_firstExplain = false;
		if(m_clearWall != null)
		{
			Destroy(m_clearWall);
			m_clearWall = null;
		}
		// An out-of-range file returns after the flag and wall are cleared, and leaves any demo
		// that is already open in place.
		if(demoFile >= DEMO_NAVI_FILE_NO.FILE_MAX)
		{
			return;
		}

		string demoFileStr = m_DemoNaviFileList[(int)demoFile];
		
		if(demoNo >= DEMO_NAVI_NAME_NO.NAVI_MAX)
		{
			return;
		}

		string demoNoStr = m_DemoNaviNameList[(int)demoNo];

		// Any open demo is closed before the scene is loaded again and given the new names.
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			Demo.Demo.OnClose();
		}

		// 指定場所に生成
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Demo");
		Demo.Demo.SetParam(demoFileStr, demoNoStr, Demo.Demo.DEMO_KIND.DEMO_KIND_NAVI );
	}

	/// <summary>
	/// True whenever PFSceneManager holds a scene named "Demo", whether or not its playback has
	/// ended.
	/// </summary>
	public bool IsDemo()
	{
		// 現在デモ再生中か
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo");
	}

	/// <summary>
	/// Returns false when no demo scene exists, so a closed demo is never reported as ended.
	/// </summary>
	public bool IsEndDemo()
	{
		// 現在デモ再生が終わっているか
		if(!SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			return false;
		}
		return Demo.Demo.IsEndDemo();
	}

	/// <summary>
	/// Update polls this each frame to detect when a first-explain navi has finished fading out.
	/// </summary>
	public bool IsNaviFadeoutEndDemo()
	{
		// 現在デモ再生が終わっているか
		if(!SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			return false;
		}
		return Demo.Demo.IsNaviFadeoutEndDemo();
	}

	// 現在のデモナビを閉じる
	public void OnCloseDemo()
	{
		m_firstExplain = false;
		m_explainNo = FIRST_EXPLAIN.MAX;
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			Demo.Demo.OnClose();
		}
	}

	/// <summary>
	/// A flag's full key is this prefix plus the FIRST_EXPLAIN integer, e.g. MERGE (1) gives
	/// "FirstExplain1".
	/// </summary>
	public static string SaveChacheKeyFirstExplain = "FirstExplain";
	private bool m_firstExplain;
	private FIRST_EXPLAIN m_explainNo;
	/// <summary>
	/// Full-screen blocker shown under AlertCanvas while a first-explain navi is open.
	/// </summary>
	private GameObject m_clearWall;

	// デモナビ表示
	public void StartFirstExplain( DEMO_NAVI_FILE_NO demoFile, Tutorial.DEMO_NAVI_NAME_NO demoNo, FIRST_EXPLAIN no )
	{
		// An explanation already marked as seen returns at once, leaving any current navi, flag
		// and wall untouched.
		if(IsFirstExplainEnd(no))
		{
			return;
		}
		// The flag and number are set before the index checks, so they hold even if a bad index
		// returns early.
		m_firstExplain = true;
		m_explainNo = no;

		if(demoFile >= DEMO_NAVI_FILE_NO.FILE_MAX)
		{
			return;
		}

		string demoFileStr = m_DemoNaviFileList[(int)demoFile];
		
		if(demoNo >= DEMO_NAVI_NAME_NO.NAVI_MAX)
		{
			return;
		}

		string demoNoStr = m_DemoNaviNameList[(int)demoNo];

		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
		{
			Demo.Demo.OnClose();
		}

		// 指定場所に生成
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Demo");
		Demo.Demo.SetParam(demoFileStr, demoNoStr, Demo.Demo.DEMO_KIND.DEMO_KIND_NAVI );

		// Replaces any wall left by an earlier explanation, so only one exists.
		if(m_clearWall != null)
		{
			Destroy(m_clearWall);
			m_clearWall = null;
		}
		m_clearWall = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ClearWall", typeof(GameObject), "Demo") ) as GameObject;

		// The wall is parented to the object named "AlertCanvas".
		GameObject objParent = GameObject.Find("AlertCanvas");
		m_clearWall.transform.SetParent(objParent.transform);
		(m_clearWall.GetComponent<RectTransform>()).offsetMax = Vector2.zero;
		(m_clearWall.GetComponent<RectTransform>()).offsetMin = Vector2.zero;
	}

	/// <summary>
	/// Values form the LocalCache key suffix; MAX (8) bounds the save and remove loops and marks
	/// "no explanation" in m_explainNo.
	/// </summary>
	public enum FIRST_EXPLAIN
	{
		EVOLUTION,
		MERGE,
		MOVE_AREA,
		AREA_ABILITY,
		SELL,
		STORE,
		FRIEND,
		PVP,
		MAX,
	}
	public bool IsFirstExplain()
	{
		return m_firstExplain;
	}

	// 説明した保存
	private void saveFirstExplain()
	{
		// Uses the number saved by StartFirstExplain, so it must run before OnCloseDemo resets
		// m_explainNo.
		string key = SaveChacheKeyFirstExplain+(int)m_explainNo;

		SingletonBehaviour<LocalCache>.Instance.Add( key, 1);
	}
	public void SaveFirstExplainAll()
	{
		// Marks all eight explanations (keys ending 0 to 7) as seen.
		for(int count=0;count < (int)FIRST_EXPLAIN.MAX;count++)
		{
			string key = SaveChacheKeyFirstExplain+count;
			SingletonBehaviour<LocalCache>.Instance.Add( key, 1);
		}
	}
	public void RemoveFirstExplainAll()
	{
		for(int count=0;count < (int)FIRST_EXPLAIN.MAX;count++)
		{
			string key = SaveChacheKeyFirstExplain+count;
			// Writes 0 instead of deleting the key; IsFirstExplainEnd treats 0 as not seen.
			SingletonBehaviour<LocalCache>.Instance.Add( key, 0);
		}
	}


	// 説明した保存の取得
	public bool IsFirstExplainEnd(FIRST_EXPLAIN no)
	{
		string key = SaveChacheKeyFirstExplain+(int)no;
		
		object hashValue = SingletonBehaviour<LocalCache>.Instance.Get(key);

		if(hashValue != null)
		{
			// The cached object is turned into text and parsed, so a non-integer value makes
			// int.Parse throw; a missing key (null) counts as not seen.
			int num = int.Parse(hashValue+"");
			if(num > 0)
			{
				return true;
			}
		}
		return false;
	}
	
	private SpriteStudio m_fingerAnime = null;
	/// <summary>
	/// Set to true when the load is requested, so IsFingerAnime can be true while GetTapFingerAnime
	/// still returns null.
	/// </summary>
	private bool m_isFingerAnime = false;

	/// <summary>
	/// 指アニメを表示させる
	/// </summary>
	/// <param name="parent"></param> 親オブジェクト
	/// <param name="localPosition"></param> 表示位置
	/// <param name="tagName"></param> タグ名
	/// <param name="rotation"></param> 回転度
	public void SetTapFingerAnime(GameObject parent, Vector3 localPosition, string tagName, float rotation = 0.0f, int longtap = 0, string layerName = "Default")
	{
		// すでに存在する場合は削除する
		if(m_fingerAnime != null)
		{
			Destroy(m_fingerAnime.gameObject);
			m_fingerAnime = null;
		}
		
		m_isFingerAnime = true;
		
		// ロード非同期
		string name = "navi_touch.dss";
		// Carries placement to LoadFingerAnime, which runs once the asynchronous load completes.
		Hashtable ht = new Hashtable();
		ht.Add("name", name);
		ht.Add("parent", parent);
		ht.Add("localPosition", localPosition);
		ht.Add("rotation", rotation);
		ht.Add("longtap", longtap);
		ht.Add("layerName", layerName);
		
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(name, typeof(TextAsset), tagName, LoadFingerAnime, ht);
	}
	
	/// <summary>
	/// タップ説明を消す
	/// </summary>
	public void DeleteFingerAnime()
	{
		if(m_fingerAnime != null)
		{
			Destroy(m_fingerAnime.gameObject);
			m_fingerAnime = null;
		}
		
		m_isFingerAnime = false;
	}

	public bool IsFingerAnime()
	{
		return m_isFingerAnime;
	}

	/// <summary>
	/// Does nothing until the asynchronous load has created the animation.
	/// </summary>
	public void SetPositionFingerAnime(Vector3 localPosition)
	{
		if(m_fingerAnime == null)
		{
			return ;
		}
		
		m_fingerAnime.gameObject.transform.localPosition = localPosition;
	}
	
	public void SetRotationFingerAnime(float rotation)
	{
		if(m_fingerAnime == null)
		{
			return ;
		}
		
		// Rotate adds to the current angle, so two calls with 90 leave the finger turned 180
		// degrees.
		m_fingerAnime.GetComponent<Transform>().Rotate(new Vector3(0,0,rotation));
	}
	
	public SpriteStudio GetTapFingerAnime()
	{
		return m_fingerAnime;
	}

	private GameObject m_fingerImage = null;
	private bool m_isFingerImage = false;
	
	/// <summary>
	/// 指画像を表示させる
	/// </summary>
	/// <param name="parent"></param> 親オブジェクト
	/// <param name="localPosition"></param> 表示位置
	/// <param name="tagName"></param> タグ名
	/// <param name="rotation"></param> 回転度
	public void SetTapFingerImage(GameObject parent, Vector3 localPosition, string tagName, float rotation = 0.0f, string layerName = "Default")
	{
		// すでに存在する場合は削除する
		if(m_fingerImage != null)
		{
			Destroy(m_fingerImage);
			m_fingerImage = null;
		}
		
		m_isFingerImage = true;
		
		// ロード非同期
		string name = "NaviHandImage";
		// Unlike the animation, the tag name is stored because LoadFingerImage loads the prefab
		// again by name and tag.
		Hashtable ht = new Hashtable();
		ht.Add("name", name);
		ht.Add("parent", parent);
		ht.Add("localPosition", localPosition);
		ht.Add("rotation", rotation);
		ht.Add("tagName", tagName);
		ht.Add("layerName", layerName);
		
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(name, typeof(GameObject), tagName, LoadFingerImage, ht);
	}
	
	/// <summary>
	/// タップ説明を消す
	/// </summary>
	public void DeleteFingerImage()
	{
		if(m_fingerImage != null)
		{
			Destroy(m_fingerImage);
			m_fingerImage = null;
		}
		
		m_isFingerImage = false;
	}
	
	public bool IsFingerImage()
	{
		return m_isFingerImage;
	}
	
	public void SetPositionFingerImage(Vector3 localPosition)
	{
		if(m_fingerImage == null)
		{
			return ;
		}
		
		m_fingerImage.transform.localPosition = localPosition;
	}
	
	public void SetRotationFingerImage(float rotation)
	{
		if(m_fingerImage == null)
		{
			return ;
		}
		
		// Turns by a relative amount like SetRotationFingerAnime, and needs a RectTransform on the
		// image.
		m_fingerImage.GetComponent<RectTransform>().Rotate(new Vector3(0,0,rotation));
	}
	
	public GameObject GetTapFingerImage()
	{
		return m_fingerImage;
	}

	private SpriteStudio m_effAttention = null;
	private bool m_isEffAttention = false;

	/// <summary>
	/// 注目エフェクトを表示させる
	/// </summary>
	/// <param name="parent"></param> 親オブジェクト
	/// <param name="localPosition"></param> 表示位置
	/// <param name="tagName"></param> タグ名
	/// <param name="scale"></param> 拡大率
	public void SetEffAttention(GameObject parent, Vector3 localPosition, string tagName, float scale = 1.0f, string layerName = "Default")
	{
		// すでに存在する場合は削除する
		if(m_effAttention != null)
		{
			Destroy(m_effAttention.gameObject);
			m_effAttention = null;
		}
		
		m_isEffAttention = true;
		
		// ロード非同期
		string name = "eff_attention.dss";
		// Stores scale instead of rotation; LoadEffAttention applies it to x and y.
		Hashtable ht = new Hashtable();
		ht.Add("name", name);
		ht.Add("parent", parent);
		ht.Add("localPosition", localPosition);
		ht.Add("scale", scale);
		ht.Add("tagName", tagName);
		ht.Add("layerName", layerName);
		
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(name, typeof(TextAsset), tagName, LoadEffAttention, ht);
	}
	
	/// <summary>
	/// 注目エフェクトを消す
	/// </summary>
	public void DeleteEffAttention()
	{
		if(m_effAttention != null)
		{
			Destroy(m_effAttention.gameObject);
			m_effAttention = null;
		}
		
		m_isEffAttention = false;
	}
	
	public bool IsEffAttention()
	{
		return m_isEffAttention;
	}
	
	public void SetPositionEffAttention(Vector3 localPosition)
	{
		if(m_effAttention == null)
		{
			return ;
		}
		
		m_effAttention.gameObject.transform.localPosition = localPosition;
	}
	
	public void SetScaleEffAttention(float scale)
	{
		if(m_effAttention == null)
		{
			return ;
		}
		
		// Z scale stays 1, so only the 2D size changes; 1.0 restores the original size.
		m_effAttention.gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
	}
	
	public SpriteStudio GetTapEffAttention()
	{
		return m_effAttention;
	}

	private void LoadFingerAnime(LoadParameter _parameter)
	{
		// A failed load leaves the slot empty while m_isFingerAnime stays true.
		if(_parameter.IsFailed)
		{
			return;
		}
		
		Hashtable ht = _parameter.Data as Hashtable;
		
		if(ht == null)
		{
			return ;
		}
		
		// The flag is inverted before it reaches SpriteStudio.Create: 0 becomes 1 and any non-zero
		// value becomes 0.
		int longtap = (int)ht["longtap"];
		if(longtap == 0)
		{
			longtap = 1;
		}
		else
		{
			longtap = 0;
		}
		
		// ロード
		string name = ht["name"].ToString();
		
		SpriteStudio sp_finger = SpriteStudio.Create(name, longtap, true, "SS");
		
		if(sp_finger == null)
		{
			return ;
		}
		
		GameObject parent = ht["parent"] as GameObject;
		
		if(parent == null)
		{
			return ;
		}
		
		sp_finger.gameObject.transform.SetParent(parent.transform);
		// Scale is reset after reparenting so the finger does not take on the parent's scale.
		sp_finger.gameObject.transform.localScale = Vector3.one;
		string layerName = ht["layerName"].ToString();
		// The layer name given to SetTapFingerAnime is turned into a layer index here.
		sp_finger.gameObject.layer = LayerMask.NameToLayer(layerName);
		
		Vector3 localPosition = (Vector3)ht["localPosition"];
		sp_finger.gameObject.transform.localPosition = localPosition;
		
		float rotation = (float)ht["rotation"];
		sp_finger.GetComponent<Transform>().Rotate(new Vector3(0,0,rotation));
		
		// Destroys any instance that appeared while this load was pending, keeping one finger
		// animation.
		if(m_fingerAnime != null)
		{
			Destroy(m_fingerAnime.gameObject);
		}
		m_fingerAnime = sp_finger;
	}
	
	private void LoadFingerImage(LoadParameter _parameter)
	{
		if(_parameter.IsFailed)
		{
			return;
		}
		
		Hashtable ht = _parameter.Data as Hashtable;
		
		if(ht == null)
		{
			return ;
		}
		
		// ロード
		string name = ht["name"].ToString();
		string tag = ht["tagName"].ToString();
		
		// The asset was fetched by LoadAsync, and this synchronous Load with the stored tag gets
		// the prefab to clone.
		GameObject prefab =	Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load(name, typeof(GameObject), tag)) as GameObject;
		if(prefab == null)
		{
			return ;
		}
		
		GameObject parent = ht["parent"] as GameObject;
		
		if(parent == null)
		{
			return ;
		}
		
		prefab.transform.SetParent(parent.transform);
		prefab.transform.localScale = Vector3.one;
		
		string layerName = ht["layerName"].ToString();
		prefab.layer = LayerMask.NameToLayer(layerName);
		
		Vector3 localPosition = (Vector3)ht["localPosition"];
		prefab.transform.localPosition = localPosition;
		
		float rotation = (float)ht["rotation"];
		// Same relative rotation as SetRotationFingerImage, applied once at creation.
		prefab.GetComponent<RectTransform>().Rotate(new Vector3(0,0,rotation));
		
		if(m_fingerImage != null)
		{
			// Keeps a single finger image if another was attached while this load was pending.
			Destroy(m_fingerImage);
		}
		m_fingerImage = prefab;
	}

	private void LoadEffAttention(LoadParameter _parameter)
	{
		if(_parameter.IsFailed)
		{
			return;
		}
		
		Hashtable ht = _parameter.Data as Hashtable;
		
		if(ht == null)
		{
			return ;
		}

		// ロード
		string name = ht["name"].ToString();
		
		// Unlike the finger animation, the second argument here is always 0.
		SpriteStudio sp_effAttention = SpriteStudio.Create(name, 0, true, "SS");
		
		if(sp_effAttention == null)
		{
			return ;
		}
		
		GameObject parent = ht["parent"] as GameObject;
		
		if(parent == null)
		{
			return ;
		}
		
		sp_effAttention.gameObject.transform.SetParent(parent.transform);
		
		string layerName = ht["layerName"].ToString();
		sp_effAttention.gameObject.layer = LayerMask.NameToLayer(layerName);
		
		Vector3 localPosition = (Vector3)ht["localPosition"];
		sp_effAttention.gameObject.transform.localPosition = localPosition;

		float scale = (float)ht["scale"];
		// The scale is applied after reparenting, so it is relative to the parent.
		sp_effAttention.gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
		
		if(m_effAttention != null)
		{
			// Any existing attention effect is destroyed so the new one is the only instance.
			Destroy(m_effAttention.gameObject);
		}
		m_effAttention = sp_effAttention;
	}
	
	void Update()
	{
		// Polls each frame only while a first-explain navi is open.
		if(m_firstExplain)
		{
			if(IsNaviFadeoutEndDemo())
			{
				// Saving happens only after the fade-out ends. An explanation closed another way
				// is shown again next time.
				saveFirstExplain();
				if(m_clearWall != null)
				{
					Destroy(m_clearWall);
					m_clearWall = null;
				}
				// OnCloseDemo clears m_firstExplain, so this block runs once per explanation.
				OnCloseDemo();
			}
		}
	}
}
