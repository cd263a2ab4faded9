//MasterManager[Master.cs]
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using PRIROVEL.Engine;
using PRIROVEL.Utility;

// マスターデータ
public class Master : SingletonBehaviour<Master>
{
	override protected void initialize()
	{
		base.initialize();
		// Stays false until Add or a parse coroutine finishes.
		parseEnd = false;
		entityList = new List<EntityBase>();
	}

	// マスターデータ全消去
	public void Clear()
	{
		entityList.Clear();
	}

	// マスターデータ追加
	public void Add(string _json)
	{
		// Each top-level JSON key names a table. Its entity type is that name minus two
		// characters, camel-cased and suffixed with Entity; unknown types are skipped with a
		// warning. An existing entity of the same type is removed before the new one is built and
		// appended.
		object parseData = Json.Deserialize(_json);
		Dictionary<string, object> table = parseData as Dictionary<string, object>;
	
		// テーブル毎にエンティティ生成
		foreach( KeyValuePair<string, object> pair in table )
		{
			string key = pair.Key + string.Empty;
			Dictionary<string, object> tbl = pair.Value as Dictionary<string, object>;

			// エンティティ作成
			string entityName = key.Substring(2); // 先頭2文字削除
			entityName = Text.ConvertCamelCase('_', entityName);
			entityName += "Entity";
			Type t = Type.GetType(entityName);
			if( t == null )
			{
				Debug.LogWarning("not found entity:" + entityName);
				continue;
			}

			// 既に登録磁場無敵いたら上書きする
			for( int i = 0; i < entityList.Count; ++i )
			{
				EntityBase data = entityList[i];
				if( data.GetType() == t )
				{
					entityList.Remove(data);
					Debug.Log("refresh master:" + data.GetType().Name);
					break;
				}
			}
		
			// テーブル毎のボディ作成
			EntityBase entity = Activator.CreateInstance(t, tbl) as EntityBase;
			entity.MakeList(tbl);
			entityList.Add(entity);

			tbl = null;
		}
		_json = null;
		parseEnd = true;
	}

	/// 追加完了コールバック
	public delegate void AddCallback(object _data);
	AddCallback func;
	object data;

	// マスターデータ追加
	public void AddAsync(ref string _json, AddCallback _func, object _data = null)
	{
		// StopCoroutine with a string only stops coroutines started with that same string, so
		// parse must be started by name for a running parse to be cancelled here; its callback and
		// data are then replaced.
		StopCoroutine("parse");
		parseEnd = false;
		func = _func;
		data = _data;
		StartCoroutine("parse", _json);
	}
	IEnumerator parse(string _json)
	{
		object parseData = Json.Deserialize(_json);
		Dictionary<string, object> table = parseData as Dictionary<string, object>;
	
		// テーブル毎にエンティティ生成
		foreach( KeyValuePair<string, object> pair in table )
		{
			string key = pair.Key + string.Empty;
			Dictionary<string, object> tbl = pair.Value as Dictionary<string, object>;

			// エンティティ作成
			string entityName = key.Substring(2); // 先頭2文字削除
			entityName = Text.ConvertCamelCase('_', entityName);
			entityName += "Entity";
			Type t = Type.GetType(entityName);
			if( t == null )
			{
				Debug.LogWarning("not found entity:" + entityName);
				continue;
			}

			// 既に登録磁場無敵いたら上書きする
			for( int i = 0; i < entityList.Count; ++i )
			{
				EntityBase ent = entityList[i];
				if( ent.GetType() == t )
				{
					entityList.Remove(ent);
					Debug.Log("refresh master:" + ent.GetType().Name);
					break;
				}
			}

			int returnCount = 300;
			
			// テーブル毎のボディ作成
			EntityBase entity = Activator.CreateInstance(t, tbl) as EntityBase;
			// The entity joins entityList only after all its batches finish; since the old one was
			// removed above, FindEntity returns null for this type while the batches run.
			yield return StartCoroutine(entity.MakeListAsync(tbl, returnCount));
			entityList.Add(entity);

			tbl = null;
		}
		// Set only after every table is done; the callback then runs once with the data given to
		// AddAsync.
		parseEnd = true;

		// Equals(null) also catches a target that is a destroyed Unity object, which compares
		// equal to null while the reference itself is not null. A static method has no target.
		if( func != null && ( func.Target == null || !func.Target.Equals(null) ) ) 
		{
			func(data);
		}

		func = null;
		data = null;
		_json = null;
	}

	// エンティティ取得
	public Type FindEntity<Type>()where Type : EntityBase
	{
		// Type is the generic parameter. Returns the first entity assignable to it, so a subclass
		// also matches, or null with a warning.
		Type retEntity = null;
		for( int i = 0; i < entityList.Count; ++i )
		{
			EntityBase data = entityList[i];
			if( data is Type )
			{
				retEntity = (Type)data;
				break;
			}
		}

		if( retEntity == null )
		{
			Debug.LogWarning("not found entity" + typeof(Type).Name);
		}
		return retEntity;

	}

	// 解析終了か
	public bool ParseEnd
	{
		get{ return parseEnd; }
	}

	List<EntityBase> entityList;
	bool parseEnd;

}
