/// <summary>
/// ガチャのプレイ回数
/// </summary>
public class GachaInfo
{
	public int GachaDoNo;
	public int GachaPlayCnt;
}
