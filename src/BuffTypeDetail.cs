/*
 * Holds one buff type master row, its number and info text, exposed read-only through properties;
 * Clone copies both fields into a new instance.
 */
using System.Collections.Generic;

// バフ種別マスター詳細
public class BuffTypeDetail : DetailBase
{
	private int buffTypeNo = 0;
	private string info = string.Empty;

	public BuffTypeDetail() { }

	public BuffTypeDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new BuffTypeDetail()
		{
			buffTypeNo = this.buffTypeNo,
			info = this.info
		};
	}

	public int BuffTypeNo { get { return this.buffTypeNo; } }
	public string Info { get { return this.info; } }
}
