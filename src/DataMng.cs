/// <summary>
/// データ管理の定義
/// </summary>
public static class DataMng
{
	/// <summary>
	/// New-mark state of a card (CardCache.SetIsNew takes it as an int).
	/// </summary>
	public enum NEWOLD_INFO
	{
		OLD = 0,	// 既読
		NEW = 1,	// 新規
	}
}
