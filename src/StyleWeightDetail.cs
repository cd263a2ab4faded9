using System.Collections.Generic;

// スタイル抽選マスター詳細
public class StyleWeightDetail : DetailBase
{
	private int styleWeightNo = 0;
	private int styleSelectNo = 0;
	private int charaStyleNo = 0;
	private int weight = 0;

	public StyleWeightDetail() { }

	public StyleWeightDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new StyleWeightDetail()
		{
			styleWeightNo = this.styleWeightNo,
			styleSelectNo = this.styleSelectNo,
			charaStyleNo = this.charaStyleNo,
			weight = this.weight
		};
	}

	public int StyleWeightNo { get { return this.styleWeightNo; } }
	public int StyleSelectNo { get { return this.styleSelectNo; } }
	public int CharaStyleNo { get { return this.charaStyleNo; } }
	public int Weight { get { return this.weight; } }
}
