/*
 * One store URL master record: a number and a URL, read only. Clone copies both into a new
 * instance.
 */
using System.Collections.Generic;

// ストアURLマスター詳細
public class AppStoreUrlDetail : DetailBase
{
	private int no = 0;
	private string url = string.Empty;

	public AppStoreUrlDetail() { }

	public AppStoreUrlDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new AppStoreUrlDetail()
		{
			no = this.no,
			url = this.url
		};
	}

	public int No { get { return this.no; } }
	public string Url { get { return this.url; } }
}
