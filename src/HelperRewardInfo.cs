/// <summary>
/// エリア別ヘルパー報酬(リーダーを貸した回数と得た名声ポイント)
/// </summary>
public class HelperRewardInfo
{
	public int AreaNo;
	/// <summary>
	/// Fame points earned in AreaNo.
	/// </summary>
	public int AddFamePnt;
	/// <summary>
	/// Times the leader was lent in AreaNo.
	/// </summary>
	public int RentedLeaderCnt;
}
