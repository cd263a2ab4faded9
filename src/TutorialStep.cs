/// <summary>
/// Tutorial progress as the server stores it (PlayerParameterCache.GetStep). Tutorial.IsTutorialStep
/// compares the stored number with these values; END also matches any later step.
/// </summary>
public enum TutorialStep
{
	TUTORIAL_DOWNLOAD	= 0,		// チュートリアル用ダウンロード
	FIRST_BATTLE		= 100,		// 1戦目(バトルチュートリアル)
	SECOND_BATTLE		= 200,		// 2戦目
	SET_TEAM			= 300,		// 編成
	CHARA_PRESENT		= 350,		// キャラプレゼント
	THIRD_BATTLE		= 400,		// 3戦目
	GACHA				= 500,		// ガチャ
	ASSETS_DOWNLOAD		= 600,		// リソースダウンロード
	MISSION				= 700,		// ミッション
	END_DEMO			= 800,		// 最後のデモ
	END					= 1000,		// 終了
}
