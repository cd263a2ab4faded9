/// <summary>
/// Sound label numbers used by name (the same labels Alert plays: 275 touch, 282 yes).
/// </summary>
public static class SoundDefine
{
	public const int SE_BTTN_OTHER	= 275;	// その他ボタン
	public const int SE_SLCT_YES	= 282;	// はい

	/// <summary>
	/// Labels played with a random pitch (SoundManager.IsRandomPitchLabel); none at present.
	/// </summary>
	public enum RandomPitchLabel
	{
	}

	/// <summary>
	/// Labels played with a random volume (SoundManager.IsRandomVolumeLabel); none at present.
	/// </summary>
	public enum RandomVolumeLabel
	{
	}
}
