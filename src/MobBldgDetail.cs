using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background building with scale, shadow scale and shadow offset, but no location, name offset or
/// effect, unlike LocationBldgDetail.
/// </summary>
public class MobBldgDetail : DetailBase
{
	public MobBldgDetail () {}
	public MobBldgDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all twelve fields; each X, Y, Z part must be listed.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MobBldgDetail ()
		{
			mobBldgNo = mobBldgNo,
			bldgTextureName = bldgTextureName,
			bldgScaleX = bldgScaleX,
			bldgScaleY = bldgScaleY,
			bldgScaleZ = bldgScaleZ,
			bldgShadowScaleX = bldgShadowScaleX,
			bldgShadowScaleY = bldgShadowScaleY,
			bldgShadowScaleZ = bldgShadowScaleZ,
			bldgShadowOffsetX = bldgShadowOffsetX,
			bldgShadowOffsetY = bldgShadowOffsetY,
			bldgShadowOffsetZ = bldgShadowOffsetZ,
			useAnimation = useAnimation
		};
	}
	public int			MobBldgNo				{ get { return mobBldgNo; } }
	public string		BldgTextureName			{ get { return bldgTextureName; } }
	public float		BldgScaleX				{ get { return bldgScaleX; } }
	public float		BldgScaleY				{ get { return bldgScaleY; } }
	public float		BldgScaleZ				{ get { return bldgScaleZ; } }
	public float		BldgShadowScaleX		{ get { return bldgShadowScaleX; } }
	public float		BldgShadowScaleY		{ get { return bldgShadowScaleY; } }
	public float		BldgShadowScaleZ		{ get { return bldgShadowScaleZ; } }
	public float		BldgShadowOffsetX		{ get { return bldgShadowOffsetX; } }
	public float		BldgShadowOffsetY		{ get { return bldgShadowOffsetY; } }
	public float		BldgShadowOffsetZ		{ get { return bldgShadowOffsetZ; } }
	public int			UseAnimation			{ get { return useAnimation; } }
	
	private	int		mobBldgNo						= 0 ;
	private string		bldgTextureName					= string.Empty ;  //建物テクスチャ名
	/// <summary>
	/// Scales default to 0, not 1, when the row omits them.
	/// </summary>
	private	float	bldgScaleX						= 0 ;  //建物サイズX
	private	float	bldgScaleY						= 0 ;  //建物サイズY
	private	float	bldgScaleZ						= 0 ;  //建物サイズZ
	private	float	bldgShadowScaleX				= 0 ;  //影サイズX
	private	float	bldgShadowScaleY				= 0 ;  //影サイズY
	private	float	bldgShadowScaleZ				= 0 ;  //影サイズZ
	private	float	bldgShadowOffsetX				= 0 ;  //建物影オフセットX
	private	float	bldgShadowOffsetY				= 0 ;  //建物影オフセットY
	private	float	bldgShadowOffsetZ				= 0 ;  //建物影オフセットZ
	/// <summary>
	/// An int, not a bool; the row's value is kept as is.
	/// </summary>
	private	int		useAnimation					= 0 ;  //建物アニメ
}
