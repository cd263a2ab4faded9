using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One map location row, grouped under an area by areaNo.
/// </summary>
public class LocationDetail : DetailBase
{
	public LocationDetail () {}
	public LocationDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all eight fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new LocationDetail ()
		{
			locationNo = locationNo,
			areaNo = areaNo,
			name = name,
			locationType = locationType,
			bgTexture = bgTexture,
			seName = seName,
			info = info,
			episodeOption = episodeOption
		};
	}
	public int			LocationNo				{ get { return locationNo; } }
	public int			AreaNo					{ get { return areaNo; } }
	public string		Name					{ get { return name; } }
	public int			LocationType			{ get { return locationType; } }
	public string		BgTexture				{ get { return bgTexture; } }
	public string		SeName					{ get { return seName; } }
	public string		Info					{ get { return info; } }
	public int			EpisodeOption			{ get { return episodeOption; } }
	
	private	int		locationNo						= 0 ;  //ロケーション番号
	private	int		areaNo							= 0 ;  //地域番号
	private string		name							= string.Empty ;  //名前
	private	int		locationType					= 0 ;  //ロケーションタイプ
	/// <summary>
	/// Texture and sound names default to an empty string, not null, when unset.
	/// </summary>
	private string		bgTexture						= string.Empty ;  //背景テクスチャ
	private string		seName							= string.Empty ;  //SE名
	private string		info							= string.Empty ;  //説明文
	private	int		episodeOption					= 0 ;  //エピソード特殊オプション
}
