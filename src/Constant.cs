/// <summary>
/// 定数
/// </summary>
public static class Constant
{
	/// <summary>
	/// Sound labels passed as int (the same labels Alert plays: 282 yes, 283 no).
	/// </summary>
	public class SoundID
	{
		public const int SE_COMMON_ENTER	= 282;	// 決定
		public const int SE_COMMON_CANCEL	= 283;	// キャンセル
	}
}
