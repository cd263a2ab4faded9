/*
 * One attack master record with a name, damageFlg and forwardFlg as ints, a damage rate, info text
 * and the buff group it links to. The record is passed to Set and copied whole by Clone.
 */
using System.Collections.Generic;

// 攻撃マスター詳細
public class AttackDetail : DetailBase
{
	private int attackNo = 0;
	private string name = string.Empty;
	private int damageFlg = 0;
	private int forwardFlg = 0;
	/// <summary>
	/// Matched by AttackBuffEntity.Find against AttackBuffDetail.AttackBuffGroupNo, which returns
	/// the group's first record or null.
	/// </summary>
	private int attackBuffGroupNo = 0;
	private float damageRate = 0;
	private string info = string.Empty;

	public AttackDetail() { }

	public AttackDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new AttackDetail()
		{
			attackNo = this.attackNo,
			name = this.name,
			damageFlg = this.damageFlg,
			forwardFlg = this.forwardFlg,
			attackBuffGroupNo = this.attackBuffGroupNo,
			damageRate = this.damageRate,
			info = this.info
		};
	}

	public int AttackNo { get { return this.attackNo; } }
	public string Name { get { return this.name; } }
	public int DamageFlg { get { return this.damageFlg; } }
	public int ForwardFlg { get { return this.forwardFlg; } }
	public int AttackBuffGroupNo { get { return this.attackBuffGroupNo; } }
	public float DamageRate { get { return this.damageRate; } }
	public string Info { get { return this.info; } }
}
