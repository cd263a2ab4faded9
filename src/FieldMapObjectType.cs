/// <summary>
/// フィールドマップで生成するオブジェクトの種類.
/// FieldMapObjectCreator がこの種類ごとにリソース名を持ち、生成したオブジェクトをプールする.
/// </summary>
public enum FieldMapObjectType
{
	Map3D_1,			// マップモデル(エリア1)
	Map3D_2,			// マップモデル(エリア2)
	Map3D_3,			// マップモデル(エリア3)
	Map3D_4,			// マップモデル(エリア4)
	TouchMask,			// タッチ用マスク
	BldgPlate,			// 建物の板
	BldgShadow,			// 建物の影
	BldgName,			// 建物の名前
	BldgState,			// 建物の解放状態
	BldgEvent,			// 建物のイベント表示
	CharaPopIcon,		// キャラのポップアイコン
	PlayerText,			// 名前プレート
	Arrow,				// 矢印
	ArrowName,			// 矢印の名前
	MiniMapLocation,	// ミニマップの拠点
	MiniMapCharacter,	// ミニマップのキャラ
	MapEffect1,			// マップエフェクト
}
