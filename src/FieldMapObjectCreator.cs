/*
 * Pools prefab instances by object type and fulfils creation requests on a later frame. Request
 * queues a list of types with a callback. Update drains the queue, and execute either reuses an
 * unused pooled object (when SearchCache is set) or loads and instantiates a new one, recording
 * its instance ID in ResultObjects before calling the callback. Callers then claim objects by type
 * and instance ID with UseObject and return them with UnUseObject, which hides them and moves them
 * back under the creator. Pooled objects are destroyed only in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップのオブジェクト(プレハブ)を作って使い回すクラス.
/// Request で積んだリクエストは次の Update で用意され、コールバックに ResultObjects が渡される.
/// 使う側は UseObject で取り出し、いらなくなったら UnUseObject で返す.
/// </summary>
public class FieldMapObjectCreator : SingletonBehaviour<FieldMapObjectCreator>
{
	/// <summary>
	/// プールしているオブジェクト.
	/// </summary>
	private class PoolObject
	{
		/// <summary>
		/// Compares equal to null once Unity destroys it elsewhere; such entries are pruned during
		/// lookups.
		/// </summary>
		public GameObject Object;
		/// <summary>
		/// Only UseObject sets this. Creation and UnUseObject leave it false.
		/// </summary>
		public bool IsUse;
	}

	/// <summary>
	/// 種類ごとのリソース名.
	/// </summary>
	private static readonly Dictionary<FieldMapObjectType, string> ResourceNames = new Dictionary<FieldMapObjectType, string>()
	{
		{ FieldMapObjectType.Map3D_1,			"Map3D_1" },
		{ FieldMapObjectType.Map3D_2,			"Map3D_2" },
		{ FieldMapObjectType.Map3D_3,			"Map3D_3" },
		{ FieldMapObjectType.Map3D_4,			"Map3D_4" },
		{ FieldMapObjectType.TouchMask,			"TouchMask" },
		{ FieldMapObjectType.BldgPlate,			"BldgPlate" },
		{ FieldMapObjectType.BldgShadow,		"BldgShadow" },
		{ FieldMapObjectType.BldgName,			"BldgName" },
		{ FieldMapObjectType.BldgState,			"BldgState" },
		{ FieldMapObjectType.BldgEvent,			"BldgEvent" },
		{ FieldMapObjectType.CharaPopIcon,		"CharaPopIcon" },
		{ FieldMapObjectType.PlayerText,		"PlayerText" },
		{ FieldMapObjectType.Arrow,				"Arrow" },
		{ FieldMapObjectType.ArrowName,			"ArrowName" },
		{ FieldMapObjectType.MiniMapLocation,	"MiniMapLocation" },
		{ FieldMapObjectType.MiniMapCharacter,	"MiniMapCharacter" },
		{ FieldMapObjectType.MapEffect1,		"MapEffect1" },
	};

	/// <summary>
	/// Each type maps to every instance created for it, both used and unused.
	/// </summary>
	private Dictionary<FieldMapObjectType, List<PoolObject>> pool;
	/// <summary>
	/// Queue of pending requests in arrival order, drained in Update.
	/// </summary>
	private List<FieldMapCreateRequest> requestList;

	protected override void initialize()
	{
		base.initialize();

		pool = new Dictionary<FieldMapObjectType, List<PoolObject>>();
		requestList = new List<FieldMapCreateRequest>();
	}

	protected override void OnDestroy()
	{
		// Pending requests are dropped without their callbacks being called.
		requestList.Clear();
		foreach (List<PoolObject> list in pool.Values)
		{
			foreach (PoolObject item in list)
			{
				if (item.Object != null)
				{
					Destroy(item.Object);
				}
			}
		}
		pool.Clear();

		base.OnDestroy();
	}

	/// <summary>
	/// 種類のリソース名.
	/// </summary>
	public string GetResourceName(FieldMapObjectType _type)
	{
		string name;
		if (ResourceNames.TryGetValue(_type, out name))
		{
			return name;
		}
		// A type missing from the table falls back to its enum name.
		return _type.ToString();
	}

	/// <summary>
	/// リソース名から種類を引く. 知らない名前はマップエフェクトとする.
	/// </summary>
	public FieldMapObjectType GetFieldMapObjectType(string _resourceName)
	{
		foreach (KeyValuePair<FieldMapObjectType, string> pair in ResourceNames)
		{
			if (pair.Value == _resourceName)
			{
				return pair.Key;
			}
		}
		// Linear scan of the table. An unknown name maps to MapEffect1.
		return FieldMapObjectType.MapEffect1;
	}

	/// <summary>
	/// 生成リクエスト. _searchCache が true なら使っていないオブジェクトを使い回し、false なら必ず新しく作る.
	/// </summary>
	public void Request(List<FieldMapObjectType> _types, bool _searchCache, FieldMapCreateEndDelegate _func, object _data = null)
	{
		// Null only before initialize has run; in that case the request is dropped and its
		// callback never fires.
		if (requestList == null)
		{
			return;
		}

		FieldMapCreateRequest request = new FieldMapCreateRequest();
		// The types are copied, so later changes to the caller's list do not affect the queued
		// request.
		request.Types.AddRange(_types);
		request.SearchCache = _searchCache;
		request.Func = _func;
		request.Data = _data;
		requestList.Add(request);
	}

	/// <summary>
	/// 用意したオブジェクトを使う.
	/// </summary>
	public GameObject UseObject(FieldMapObjectType _type, int _instanceId)
	{
		PoolObject item = find(_type, _instanceId);
		if (item == null)
		{
			return null;
		}
		item.IsUse = true;
		return item.Object;
	}

	/// <summary>
	/// 使い終わったオブジェクトを返す.
	/// </summary>
	public void UnUseObject(FieldMapObjectType _type, int _instanceId)
	{
		PoolObject item = find(_type, _instanceId);
		if (item == null)
		{
			return;
		}
		item.IsUse = false;
		// Hiding the object and moving it under the creator keeps it alive if its former parent is
		// destroyed.
		item.Object.SetActive(false);
		item.Object.transform.SetParent(this.transform, false);
	}

	private PoolObject find(FieldMapObjectType _type, int _instanceId)
	{
		List<PoolObject> list;
		if (!pool.TryGetValue(_type, out list))
		{
			return null;
		}
		// 親ごと壊されたオブジェクトはここで捨てる.
		list.RemoveAll(item => item.Object == null);
		// Matches on the Unity instance ID, which is the value execute puts in ResultObjects.
		foreach (PoolObject item in list)
		{
			if (item.Object.GetInstanceID() == _instanceId)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// リソースを読み込んで1つ作り、プールに入れる.
	/// </summary>
	private PoolObject create(FieldMapObjectType _type)
	{
		string resourceName = GetResourceName(_type);
		// Loads under the field map resource tag. A missing resource returns null, and execute
		// marks the request as failed.
		Object resource = ResourceManager.Instance.Load(resourceName, typeof(GameObject), FieldMap.ResourcesTagName);
		if (resource == null)
		{
			return null;
		}
		GameObject obj = Instantiate(resource) as GameObject;
		if (obj == null)
		{
			return null;
		}
		obj.name = resourceName;
		// Stays inactive under the creator until the caller takes it with UseObject and places it.
		obj.SetActive(false);
		obj.transform.SetParent(this.transform, false);

		PoolObject item = new PoolObject();
		item.Object = obj;
		item.IsUse = false;

		List<PoolObject> list;
		if (!pool.TryGetValue(_type, out list))
		{
			list = new List<PoolObject>();
			pool.Add(_type, list);
		}
		list.Add(item);
		return item;
	}

	/// <summary>
	/// 使っていないオブジェクトを探す(同じリクエストで選んだものは除く).
	/// </summary>
	private PoolObject searchUnused(FieldMapObjectType _type, List<PoolObject> _selected)
	{
		List<PoolObject> list;
		if (!pool.TryGetValue(_type, out list))
		{
			return null;
		}
		// Entries whose objects were destroyed are removed before searching.
		list.RemoveAll(item => item.Object == null);
		foreach (PoolObject item in list)
		{
			// Skipping already selected items stops one request from receiving the same object
			// twice. For example, [Arrow, Arrow] with one free Arrow gets that one plus a newly
			// created one.
			if (item.IsUse || _selected.Contains(item))
			{
				continue;
			}
			return item;
		}
		return null;
	}

	private void execute(FieldMapCreateRequest _request)
	{
		// Objects already chosen for this request.
		List<PoolObject> selected = new List<PoolObject>();
		foreach (FieldMapObjectType type in _request.Types)
		{
			PoolObject item = null;
			if (_request.SearchCache)
			{
				item = searchUnused(type, selected);
			}
			if (item == null)
			{
				item = create(type);
			}
			if (item == null)
			{
				// Stops at the first type that cannot be made. ResultObjects keeps the IDs of
				// earlier types, and the callback still runs with IsFailed set.
				_request.IsFailed = true;
				break;
			}
			selected.Add(item);
			_request.ResultObjects.Add(item.Object.GetInstanceID());
		}

		if (_request.Func != null)
		{
			_request.Func(_request);
		}
	}

	private void Update()
	{
		if (requestList == null || requestList.Count <= 0)
		{
			return;
		}

		// コールバックの中で積まれたリクエストは次のフレームで処理する.
		int count = requestList.Count;
		// The count is taken before the loop, so requests queued during callbacks wait for the
		// next frame. The second condition guards against the list shrinking.
		for (int i = 0; i < count && requestList.Count > 0; i++)
		{
			// Taking from the head handles requests in the order they were queued.
			FieldMapCreateRequest request = requestList[0];
			requestList.RemoveAt(0);
			execute(request);
		}
	}
}
