using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Thumbnails of the style sort view: for each shown object, the card it shows and the sub sort
/// its cover text follows.
/// </summary>
public class SellIconCoverInfo
{
	public class Information
	{
		public string ObjectName;
		public int Num;
		public GameObject ViewObject;
		public long Serial;
		public int SubSortSelectNo;
	}

	private Dictionary<string, Information> informations = new Dictionary<string, Information>();

	/// <summary>
	/// サムネイル情報を追加 (an object shown again replaces its entry)
	/// </summary>
	public void AddInformation(string _objectName, int _num, GameObject _viewObject, long _serial, int _subSortSelectNo)
	{
		Information info = new Information();
		info.ObjectName = _objectName;
		info.Num = _num;
		info.ViewObject = _viewObject;
		info.Serial = _serial;
		info.SubSortSelectNo = _subSortSelectNo;
		this.informations[_objectName] = info;
	}

	public Information Find(string _objectName)
	{
		Information info = null;
		this.informations.TryGetValue(_objectName, out info);
		return info;
	}

	public void Clear()
	{
		this.informations.Clear();
	}
}
