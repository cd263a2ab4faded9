using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 特殊クエストをキャッシュするクラス
/// </summary>
public class SpQuestCache : MonoBehaviour 
{
	#region static variables

	/// <summary>
	/// 特殊クエストのデータの保存先
	/// </summary>
	static List<SpQuestClass> questClass = new List<SpQuestClass>();

	#endregion

	#region constructor

	void Awake()
	{
		// Keeps this object across scene loads. The quest list is static, so it survives either
		// way.
		DontDestroyOnLoad (this);
	}

	#endregion

	#region life cycle

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	#endregion

	#region static properties
	/// <summary>
	/// 特殊クエストの情報のリスト
	/// </summary>
	public static List<SpQuestClass> SpQuestClassList
	{
		get
		{
			return questClass;
		}
	}
	#endregion

	/// <summary>
	/// 追加
	/// </summary>
	/// <param name="quest">Quest.</param>
	public static void Add(SpQuestClass quest)
	{
		questClass.Add(quest);
	}

	/// <summary>
	/// Add the specified jsonString.
	/// </summary>
	/// <param name="jsonString">Json string.</param>
	public static void Add(string jsonString)
	{
		// The JSON must be a top-level array; any other shape fails the cast, and if
		// deserialisation gives null the call does nothing.
		IList jsonObj = (IList)Json.Deserialize(jsonString);
		Add(jsonObj);
	}

	/// <summary>
	/// Add the specified list.
	/// </summary>
	/// <param name="list">List.</param>
	public static void Add(IList list)
	{
		if (list == null)
		{
			return;
		}

		foreach (var item in list)
		{
			// Each element must be a JSON object; the quest number is read from "specialNo", not
			// "eventSpecialNo".
			Dictionary<string, object> dict = (Dictionary<string, object>)item;
			var eventSpecialNo = JsonUtil.getIntValue (dict, "specialNo");

			SpQuestClass classData = new SpQuestClass (eventSpecialNo);
			classData.EventSpecialNo   = eventSpecialNo;

			// Duplicates are not checked here, unlike AddNewQuest, so the same number can appear
			// more than once.
			questClass.Add(classData);
		}
	}
	
	/// <summary>
	/// questNoの特殊クエストを削除する
	/// 見つからない場合は何もしない
	/// </summary>
	/// <returns>成功したか？</returns>
	/// <param name="questNo">特殊クエスト番号</param>
	public static bool Remove(int questNo)
	{
		// Uses value equality on the number, and removes only the first match. The result is true
		// even when nothing was found.
		questClass.Remove( new SpQuestClass(questNo) );
		return true;
	}

	/// <summary>
	/// 特殊クエスト番号を指定して、特殊クエストの情報を取得
	/// </summary>
	/// <returns>見つからなかった場合は、null</returns>
	/// <param name="eventSpecialNo">特殊クエスト番号</param>
	public static SpQuestClass Find(int eventSpecialNo)
	{
		SpQuestClass ret = questClass.Find(quest => quest.EventSpecialNo == eventSpecialNo);
		return ret;
	}

	/// <summary>
	/// 特殊クエスト番号とキーリストを指定して、
	/// Keyをキーにハッシュテーブルを返す
	/// </summary>
	/// <returns>The get.</returns>
	/// <param name="eventSpecialNo">特殊クエスト番号</param>
	/// <param name="keys">キーリスト</param>
	public static Hashtable Get(int eventSpecialNo, List<string> keys)
	{
		Hashtable ret = new Hashtable();

		SpQuestClass data = Find( eventSpecialNo );
		if ( data == null )
		{
			Debug.LogWarning("questNo [ " + eventSpecialNo + " ] is not found.");
		}
		else
		{
			foreach (string key in keys)
			{
				// Hashtable.Add throws if the key list contains a duplicate key. Unknown keys map
				// to an empty string.
				ret.Add(key, data.Get(key));
			}
		}
		
		return ret;
	}

	/// <summary>
	/// 特殊クエスト番号と、ハッシュテーブル Key と Valueを指定して、
	/// Keyに対応するValueを内部変数に登録する
	/// </summary>
	/// <returns><c>true</c>, if set was successful, <c>false</c> otherwise.</returns>
	/// <param name="eventSpecialNo">特殊クエスト番号</param>
	/// <param name="hash">Hash.</param>
	public static bool Set(int eventSpecialNo, Hashtable hash)
	{
		SpQuestClass data = Find( eventSpecialNo );
		if ( data == null )
		{
			Debug.LogWarning("questNo [ " + eventSpecialNo + " ] is not found.");
			return false;
		}
		
		foreach (string key in hash.Keys)
		{
			// Set's return value is ignored, so unknown keys are skipped after a warning while the
			// method still returns true. A null value throws.
			data.Set(key,hash[key].ToString());
		}

		return true;
	}

	/// <summary>
	/// 特殊クエストを新しく登録 
	/// </summary>
	/// <returns>成功したか？</returns>
	/// <param name="eventSpecialNo">特殊クエスト番号</param>
	public static bool AddNewQuest(int eventSpecialNo)
	{
		// Adds the quest only when its number is not already present, and returns false for a
		// duplicate.
		SpQuestClass data = Find( eventSpecialNo );
		if ( data == null )
		{
			SpQuestClass newData = new SpQuestClass(eventSpecialNo);
			questClass.Add(newData);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 特殊クエストデータをクリアする
	/// </summary>
	public static void Clear()
	{
		questClass.Clear();
	}
}
