/*
 * Provides a debug browser for demo scripts, driven by a step state machine in Update. Start
 * removes any leftover demo UI canvas, reads the .txt names in the demo script folder and lists
 * the distinct title prefixes. Picking a title lists the matching files. Picking a file loads it
 * and lists its [event] keys. Picking a key plays that demo in an additively loaded Demo scene and
 * returns to the key list when it ends. Button callbacks mostly set flags and selection strings
 * that Update reads the next frame. A separate button plays all demos of episode 11 in sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.Engine;

using System.IO;
using System;

public class DemoDebug : MonoBehaviour 
{
	/// <summary>
	/// Each screen has an INIT step, which builds it once, and an UPDATE step, which polls the
	/// click flags every frame.
	/// </summary>
	public enum DEMO_DEBUG_STEP
	{
		TITLE_SELECT_INIT,
		TITLE_SELECT_UPDATE,

		FILE_SELECT_INIT,
		FILE_SELECT_UPDATE,

		KEY_SELECT_INIT,
		KEY_SELECT_UPDATE,

		DEMO_START,
		DEMO_UPDATE,
		/// <summary>
		/// Reached only from startEpisodeDemo, which bypasses all three selection screens.
		/// </summary>
		DEMO_LIST_UPDATE,
	};

	private DEMO_DEBUG_STEP m_step;

	/// <summary>
	/// Distinct title prefixes shown on the first screen, in first-seen order.
	/// </summary>
	private List<string> m_titleList;
	/// <summary>
	/// File names containing the chosen title; cleared and refilled each time FILE_SELECT_INIT
	/// runs.
	/// </summary>
	private List<string> m_demoNameList;
	/// <summary>
	/// Holds the full paths from Directory.GetFiles at first, then is replaced in Start by the bare
	/// names without folder or ".txt".
	/// </summary>
	private string[] m_demoList;

	private string m_selectDemoTitle;
	private string m_selectDemoFile;
	private string m_selectDemoKey;

	/// <summary>
	/// Icon clicks set m_isNext and the close button sets m_isBack; the UPDATE steps act on them,
	/// and the INIT steps clear both.
	/// </summary>
	private bool m_isNext;
	private bool m_isBack;

	/// <summary>
	/// Icons for the current file and key lists are kept here so they can be destroyed before the
	/// list is rebuilt.
	/// </summary>
	private List<GameObject> m_demoFileList;
	private List<GameObject> m_demoKeyList;

	private GameObject m_playListButton;
	private GameObject m_kindButton;
	
	/// <summary>
	/// Stepped through TEST, NORMAL, BATTLE, MAP and NAVI by the kind button, then back to TEST;
	/// passed to Demo with every play.
	/// </summary>
	private Demo.Demo.DEMO_KIND m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_TEST;

	void Start () 
	{
		// Children are deactivated as well as destroyed because Destroy only takes effect at the
		// end of the frame, so they would otherwise stay visible until then.
		GameObject goDemoUi = GameObject.Find ("DemoUICanvas(Clone)");
		if (goDemoUi != null) {
			foreach (Transform tr in goDemoUi.transform) {
				tr.gameObject.SetActive (false);
				GameObject.Destroy (tr.gameObject);
			}

			GameObject.Destroy (goDemoUi);
		}

		m_demoFileList = new List<GameObject>();
		m_demoKeyList = new List<GameObject>();

		m_titleList = new List<string>();
		m_demoNameList = new List<string>();

		m_isNext = false;

		m_step = DEMO_DEBUG_STEP.TITLE_SELECT_INIT;

		GameObject objClose = base.gameObject.transform.FindChild ("ButtonClose").gameObject;
		objClose.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			m_isBack = true;
		});

		GameObject objWhite = base.gameObject.transform.FindChild ("WhiteImage").gameObject;
		objWhite.SetActive (false);

		// Plays every demo of episode 11 back to back through startEpisodeDemo, instead of going
		// through the three selection screens.
		m_playListButton = UIUtil.DebugButton (-60.0f , -440.0f , 35 , "連続再生" , Color.green , "playListButton" , base.gameObject );
		m_playListButton.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			startEpisodeDemo (11);
		});

		setKindButton ("Mode[テスト]");

		// データのマスターのパス
		string search_word = "*.txt";
		// A relative path, resolved against the process working directory; Directory.GetFiles
		// throws if the folder does not exist.
		string dataFiles_path = "./Assets/AssetBundleData/Demo/DemoScript/Resources";
		m_demoList = Directory.GetFiles( dataFiles_path , search_word );

		if (m_demoList.Length > 0)
		{
			string[] file_list = new string[m_demoList.Length];
			int array_no = 0;
			foreach( string file in m_demoList )
			{
				// Removes the folder prefix with the platform's separator.
				string temp = file.Replace (dataFiles_path + Path.DirectorySeparatorChar , string.Empty);
				// Replace removes every ".txt" in the name, not just the suffix; a path ending in
				// Op_01.txt becomes "Op_01".
				file_list[array_no] = temp.Replace (".txt" , string.Empty);
				array_no++;
			}

			m_demoList = file_list;

			GameObject scroll = base.gameObject.transform.FindChild ("DemoTitleScrollView").gameObject;
			GameObject content = scroll.transform.FindChild ("Content").gameObject;

			m_titleList.Clear();

			foreach( string file in m_demoList )
			{
				string file_name = file;
				string title = string.Empty;
				// Collects characters up to the first underscore, so "Op_01" and "Op_02" share the
				// title "Op"; a name with no underscore is its own title.
				for (int word_no = 0; word_no < file.Length; word_no++) 
				{
					string word = string.Empty;
					word += file[word_no];

					if (word == string.Empty) 
						continue;

					if (word == "_")
						break;

					title += word;
				}

				// Each title is added only once, which keeps one icon per prefix.
				bool add = m_titleList.Exists(x => x == title );
				if( add == false)
				{
					m_titleList.Add( title );
				}
			}



			foreach( string title in  m_titleList)
			{
				GameObject icon = GameObject.Instantiate(ResourceManager.Instance.Load("DemoIcon",typeof( GameObject ) ,"DemoIcon") ) as GameObject;
				GameObject text = icon.transform.FindChild ("Text").gameObject;
				text.GetComponent< UnityEngine.UI.Text > ().text = title;
				icon.transform.SetParent (content.transform);
				icon.name = title;
				// The lambda captures the icon declared inside the loop, so each button reports
				// its own name.
				icon.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
				{
					m_selectDemoTitle = icon.name;
					m_isNext = true;
				});
			}
		}
		else
		{
			// With no script files, the browser closes at once.
			onClose();
		}
	}

	/// <summary>
	/// Every click destroys this button and calls setKindButton again with the next mode's label,
	/// so each new button gets its own listener.
	/// </summary>
	private void setKindButton(string text)
	{
		GameObject.Destroy (m_kindButton );

		m_kindButton = UIUtil.DebugButton (150.0f , -440.0f , 35 , text , Color.blue , "kindButton" , base.gameObject );
		m_kindButton.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			// The mode cannot change while a Demo scene is loaded.
			if( SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") )
			{
				return;
			}

			// Used only when the mode wraps from NAVI back to TEST, since every other branch
			// overwrites it.
			string texKindButton = "Mode[テスト用]";

			// The white overlay is hidden first and shown again only when the new mode is BATTLE,
			// MAP or NAVI.
			GameObject objWhite = base.gameObject.transform.FindChild ("WhiteImage").gameObject;
			objWhite.SetActive (false);
			if( m_kind == Demo.Demo.DEMO_KIND.DEMO_KIND_TEST )
			{
				m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_NORMAL;
				texKindButton = "Mode[通常用]";
			}
			else if( m_kind == Demo.Demo.DEMO_KIND.DEMO_KIND_NORMAL )
			{
				m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_BATTLE;
				texKindButton = "Mode[バトル用]";
				objWhite.SetActive (true);
			}
			else if( m_kind == Demo.Demo.DEMO_KIND.DEMO_KIND_BATTLE )
			{
				m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_MAP;
				texKindButton = "Mode[マップ用]";
				objWhite.SetActive (true);
			}
			else if( m_kind == Demo.Demo.DEMO_KIND.DEMO_KIND_MAP )
			{
				m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_NAVI;
				texKindButton = "Mode[ﾁｭｰﾄﾘｱﾙ用]";
				objWhite.SetActive (true);
			}
			else if( m_kind == Demo.Demo.DEMO_KIND.DEMO_KIND_NAVI )
			{
				m_kind = Demo.Demo.DEMO_KIND.DEMO_KIND_TEST;
			}

			setKindButton (texKindButton);
		});
	}


	/// <summary>
	/// Returns the text after the [event] tag up to the last "##" in the line, or to the end of the
	/// line if there is none. For "[event]op01##note", next_pos becomes 0 + 7 = 7 and endNum is 11,
	/// giving "op01". If the "##" comes before the tag, the loop never runs and the result is
	/// empty.
	/// </summary>
	private string choiceDemoScript( string demo_text , int next_pos )
	{
		string splitKey = "[event]";
		next_pos += splitKey.Length;  		// [event]チャックのインデックスを指定

		int endNum;
		int textNum = demo_text.Length;
		int splitIndex = demo_text.LastIndexOf("##");
		if( splitIndex >= 0 )
		{
			endNum = splitIndex;
		}
		else
		{
			endNum = textNum;
		}

		string setStr = string.Empty;
		for (int n = next_pos; n < endNum; n++)
		{
			setStr += demo_text[n];
		}

		return setStr;
	}

	private void onClose()
	{
		GameObject.Destroy (base.gameObject);
	}

	/// <summary>
	/// Queues the before and after demos of each quest of kind 1 in the episode, then switches
	/// Update to DEMO_LIST_UPDATE. It returns without loading anything if the quest master is
	/// absent.
	/// </summary>
	private void startEpisodeDemo( int episodeNo )
	{
		if( SingletonBehaviour< Master >.Instance.FindEntity< QuestEntity > () == null )
		{
			return;
		}

		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive( "Demo" );

		//リストのクリアー
		Demo.Demo.ResetPlayeList ();

		// For episode 11, this builds the query "episodeNo == 11".
		string whereQuery = "episodeNo == " + episodeNo.ToString ();
		List<QuestDetail> list = SingletonBehaviour< Master >.Instance.FindEntity< QuestEntity >().FindCollection( whereQuery );

		//デモのイベントとかあったらリストに追加
		foreach( var it in list ) 
		{
			if( it.QuestKind == 1 )
			{
				// A demo number of 0 or less means the quest has no demo at that point.
				int beforeDemoNo = it.BeforeDemoNo;
				if( beforeDemoNo > 0 )
				{
					DemoDetail demo = SingletonBehaviour< Master >.Instance.FindEntity<DemoEntity >().Find( beforeDemoNo );
					// Each quest's before demo is appended ahead of its after demo, and quests are
					// added in the order the query returns them.
					Demo.Demo.AddPlayeList( demo.DemoFileName , demo.DemoKey );
				}

				int afterDemoNo = it.AfterDemoNo;
				if( afterDemoNo > 0 )
				{
					DemoDetail demo = SingletonBehaviour< Master >.Instance.FindEntity<DemoEntity >().Find( afterDemoNo );
					Demo.Demo.AddPlayeList( demo.DemoFileName , demo.DemoKey );
				}
			}
		}

		Demo.Demo.SetKind (m_kind);
		m_isNext = false;
		m_isBack = false;
		// Update now waits only for the end of the whole list and ignores the selection flags.
		m_step = DEMO_DEBUG_STEP.DEMO_LIST_UPDATE;
	}

	void Update () 
	{
		switch( m_step )
		{
		case DEMO_DEBUG_STEP.TITLE_SELECT_INIT:
		{
			// Shows only the title list; the title icons built in Start are kept, so nothing is
			// rebuilt here.
			GameObject scroll = base.gameObject.transform.FindChild ("DemoFileScrollView").gameObject;
			scroll.SetActive( false );

			scroll = base.gameObject.transform.FindChild ("DemoTitleScrollView").gameObject;
			scroll.SetActive( true );

			scroll = base.gameObject.transform.FindChild ("DemoKeyScrollView").gameObject;
			scroll.SetActive( false );

			m_isNext = false;
			m_isBack = false;

			m_step = DEMO_DEBUG_STEP.TITLE_SELECT_UPDATE;
		}
		break;

		case DEMO_DEBUG_STEP.TITLE_SELECT_UPDATE:
		{
			// If both flags were set in the same frame, m_isNext wins over m_isBack.
			if( m_isNext )
			{
				m_step = DEMO_DEBUG_STEP.FILE_SELECT_INIT;
			}
			else if( m_isBack )
			{
				onClose();
			}
		}
		break;

		case DEMO_DEBUG_STEP.FILE_SELECT_INIT:
		{
			GameObject title = base.gameObject.transform.FindChild ("File").gameObject;
			title.GetComponent< UnityEngine.UI.Text > ().text = m_selectDemoTitle;
			
			GameObject scroll = base.gameObject.transform.FindChild ("DemoTitleScrollView").gameObject;
			scroll.SetActive( false );
			
			scroll = base.gameObject.transform.FindChild ("DemoFileScrollView").gameObject;
			scroll.SetActive( true );
			
			GameObject fileScroll = scroll;
			
			scroll = base.gameObject.transform.FindChild ("DemoKeyScrollView").gameObject;
			scroll.SetActive( false );

			m_isNext = false;
			m_isBack = false;

			// Old file icons are destroyed before the list is rebuilt, so coming back to this step
			// does not duplicate them.
			m_demoNameList.Clear();

			if( m_demoFileList.Count > 0 )
			{
				foreach( GameObject obj in m_demoFileList )
				{
					GameObject.Destroy( obj );
				}

				m_demoFileList.Clear();
			}
			
			string selectTilte = m_selectDemoTitle;
			
			foreach( string file in m_demoList )
			{
				string file_name = file;
				// Matches the title anywhere in the name, so the title "Op" also matches
				// "Shop_01".
				int titleNum = file_name.IndexOf( selectTilte );
				
				if( titleNum >= 0 )
				{
					bool add = m_demoNameList.Exists(x => x == file_name );
					if( add == false)
					{
						m_demoNameList.Add( file_name );
					}
				}
			}
			
			GameObject content = fileScroll.transform.FindChild ("Content").gameObject;


			foreach( string name in  m_demoNameList)
			{
				GameObject icon = GameObject.Instantiate(ResourceManager.Instance.Load("DemoIcon",typeof( GameObject ) ,"DemoIcon") ) as GameObject;
				GameObject text = icon.transform.FindChild ("Text").gameObject;
				text.GetComponent< UnityEngine.UI.Text > ().text = name;
				icon.transform.SetParent (content.transform);
				icon.name = name;
				icon.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
				{
					m_selectDemoFile = icon.name;
					m_isNext = true;
				});
				
				m_demoFileList.Add (icon);
			}

			m_step = DEMO_DEBUG_STEP.FILE_SELECT_UPDATE;
		}
		break;
			
		case DEMO_DEBUG_STEP.FILE_SELECT_UPDATE:
		{
			if( m_isNext )
			{
				m_step = DEMO_DEBUG_STEP.KEY_SELECT_INIT;
			}
			else if( m_isBack )
			{
				m_isBack = false;

				if( m_step == DEMO_DEBUG_STEP.DEMO_LIST_UPDATE )
				{
					return;
				}

				// Back returns to the title list, which only switches which scroll view is
				// visible.
				m_step = DEMO_DEBUG_STEP.TITLE_SELECT_INIT;
			}
		}
		break;
			
		case DEMO_DEBUG_STEP.KEY_SELECT_INIT:
		{
			// Destroys the key icons from the previous visit, for example after a demo has ended
			// and this step runs again.
			if( m_demoKeyList.Count > 0 )
			{
				foreach( GameObject obj in m_demoKeyList )
				{
					GameObject.Destroy( obj );
				}
				
				m_demoKeyList.Clear();
			}
			
			GameObject title = base.gameObject.transform.FindChild ("File").gameObject;
			title.GetComponent< UnityEngine.UI.Text > ().text = m_selectDemoFile;
			
			GameObject scroll = base.gameObject.transform.FindChild ("DemoTitleScrollView").gameObject;
			scroll.SetActive( false );
			
			scroll = base.gameObject.transform.FindChild ("DemoFileScrollView").gameObject;
			scroll.SetActive( false );
			
			scroll = base.gameObject.transform.FindChild ("DemoKeyScrollView").gameObject;
			scroll.SetActive( true  );
			
			GameObject content = scroll.transform.FindChild ("Content").gameObject;

			
			string path = m_selectDemoFile;
			

			// Loads the chosen file by its bare name from the Demo resource group and reads the
			// text from an instantiated copy.
			var loadedAsset = ResourceManager.Instance.Load(path , typeof(TextAsset),"Demo");
			TextAsset textasset = loadedAsset != null ? GameObject.Instantiate(loadedAsset) as TextAsset : null; 
			
			string text = string.Empty;
			
			if (textasset != null) 
			{
				text = textasset.text;
				// All line ends become CRLF: CRLF is folded to LF, then each LF is expanded back
				// to CRLF. Only after that is the two-character sequence backslash-n turned into a
				// lone LF, so it stays inside its line during the split below.
				text = text.Replace ("\r\n" , "\n").Replace ("\n" , "\r\n");
				text = text.Replace ("\\n" , "\n");
				text = text.Replace ("\t" , string.Empty );//タブスペースの削除
			}
			else
			{
				// On a failed load the object is scheduled for destruction, but this step still
				// runs to the end with empty text and builds no keys.
				onClose();
			}
			
			int read_len = text.Length;	//ロードしたデータ量
			List< string > lineList = new List<string> ();
			
			string line_message = string.Empty;
			
			bool receve = false;
			
			// Only a CR followed by LF ends a line. LF-only line ends were turned into CR LF above,
			// so a lone LF comes from an escaped "\n" and is kept inside the line, the character
			// after a lone CR is dropped, and a last line with no CRLF is added after the loop.
			for (int n = 0; n < read_len; n++)
			{
				string message = string.Empty;
				
				message += text[n];
				
				//メッセージの最後チャック
				if( receve == false && message == "\r" )
				{
					receve = true;
				}
				else if( receve == true && message == "\n" )
				{
					lineList.Add( line_message );
					line_message = string.Empty;
					receve = false;
				}
				else
				{
					if( message != string.Empty )
					{
						line_message += text[n];
					}
				}
			}

			if( line_message != string.Empty )
			{
				lineList.Add( line_message );
			}
			
			foreach( string demo_text in lineList )
			{
				// Two CRLFs in a row produce an empty entry, which is skipped here.
				if( demo_text == string.Empty )
				{
					continue;
				}

				// LastIndexOf takes the final [event] tag, so a line with two tags yields only the
				// text after the second one.
				int eventNum =  demo_text.LastIndexOf ("[event]");

				if( eventNum >= 0 )
				{
					string setStr = choiceDemoScript( demo_text , eventNum );
					// A tag with nothing after it, or one that ends right at "##", gets no icon.
					if( setStr.Length > 0 )
					{
						GameObject icon = GameObject.Instantiate(ResourceManager.Instance.Load("DemoIcon",typeof( GameObject ) ,"DemoIcon") ) as GameObject;
						GameObject txt = icon.transform.FindChild ("Text").gameObject;
						txt.GetComponent< UnityEngine.UI.Text > ().text = setStr;
						icon.transform.SetParent (content.transform);
						icon.name = setStr;
						icon.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
						{
							m_selectDemoKey = icon.name;
							m_isNext = true;
						});
						m_demoKeyList.Add( icon );
					}
				}
			}

			m_isNext = false;
			m_isBack = false;

			m_step = DEMO_DEBUG_STEP.KEY_SELECT_UPDATE;
		}
		break;
			
		case DEMO_DEBUG_STEP.KEY_SELECT_UPDATE:
		{
			if( m_isNext )
			{
				m_step = DEMO_DEBUG_STEP.DEMO_START;
			}
			else if( m_isBack )
			{
				m_isBack = false;

				if( m_step == DEMO_DEBUG_STEP.DEMO_LIST_UPDATE )
				{
					return;
				}

				// Back rebuilds the file list for the title that is still selected.
				m_step = DEMO_DEBUG_STEP.FILE_SELECT_INIT;
			}
		}
		break;
			
		case DEMO_DEBUG_STEP.DEMO_START:
		{
			// Demo is loaded on top of this browser, which stays alive to watch for the end of the
			// demo.
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive( "Demo" );
			Demo.Demo.SetParam( m_selectDemoFile , m_selectDemoKey , m_kind );

			m_isNext = false;
			m_isBack = false;

			//チュートリアル用にエフェクトを消しておく
			if( SingletonBehaviour<Tutorial>.Instance.IsEffAttention() )
			{
				SingletonBehaviour<Tutorial>.Instance.DeleteEffAttention();
			}

			m_step = DEMO_DEBUG_STEP.DEMO_UPDATE;
		}
		break;
			
		case DEMO_DEBUG_STEP.DEMO_UPDATE:
		{
			int step = Demo.Demo.GetStep();

			// At demo step 10, the kind button gets the attention effect; it is created only if
			// none exists and is removed when the demo ends.
			if( step == 10 )
			{
				if( SingletonBehaviour<Tutorial>.Instance.IsEffAttention() == false )
				{
					GameObject tuto_gameobj = m_kindButton;
					SingletonBehaviour<Tutorial>.Instance.SetEffAttention( tuto_gameobj , new Vector3(0 , 0 , -1)  , "Tutorial" , 1f , "Default" );
				}
			}

			// When the demo ends, Demo is closed and the key list is rebuilt for the same file, so
			// another key can be played.
			if( Demo.Demo.IsEndDemo() )
			{
				Demo.Demo.OnClose ();

				if( SingletonBehaviour<Tutorial>.Instance.IsEffAttention() )
				{
					SingletonBehaviour<Tutorial>.Instance.DeleteEffAttention();
				}

				//リストの先頭に戻る
				m_step = DEMO_DEBUG_STEP.KEY_SELECT_INIT;
			}
		}
		break;
			
		case DEMO_DEBUG_STEP.DEMO_LIST_UPDATE:
		{
			if( Demo.Demo.IsEndDemo() )
			{
				Demo.Demo.OnClose ();

				//リストの先頭に戻る
				m_step = ( m_selectDemoTitle != null ) ? DEMO_DEBUG_STEP.FILE_SELECT_INIT : DEMO_DEBUG_STEP.TITLE_SELECT_INIT;
			}
		}
		break;
		}
	}
}
