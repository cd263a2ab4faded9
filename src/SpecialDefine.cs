/// <summary>
/// SPクエスト(SpecialDetail)の定義.
/// </summary>
public static class SpecialDefine
{
	/// <summary>
	/// イベントの種類(SpecialDetail.EventType). 1 の週替わりはその日の終わりまで開催される.
	/// </summary>
	public enum EventType
	{
		Week = 1,		// 週替わり
		Guerrilla,		// ゲリラ
		Advent,			// 降臨
	}
}
