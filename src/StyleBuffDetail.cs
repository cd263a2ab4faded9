using System.Collections.Generic;

// スタイルバフマスター詳細
public class StyleBuffDetail : DetailBase
{
	private int styleBuffNo = 0;
	private int styleBuffGroupNo = 0;
	private int buffTypeNo = 0;
	private int effectTarget = 0;
	private int effectRange = 0;
	private int effectForceNo1 = 0;
	private int effectForceNo2 = 0;
	private int effectForceNo3 = 0;
	private int effectGroupNo1 = 0;
	private int effectGroupNo2 = 0;
	private int effectGroupNo3 = 0;
	private float effectVector = 0;
	private float effectValue1 = 0;
	private string styleLevelEffectType = string.Empty;

	public StyleBuffDetail() { }

	public StyleBuffDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new StyleBuffDetail()
		{
			styleBuffNo = this.styleBuffNo,
			styleBuffGroupNo = this.styleBuffGroupNo,
			buffTypeNo = this.buffTypeNo,
			effectTarget = this.effectTarget,
			effectRange = this.effectRange,
			effectForceNo1 = this.effectForceNo1,
			effectForceNo2 = this.effectForceNo2,
			effectForceNo3 = this.effectForceNo3,
			effectGroupNo1 = this.effectGroupNo1,
			effectGroupNo2 = this.effectGroupNo2,
			effectGroupNo3 = this.effectGroupNo3,
			effectVector = this.effectVector,
			effectValue1 = this.effectValue1,
			styleLevelEffectType = this.styleLevelEffectType
		};
	}

	public int StyleBuffNo { get { return this.styleBuffNo; } }
	public int StyleBuffGroupNo { get { return this.styleBuffGroupNo; } }
	public int BuffTypeNo { get { return this.buffTypeNo; } }
	public int EffectTarget { get { return this.effectTarget; } }
	public int EffectRange { get { return this.effectRange; } }
	public int EffectForceNo1 { get { return this.effectForceNo1; } }
	public int EffectForceNo2 { get { return this.effectForceNo2; } }
	public int EffectForceNo3 { get { return this.effectForceNo3; } }
	public int EffectGroupNo1 { get { return this.effectGroupNo1; } }
	public int EffectGroupNo2 { get { return this.effectGroupNo2; } }
	public int EffectGroupNo3 { get { return this.effectGroupNo3; } }
	public float EffectVector { get { return this.effectVector; } }
	public float EffectValue1 { get { return this.effectValue1; } }
	public string StyleLevelEffectType { get { return this.styleLevelEffectType; } }
}
