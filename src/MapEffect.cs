/*
 * A field map object that wraps one pooled effect instance, obtained from FieldMapObjectCreator by
 * type. Create records the type and requests the object asynchronously. loadEndDelegate parents
 * the returned instance under rootObject and leaves the root inactive, and Final hands the
 * instance back to the creator by instance ID. Update and LateUpdate only forward to the base
 * class.
 */
using UnityEngine;
using GameObjectExtensions;
using PRIROVEL.Engine;
using System.Collections.Generic;

/// <summary>
/// エフェクト判定用.
/// </summary>
public class MapEffect : FieldMapObjectBase
{
	/// <summary>
	/// エフェクトのデフォルトの大きさ.
	/// </summary>
	private	const	float	EffectScale		= 1.0f;

	/// <summary>
	/// エフェクトオブジェクト.
	/// </summary>
	protected GameObject effect;
	/// <summary>
	/// SpriteStudio.
	/// </summary>
	protected SpriteStudio spriteStudio;
	/// <summary>
	/// オブジェクトタイプ.
	/// </summary>
	FieldMapObjectType objectType = FieldMapObjectType.MapEffect1;



	/// <summary>
	/// SpriteStudio プロパティ.
	/// </summary>
	public SpriteStudio SpriteStudio
	{
		get{ return spriteStudio; }
	}

	/// <summary>
	/// オブジェクトタイプ プロパティ.
	/// </summary>
	public FieldMapObjectType ObjectType
	{
		get{ return objectType; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="_rootName">Root name.</param>
	/// <param name="_parent">Parent.</param>
	public override void Init(string _rootName, GameObject _parent)
	{
		base.Init(_rootName, _parent);
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public override void Final()
	{
		spriteStudio = null;

		if (effect != null)
		{
			// The instance is returned under the type it was requested with, so objectType must
			// not change between Create and Final.
			if ( SingletonBehaviour<FieldMapObjectCreator>.Instance != null )
			{
				SingletonBehaviour<FieldMapObjectCreator>.Instance.UnUseObject(objectType, effect.GetInstanceID());
			}
		}


		base.Final();
	}

	/// <summary>
	/// エフェクトの作成.
	/// </summary>
	/// <param name="_type">オブジェクトタイプ.</param>
	/// <param name="_searchCache">キャッシュの中を検索するか.</param>
	public	void Create( FieldMapObjectType _type, bool _searchCache )
	{
		// Loading is asynchronous: effect and spriteStudio stay null until loadEndDelegate runs.
		objectType = _type;
		List<FieldMapObjectType> list = new List<FieldMapObjectType>();
		list.Add(objectType);
		SingletonBehaviour<FieldMapObjectCreator>.Instance.Request(list, _searchCache, loadEndDelegate);
	}

	/// <summary>
	/// 作成完了.
	/// </summary>
	/// <param name="_request">Request.</param>
	void loadEndDelegate( FieldMapCreateRequest _request )
	{
		// A failed load, a root already released, or a missing creator leaves effect unset, so
		// Final then returns nothing to the creator.
		if( _request.IsFailed ){ return; }

		if( rootObject == null ){ return; }

		if ( SingletonBehaviour<FieldMapObjectCreator>.Instance == null )
		{ return; }

		Vector3 position = rootObject.transform.position;
		Vector3 eulerAngles = rootObject.transform.eulerAngles;
		Vector3 scale = rootObject.transform.localScale;

		// The root is reset to identity before parenting, so the effect's transform is set against
		// an untransformed parent. The saved position, rotation and scale are restored afterwards.
		rootObject.transform.position = Vector3.zero;
		rootObject.transform.eulerAngles = Vector3.zero;
		rootObject.transform.localScale = Vector3.one;

		// Only the first result is used, because Create requests a single type.
		effect = SingletonBehaviour<FieldMapObjectCreator>.Instance.UseObject(objectType, _request.ResultObjects[0]);

		spriteStudio = effect.GetComponent< SpriteStudio >();

		effect.transform.parent = rootObject.transform;
		effect.SetLayerRecursively("Map3D");
		effect.transform.localScale = EffectScale * Vector3.one;
		effect.SetActive(true);


		rootObject.transform.position = position;
		rootObject.transform.eulerAngles = eulerAngles;
		rootObject.transform.localScale = scale;
		// The root ends inactive while the effect itself is active, so nothing shows until
		// rootObject is activated.
		rootObject.SetActive(false);
	}


	/// <summary>
	/// 更新.
	/// </summary>
	/// <param name="_camera">カメラ.</param>
	/// <param name="_uiCamera">UIカメラ.</param>
	/// <param name="_deltaTime">経過時間.</param>
	public override void Update(UnityEngine.Camera _camera, UnityEngine.Camera _uiCamera, float _deltaTime)
	{
		base.Update(_camera, _uiCamera, _deltaTime);
	}

	/// <summary>
	/// 更新後.
	/// </summary>
	/// <param name="_camera">カメラ.</param>
	/// <param name="_uiCamera">UIカメラ.</param>
	/// <param name="_deltaTime">経過時間.</param>
	public override void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
		base.LateUpdate(_camera, _uiCamera, _deltaTime);
	}
}
