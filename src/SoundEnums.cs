/// <summary>
/// Sound labels grouped by screen (the same labels Alert plays: 275 touch, 278 close, 282 yes).
/// </summary>
public static class SoundEnums
{
	public enum CommonSe
	{
		SELECT = 275,	// 選択
	}

	public enum GlobalMenuSe
	{
		OK								= 282,	// 決定
		BACK							= 278,	// 戻る
		CHANGE_POSITION_TOUCH			= 275,	// 並び替え 選択
		CHANGE_POSITION_DETERMINATION	= 282,	// 並び替え 決定
	}
}
