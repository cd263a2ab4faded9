using System.Collections.Generic;

// TIPSマスター詳細
public class TipsDetail : DetailBase
{
	private int tipsNo = 0;
	private string tipsText = string.Empty;

	public TipsDetail() { }

	public TipsDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new TipsDetail()
		{
			tipsNo = this.tipsNo,
			tipsText = this.tipsText
		};
	}

	public int TipsNo { get { return this.tipsNo; } }
	public string TipsText { get { return this.tipsText; } }
}
