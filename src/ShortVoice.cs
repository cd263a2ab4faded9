/// <summary>
/// Short sound labels of the gacha screen.
/// </summary>
public enum ShortVoice
{
	CANCEL2			= 283,	// キャンセル
	SE_GA_GACHA_BTN	= 282,	// ガチャボタン
}
