using System.Collections.Generic;
using System.Text;
using MiniJSON;

/// <summary>
/// ローカルキャッシュ
/// PrefsよりPrivateにしやすいしステマしやすいので
/// </summary>
public class LocalCache : PRIROVEL.Engine.SingletonBehaviour<LocalCache>
{
	/// <summary>
	/// キャッシュファイル名
	/// </summary>
	private static string saveFileName = "prirovel12.s";

	/// <summary>
	/// 保存先のパスにセーブデータが存在するかどうか
	/// </summary>
	/// <returns></returns>
	private static bool isSaveDataExists(string _fileName)
	{
		return System.IO.File.Exists(Platform.DocumentPath + "/" + _fileName);
	}

	/// <summary>
	/// セーブデータ
	/// </summary>
	private Dictionary<string,object> cache;

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void initialize()
	{
		//インスタンス後に呼ばないとIsValidが動かない
		base.initialize();

		// An empty cache is kept when no file exists, the file is empty, or the JSON fails to
		// parse.
		cache = new Dictionary<string,object>();
		load();
	}

	/// <summary>
	/// セーブデータを保存
	/// </summary>
	private void save()
	{
		if(cache==null)
		{
			return;
		}

		// Every Add and Remove writes the whole cache back to the file.
		string data = MiniJSON.Json.Serialize(cache);

		byte[] buffer = Encoding.UTF8.GetBytes(data);

		SaveData.save(saveFileName,buffer,0,string.Empty);
	}

	/// <summary>
	/// セーブデータを読み込む
	/// </summary>
	private void load()
	{
		byte[] buffer = null;
		ushort lastBootVersion = 0;

		// 保存先のパスにセーブデータがない場合は終了
		if(!isSaveDataExists(saveFileName))
		{
			return;
		}

		SaveData.load(saveFileName,out buffer, out lastBootVersion,string.Empty);

		if(buffer==null)
		{
			// 本来ならばここにはこないはずだろと思うが
			return;
		}

		// バッファからjsonに戻す
		string data = Encoding.UTF8.GetString(buffer);

		object obj = Json.Deserialize(data);

		if(obj==null)
		{
			// パース不能
			return;
		}

		// A JSON root that is not an object turns the cache into null, and later calls on it then
		// fail.
		cache = obj as Dictionary<string,object>;
	}

	/// <summary>
	/// 要素の追加
	/// </summary>
	/// <param name="_key">キー</param>
	/// <param name="_value">格納するモノ</param>
	public void Add(string _key,object _value)
	{
		// すでに存在してたら置き換えしないといけないので
		if(ContainsKey(_key))
		{
			// The indexer replaces an existing value; Add alone would throw on a duplicate key.
			cache[_key] = _value;
		}
		else
		{
			cache.Add(_key,_value);
		}

		//保存
		save();
	}

	/// <summary>
	/// 要素の削除
	/// </summary>
	/// <param name="_key"></param>
	public void Remove(string _key)
	{
		cache.Remove(_key);

		//保存
		save();
	}

	/// <summary>
	/// 指定したキーの値を取得
	/// </summary>
	/// <param name="_key">探すキー</param>
	/// <returns>指定したキーの値</returns>
	public object Get(string _key)
	{
		object obj = null;

		if(ContainsKey(_key))
		{
			obj = cache[_key];
		}

		return obj;
	}

	/// <summary>
	/// 指定したキーが存在するかどうか
	/// </summary>
	/// <param name="_key"></param>
	/// <returns></returns>
	public bool ContainsKey(string _key)
	{
		// The key must not be null; Dictionary throws on a null key.
		return cache.ContainsKey(_key);
	}
}
