/// <summary>
/// スタイル関連の定義
/// </summary>
public static class CharaStyleEnums
{
	/// <summary>
	/// Which style a style changer shows; the number is passed on as an int.
	/// </summary>
	public enum CharaStyleType
	{
		Body = 0,	// 体
	}
}
