/// <summary>
/// フィールドマップのイベントキャラの種類.
/// </summary>
public enum FieldMapEventObjectType
{
	Audience,	// 観客(デモなし)
	Line,		// セリフ(デモのみ)
	Item,		// アイテム
	Battle,		// バトル
	Event,		// SPイベント
	Friend,		// フレンド
	DemoOnly,	// デモ再生のみ(アイコン・名前なし)
}
