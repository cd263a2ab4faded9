/// <summary>
/// エリア別情報(名声ポイント・称号)
/// </summary>
public class AreaInfo
{
	public int AreaNo;
	public int FamePnt;
	public int TitleNo;
}
