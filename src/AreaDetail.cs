/*
 * One area master record held read only: the dictionary constructor passes the record to Set, and
 * Clone copies all seventeen fields into a new instance. AreaSelect reads AreaNo from these
 * records to wire its buttons.
 */
using System.Collections.Generic;

// エリアマスター詳細
public class AreaDetail : DetailBase
{
	private int areaNo = 0;
	private int cityNo = 0;
	private string name = string.Empty;
	private string mapBgName = string.Empty;
	private int isUnlock = 0;
	/// <summary>
	/// Four force number and percentage pairs, numbered 1 to 4; a pair that Set leaves alone stays
	/// 0.
	/// </summary>
	private int forceNo1 = 0;
	private int forcePer1 = 0;
	private int forceNo2 = 0;
	private int forcePer2 = 0;
	private int forceNo3 = 0;
	private int forcePer3 = 0;
	private int forceNo4 = 0;
	private int forcePer4 = 0;
	/// <summary>
	/// Two coordinate pairs, the plain ones and the Lock ones, kept as floats unlike the integer
	/// fields above.
	/// </summary>
	private float xCoord = 0;
	private float yCoord = 0;
	private float xLockCoord = 0;
	private float yLockCoord = 0;

	public AreaDetail() { }

	public AreaDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		// Keep this list matched to the fields; one left out comes back as its default in every
		// clone.
		return new AreaDetail()
		{
			areaNo = this.areaNo,
			cityNo = this.cityNo,
			name = this.name,
			mapBgName = this.mapBgName,
			isUnlock = this.isUnlock,
			forceNo1 = this.forceNo1,
			forcePer1 = this.forcePer1,
			forceNo2 = this.forceNo2,
			forcePer2 = this.forcePer2,
			forceNo3 = this.forceNo3,
			forcePer3 = this.forcePer3,
			forceNo4 = this.forceNo4,
			forcePer4 = this.forcePer4,
			xCoord = this.xCoord,
			yCoord = this.yCoord,
			xLockCoord = this.xLockCoord,
			yLockCoord = this.yLockCoord
		};
	}

	public int AreaNo { get { return this.areaNo; } }
	public int CityNo { get { return this.cityNo; } }
	public string Name { get { return this.name; } }
	public string MapBgName { get { return this.mapBgName; } }
	/// <summary>
	/// IsUnlock is an int, so callers test it as a number.
	/// </summary>
	public int IsUnlock { get { return this.isUnlock; } }
	public int ForceNo1 { get { return this.forceNo1; } }
	public int ForcePer1 { get { return this.forcePer1; } }
	public int ForceNo2 { get { return this.forceNo2; } }
	public int ForcePer2 { get { return this.forcePer2; } }
	public int ForceNo3 { get { return this.forceNo3; } }
	public int ForcePer3 { get { return this.forcePer3; } }
	public int ForceNo4 { get { return this.forceNo4; } }
	public int ForcePer4 { get { return this.forcePer4; } }
	public float XCoord { get { return this.xCoord; } }
	public float YCoord { get { return this.yCoord; } }
	public float XLockCoord { get { return this.xLockCoord; } }
	public float YLockCoord { get { return this.yLockCoord; } }
}
