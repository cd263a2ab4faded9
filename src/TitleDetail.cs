using System.Collections.Generic;

// 称号マスター詳細
public class TitleDetail : DetailBase
{
	private int titleNo = 0;
	private int areaNo = 0;
	private string name = string.Empty;
	private int famePt = 0;

	public TitleDetail() { }

	public TitleDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new TitleDetail()
		{
			titleNo = this.titleNo,
			areaNo = this.areaNo,
			name = this.name,
			famePt = this.famePt
		};
	}

	public int TitleNo { get { return this.titleNo; } }
	public int AreaNo { get { return this.areaNo; } }
	public string Name { get { return this.name; } }
	public int FamePt { get { return this.famePt; } }
}
