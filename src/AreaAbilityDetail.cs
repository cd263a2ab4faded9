/*
 * One area ability master record, read only after construction: the dictionary constructor hands
 * the record to Set, and the getters return the stored values. Clone copies all seventeen fields
 * into a new instance.
 */
using System.Collections.Generic;

// エリアアビリティマスター詳細
public class AreaAbilityDetail : DetailBase
{
	/// <summary>
	/// Numbers default to 0 and the name to string.Empty, so a value Set leaves alone reads as zero
	/// or empty.
	/// </summary>
	private int areaAbilityNo = 0;
	private int areaNo = 0;
	private string name = string.Empty;
	private int category = 0;
	private int point = 0;
	private int value = 0;
	private int prerequisiteAaNo = 0;
	private int unlockZeni = 0;
	/// <summary>
	/// The unlock cost is three item number and count pairs, numbered 1 to 3, alongside unlockZeni.
	/// </summary>
	private int unlockItem1No = 0;
	private int unlockItem1Cnt = 0;
	private int unlockItem2No = 0;
	private int unlockItem2Cnt = 0;
	private int unlockItem3No = 0;
	private int unlockItem3Cnt = 0;
	private int posX = 0;
	private int posY = 0;
	private int isNew = 0;

	public AreaAbilityDetail() { }

	public AreaAbilityDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		// A field added to the class must be added here too, or clones carry its default.
		return new AreaAbilityDetail()
		{
			areaAbilityNo = this.areaAbilityNo,
			areaNo = this.areaNo,
			name = this.name,
			category = this.category,
			point = this.point,
			value = this.value,
			prerequisiteAaNo = this.prerequisiteAaNo,
			unlockZeni = this.unlockZeni,
			unlockItem1No = this.unlockItem1No,
			unlockItem1Cnt = this.unlockItem1Cnt,
			unlockItem2No = this.unlockItem2No,
			unlockItem2Cnt = this.unlockItem2Cnt,
			unlockItem3No = this.unlockItem3No,
			unlockItem3Cnt = this.unlockItem3Cnt,
			posX = this.posX,
			posY = this.posY,
			isNew = this.isNew
		};
	}

	public int AreaAbilityNo { get { return this.areaAbilityNo; } }
	public int AreaNo { get { return this.areaNo; } }
	public string Name { get { return this.name; } }
	public int Category { get { return this.category; } }
	public int Point { get { return this.point; } }
	public int Value { get { return this.value; } }
	public int PrerequisiteAaNo { get { return this.prerequisiteAaNo; } }
	public int UnlockZeni { get { return this.unlockZeni; } }
	public int UnlockItem1No { get { return this.unlockItem1No; } }
	public int UnlockItem1Cnt { get { return this.unlockItem1Cnt; } }
	public int UnlockItem2No { get { return this.unlockItem2No; } }
	public int UnlockItem2Cnt { get { return this.unlockItem2Cnt; } }
	public int UnlockItem3No { get { return this.unlockItem3No; } }
	public int UnlockItem3Cnt { get { return this.unlockItem3Cnt; } }
	public int PosX { get { return this.posX; } }
	public int PosY { get { return this.posY; } }
	/// <summary>
	/// IsNew is an int, not a bool, so callers compare it with a number.
	/// </summary>
	public int IsNew { get { return this.isNew; } }
}
