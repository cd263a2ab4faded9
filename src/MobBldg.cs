/*
 * Places a building as a sprite plate plus a separate shadow, both taken from pooled objects.
 * Create positions the root and asks FieldMapObjectCreator for a plate and a shadow in that order.
 * The callback uses ResultObjects[0] as the plate and [1] as the shadow, sizes both from the
 * MobBldgDetail, and sets the sprite and animation. Final returns both objects to the pool and
 * sets isRemove, so a callback that arrives later does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;
using GameObjectExtensions;

/*
 * 建物配置位置クラス
 */
public class MobBldg : FieldMapObjectBase {
	
	// スプライトのオブジェクト
	private GameObject					spritePlate;
	/// <summary>
	/// Parented to the root's parent rather than the root, so it does not take on the plate's
	/// scale.
	/// </summary>
	private GameObject					shadow;
	// 根元の位置
	private Vector3						rootPosition = Vector3.zero;
	// 削除フラグ
	private bool						isRemove;

	/*
	 * 初期化
	 */
	public override void Init( string _rootName, GameObject _parent ) {
		base.Init( _rootName, _parent );
		
		this.spritePlate = null;
	}
	
	/*
	 * 削除
	 */
	public override void Final(){
		
		// 板オブジェクトの削除
		if( null != this.spritePlate && null != FieldMapObjectCreator.Instance ) {
			FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgPlate, this.spritePlate.GetInstanceID() );
		}
		if( null != this.shadow && null != FieldMapObjectCreator.Instance ) {
			FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgShadow, this.shadow.GetInstanceID() );
		}

		this.isRemove = true;
		
		base.Final();
	}

	/*
	 * モブ建物生成
	 */
	public void Create( MobBldgDetail _detail, Vector3 _position ) {

		// Returns without sending a request when the root or the creator is missing.
		if( null == this.rootObject ) {
			return;
		}
		if( null == FieldMapObjectCreator.Instance ) {
			return;
		}

		this.rootPosition = _position;
		this.rootObject.transform.position = this.rootPosition;

		// スプレッドシートの情報からテクスチャ変更
		List<FieldMapObjectType> resourceType = new List<FieldMapObjectType>();
		resourceType.Add( FieldMapObjectType.BldgPlate );
		resourceType.Add( FieldMapObjectType.BldgShadow );
		// The order BldgPlate then BldgShadow fixes the indices read in loadEndDelegate.
		FieldMapObjectCreator.Instance.Request( resourceType, true, new FieldMapCreateEndDelegate( this.loadEndDelegate ), _detail );

		this.isRemove = false;
	}

	/*
	 * 生成終了コールバック
	 */
	private void loadEndDelegate( FieldMapCreateRequest _request ) {
		// Ignores the result after Final (isRemove or isFinal), on a failed load, or when the root
		// or creator is gone.
		if( true == this.isRemove ) {
			return;
		}
		if( true == _request.IsFailed ) {
			return;
		}
		if( null == this.rootObject ) {
			return;
		}
		if( null == FieldMapObjectCreator.Instance ) {
			return;
		}
		if( true == this.isFinal ) {
			return;
		}

		MobBldgDetail detail = _request.Data as MobBldgDetail;
		this.spritePlate = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgPlate, _request.ResultObjects[0] );
		this.shadow = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgShadow, _request.ResultObjects[1] );
		string name = FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgPlate );
		this.spritePlate.transform.name = name;
		this.spritePlate.name = name;
		this.spritePlate.SetLayerRecursively( "Map3D" );
		// The plate is reset to the root's origin and rotation and scaled by the detail's building
		// scale.
		this.spritePlate.transform.parent = this.rootObject.transform;
		this.spritePlate.transform.localEulerAngles = Vector3.zero;
		this.spritePlate.transform.localPosition = Vector3.zero;
		this.spritePlate.transform.localScale = new Vector3( detail.BldgScaleX, detail.BldgScaleY, detail.BldgScaleZ );
		name = FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgShadow );
		this.shadow.transform.name = name;
		this.shadow.name = name;
		this.shadow.transform.parent = this.rootObject.transform.parent;
		// The shadow sits beside the root, at the root's local position plus the detail's offset.
		this.shadow.transform.localPosition = this.rootObject.transform.localPosition + new Vector3( detail.BldgShadowOffsetX, detail.BldgShadowOffsetY, detail.BldgShadowOffsetZ );
		this.shadow.transform.localScale = new Vector3( detail.BldgShadowScaleX, detail.BldgShadowScaleY, detail.BldgShadowScaleZ );
		
		ChangeSprite( detail );
		
		this.spritePlate.SetActive( true );
		this.shadow.SetActive( true );

		// アニメーションコンポーネントを取得
		Animation anim = this.spritePlate.GetComponent<Animation>();
		if( null != anim ) {
			// A UseAnimation of 0 stops the clip. Any other value plays treeAnimation from a
			// random time between 0.5 and the clip length, so buildings created together start at
			// different phases.
			if( 0 == detail.UseAnimation ) {
				anim.Stop();
			} else {
				// アニメーションを再生する
				anim.Play( "treeAnimation" );
				anim[ "treeAnimation" ].time = UnityEngine.Random.Range( 0.5f, anim[ "treeAnimation" ].length );
			}
		}
	}

	/*========================================================================================*/
	/* スプライト変更																			*/
	/*========================================================================================*/
	private void ChangeSprite( MobBldgDetail _detail ) {
		
		Sprite texture = null;
		string resourceName = "map_bldg_mob_atlas";
		// Loads the named sprite from the map_bldg_mob_atlas resource. A null or non-Sprite result
		// leaves texture null, which clears the renderer's sprite.
		UnityEngine.Object resource = ResourceManager.Instance.LoadAll( resourceName, _detail.BldgTextureName, typeof(Sprite), FieldMap.ResourcesTagName );
		if( resource != null ) {
			texture = resource as Sprite;
		}
		SpriteRenderer spriteRenderer = this.spritePlate.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = texture;
	}
}
