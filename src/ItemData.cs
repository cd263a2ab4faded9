/// <summary>
/// 特別なアイテム番号(2000000未満はキャラ)
/// </summary>
public static class ItemData
{
	public enum IdType
	{
		ZENI = 2000001,
		GEM = 2000003,
	}
}
