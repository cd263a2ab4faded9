using UnityEngine;

public partial class EpisodeList : PFScene
{
	// 途中（地点）表示のフラグ
	private static int m_LocationNo = 0;
	
	// 途中（クエスト）表示フラグ
	private static int m_QuestNo = 0;
	
	// 表示のフラグ（エピソード番号）
	private static int m_EpisodeNo = 0;

	// チーム表示のフラグ
	private static bool m_startTeamSelect = false;

	// 閉じるフラグ
	private static bool m_CloseFlg = false;

	// ヘルパーフレンドコード
	private static string m_HelperFriendCode = string.Empty;

	// 遷移前の位置
	private static Vector3 m_firstPos = Vector3.zero;

	// 戻るフラグ
	private static bool m_IsBack = false;

	// 次へフラグ
	private static bool m_IsNext = false;

	// チーム指定
	private static int m_QuestSelectTeam = 0;

	// クエストリストの距離
	private const float questLength = 140;

	// エピソードアイコンの座標等
	private const float episodeIconPosX = 0f;										//通常エピソードアイコンのX座標
	private const float episodeIconPosY = -210f;									//通常エピソードアイコンのY座標
	private const float episodeIconBottomPosX = -110f;								// 拠点エピソードアイコンのX座標
	private const float episodeIconBottomPosY = -270f;								// 拠点エピソードアイコンのY座標
	private const float episodeIconTopPosX = 50f;									// スペシャルエピソードアイコンのX座標
	private const float episodeIconTopPosY = -160f;									// スペシャルエピソードアイコンのY座標

	private const int EPISODE_ICON_TREE = 2;


	private const float FIRST_EP_ICON_X_1 = -140f;	// 通常エピソード　進行中
	private const float FIRST_EP_ICON_X_2 = -205f;	// 通常エピソード　未解放
	private const float FIRST_EP_ICON_Y = -145f;	// 通常エピソード　進行中
	private const float END_EP_ICON_X = -180f;		// 通常エピソード　クリア後
	private const float END_EP_ICON_Y = -205f;		// 通常エピソード　クリア後
	/// <summary>
	/// Also used as a speed factor and as the +10 drag threshold for telling taps from swipes.
	/// </summary>
	private const float speed = 10.0f;				// エピソードクリア印の揺れのスピード
}
