using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placement and look of one building at a map location, joined to LocationDetail through
/// locationNo.
/// </summary>
public class LocationBldgDetail : DetailBase
{
	/// <summary>
	/// Clone builds on this empty constructor, so every float starts at 0 before the copy sets it.
	/// </summary>
	public LocationBldgDetail () {}
	public LocationBldgDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	public override DetailBase Clone()
	{
		// Copies all seventeen fields; scale, shadow and name-offset values are X, Y, Z triples
		// and each part must be listed.
		return new LocationBldgDetail ()
		{
			locationBldgNo = locationBldgNo,
			locationNo = locationNo,
			bldgTextureName = bldgTextureName,
			bldgScaleX = bldgScaleX,
			bldgScaleY = bldgScaleY,
			bldgScaleZ = bldgScaleZ,
			bldgShadowScaleX = bldgShadowScaleX,
			bldgShadowScaleY = bldgShadowScaleY,
			bldgShadowScaleZ = bldgShadowScaleZ,
			bldgNameOffsetX = bldgNameOffsetX,
			bldgNameOffsetY = bldgNameOffsetY,
			bldgNameOffsetZ = bldgNameOffsetZ,
			bldgShadowOffsetX = bldgShadowOffsetX,
			bldgShadowOffsetY = bldgShadowOffsetY,
			bldgShadowOffsetZ = bldgShadowOffsetZ,
			useAnimation = useAnimation,
			effectName = effectName
		};
	}
	public int			LocationBldgNo			{ get { return locationBldgNo; } }
	public int			LocationNo				{ get { return locationNo; } }
	public string		BldgTextureName			{ get { return bldgTextureName; } }
	/// <summary>
	/// Scale values default to 0 when the row omits them, not 1.
	/// </summary>
	public float		BldgScaleX				{ get { return bldgScaleX; } }
	public float		BldgScaleY				{ get { return bldgScaleY; } }
	public float		BldgScaleZ				{ get { return bldgScaleZ; } }
	public float		BldgShadowScaleX		{ get { return bldgShadowScaleX; } }
	public float		BldgShadowScaleY		{ get { return bldgShadowScaleY; } }
	public float		BldgShadowScaleZ		{ get { return bldgShadowScaleZ; } }
	public float		BldgNameOffsetX			{ get { return bldgNameOffsetX; } }
	public float		BldgNameOffsetY			{ get { return bldgNameOffsetY; } }
	public float		BldgNameOffsetZ			{ get { return bldgNameOffsetZ; } }
	public float		BldgShadowOffsetX		{ get { return bldgShadowOffsetX; } }
	public float		BldgShadowOffsetY		{ get { return bldgShadowOffsetY; } }
	public float		BldgShadowOffsetZ		{ get { return bldgShadowOffsetZ; } }
	public int			UseAnimation			{ get { return useAnimation; } }
	public string		EffectName				{ get { return effectName; } }
	
	private	int		locationBldgNo					= 0 ;  //ロケーション地域建物番号
	private	int		locationNo						= 0 ;  //場所番号
	private string		bldgTextureName					= string.Empty ;  //建物テクスチャ名
	private	float	bldgScaleX						= 0 ;  //建物サイズX
	private	float	bldgScaleY						= 0 ;  //建物サイズY
	private	float	bldgScaleZ						= 0 ;  //建物サイズZ
	private	float	bldgShadowScaleX				= 0 ;  //影サイズX
	private	float	bldgShadowScaleY				= 0 ;  //影サイズY
	private	float	bldgShadowScaleZ				= 0 ;  //影サイズZ
	private	float	bldgNameOffsetX					= 0 ;  //表示名オフセットX
	private	float	bldgNameOffsetY					= 0 ;  //表示名オフセットY
	private	float	bldgNameOffsetZ					= 0 ;  //表示名オフセットZ
	private	float	bldgShadowOffsetX				= 0 ;  //建物影オフセットX
	private	float	bldgShadowOffsetY				= 0 ;  //建物影オフセットY
	private	float	bldgShadowOffsetZ				= 0 ;  //建物影オフセットZ
	/// <summary>
	/// Stored as an int, not a bool, so any value the row gives is kept as is.
	/// </summary>
	private	int		useAnimation					= 0 ;  //建物アニメ
	private string		effectName						= string.Empty ;  //エフェクト名
}
