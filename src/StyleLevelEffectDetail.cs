using System.Collections.Generic;

// スタイルレベル効果マスター詳細
public class StyleLevelEffectDetail : DetailBase
{
	private int styleLevelEffectNo = 0;
	private string styleLevelEffectType = string.Empty;
	private float effectRate = 0;

	public StyleLevelEffectDetail() { }

	public StyleLevelEffectDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new StyleLevelEffectDetail()
		{
			styleLevelEffectNo = this.styleLevelEffectNo,
			styleLevelEffectType = this.styleLevelEffectType,
			effectRate = this.effectRate
		};
	}

	public int StyleLevelEffectNo { get { return this.styleLevelEffectNo; } }
	public string StyleLevelEffectType { get { return this.styleLevelEffectType; } }
	public float EffectRate { get { return this.effectRate; } }
}
