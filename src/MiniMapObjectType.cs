/// <summary>
/// ミニマップに表示するオブジェクトの種類.
/// </summary>
public enum MiniMapObjectType
{
	Location,	// 拠点
	Chara,		// キャラ
	Enemy,		// 敵
	Player,		// プレイヤー
}
