/// <summary>
/// Item numbers of what the shop sells (item master numbers: 2000001 zeni, 2000003 gem).
/// </summary>
public enum SHOP_ITEM
{
	AddTeamDia = 2000003,	// チーム枠追加(ジェム)
}
