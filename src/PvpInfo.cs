/// <summary>
/// 開催中のPVP情報
/// </summary>
public class PvpInfo
{
	public int EventNo;
	public int BattleNo;
}
