/*
 * Declares the instance state of the episode screen: child objects cached in Start, the current
 * step, selection indices into the episode and quest lists, drag offsets, and the flags that
 * TouchFunc sets and Update reads. Start resets most of these on each open. m_step is static, so
 * it is shared by every instance, and Start sets it back to EPISODE_SELECT_INIT.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class EpisodeList : PFScene
{
	private GameObject m_imageEpisodeObj;					// エピソードシーンのオブジェクト
	private GameObject m_questObject;						// クエストリストオブジェクト
	private GameObject m_questListImage;					// クエストの対象物
	private GameObject m_mainEpImage;						// メインエピソードの対象物
	private GameObject m_questInfoImage;					// クエスト情報の対象物
	private GameObject m_questTouchImage;					// クエスト情報をタッチできる対象物
	private GameObject m_questIconObject;					// クエストのIconオブジェクト
	private GameObject m_episodeIconBase;					// 通常のエピソードアイコン
	private GameObject m_helperListObj;						// ヘルパーのオブジェクト
	private GameObject m_episodeIconBaseSub;				// サブエピソードアイコン用
	private GameObject m_teamSelectObj;						// チーム選択のオブジェクト
	private GameObject m_backBlack;							// タッチ判定を有効にしている時の黒幕
	private GameObject m_backBlackAll;						// タッチ判定を有効にしている時の黒幕
	private GameObject m_questDetailImage;					// クエスト詳細の情報を表示させているオブジェクト
	private GameObject m_Canvas;							// キャンバスを親にする
	private GameObject m_questCharaShadowImage;				// ヒロイン画像
	private GameObject m_serifBaseImageLeft;				// 吹き出し（LEFT）
	private GameObject m_serifBaseImageRight;				// 吹き出し（right）
	private GameObject m_locationBGImage;					// 背景Image
	private GameObject m_epTouchImage;						// エピソード移動のタッチ判定
	private GameObject m_foucusImage;						// 選択中クエストのフォーカス画像
	private GameObject m_EXChangeBase;						// EX
	private GameObject m_EXChangeTouchImage;				// EX

	// エピソードアイコンの情報
	private GameObject m_episodeBottomObject;               // 下の表示内容
	private GameObject m_episodeTopObject;                  // 上の表示内容
    private GameObject m_buttonClose;						// close押下ボタン

    /// <summary>
    /// Static like the entry-point fields. Start assigns it before Update first reads it, so the
    /// value left by an earlier instance is never used.
    /// </summary>
    private static EPISODE_STEP m_step = EPISODE_STEP.EPISODE_SELECT_INIT; // ステート

    private TouchHandler m_touch;							// タッチ処理用

	private float m_scale;									// スケールの大きさ

	/// <summary>
	/// m_selectEpIndex indexes m_episodeDetailList and m_selectSubEpIndex indexes
	/// m_subEpisodeDetailList. setEpisode updates whichever one belongs to the slot that is
	/// centred.
	/// </summary>
	private int m_selectEpNo;								// 選択中のエピソードのID
	private int m_selectEpIndex;							// 選択中エピソードのIndex
	private int m_selectSubEpIndex;							// 選択中サブエピソードのIndex
	private int m_selectQuestNo;							// 選択中のクエストのID
	private int m_moveLocationNo;							// 地域情報の移動

	private float m_charaY;									// ヒロインの高さ

	private float m_bgX;									// 地域の背景（開始位置）

	// エピソードIDリスト
	List<int> m_episodeDetailList;
	/// <summary>
	/// Episodes of kind 0 or 1 go into m_episodeDetailList and the rest go here. An entry 0 in the
	/// main list stands for the notice icon after main clear, or fills the list when only the
	/// option slot exists.
	/// </summary>
	List<int> m_subEpisodeDetailList;
	// エピソード配置するPrefabリスト
	List<GameObject> m_episodeObjectList;
	// クエスト一覧のデータ
	List<questObject> m_questObjectList;
	// 戻った場合に、以前のクエストの位置に戻すデータ保存リスト
	List<episodePosData> m_episodePosDataList;

	private HelperClass m_selectHelperData;					// ヘルパーカードデータ

	private bool m_isTouchBegan;							// タッチ開始

	Vector3 m_touchPosition;								// 最初に触った座標
	/// <summary>
	/// Horizontal drag of the centred episode icon. Past a fifth of the screen width, Update slides
	/// the icon out and selects the neighbouring episode.
	/// </summary>
	private float m_epAddX;									// エピソードのドラッグ時の加算量
	private float m_addX;									// クエスト情報のドラッグ時の加算量
	/// <summary>
	/// m_beganX is the settled x of the quest icon strip. m_moveEndX is the target that Update
	/// eases it toward at 1000 units per second, or jumps to when m_isNoTimeMoveQuest is set.
	/// </summary>
	private float m_beganX;									// タッチのイベント座標
	int m_moveEndX  = 0;									// 移動終了点
	float m_screenWidth = 0;

	private bool m_isEpMove = false;						// エピソード移動判定
	private int m_selectTeamNo = 0;							// 選択中パーティーのNo
	private bool m_isReady = false;							// バトルに行く準備完了
	private bool m_isInitEpList = false;					// 初めのエピソード表示用
	private bool m_isHelperSelectCreate = false;			// ヘルパー画面生成用
	private bool m_isTeamSelectCreate = false;				// チームセレクト画面生成用

	/// <summary>
	/// Set in Start when two or more of the main, special and option slots have content. The icons
	/// are then drawn at 0.8 scale, neighbours sit farther in, and the up/down arrows show.
	/// </summary>
	private bool m_isEpisodeIconMini = false;				// エピソードアイコンの縮小表示

	private bool m_isMoveWait = false; 						// 移動終了待ち
	/// <summary>
	/// One-shot flag: the next easing pass in Update jumps the strip to m_moveEndX and drops the
	/// drag offset, then clears the flag.
	/// </summary>
	private bool m_isNoTimeMoveQuest = false;				// クエストの移動中を省略
	private bool m_isSerifStart = false;					// セリフ開始操作

	// スワイプできるように動かしてる
	private float m_episodeIconRightX = 0;					// エピソードアイコンポジション
	private float m_episodeIconLeftX = 0;					// エピソードアイコンポジション

	private string m_errorMessage;							// エラーメッセージ

	private EnemyParam m_enemyParam;						// 敵の情報
	private BattleParam m_battleParam;						// プレイヤー情報

	/// <summary>
	/// Index (0 or 1) of the pooled icon that is centred. The other one of the pair is reused as
	/// the incoming neighbour during a swipe.
	/// </summary>
	private int m_selectEpisodeObjectIndex = 0;				// エピソードアイコン配置場所

	private float m_questIconTimer = 0;						// クエストアイコン用のタイマー

	private bool m_isRetry = false;							// リトライフラグ保持

	//エピソード保存
	private int m_oldMainEp = 0;							// メイン表示エピソードの保存用
	private int m_oldSpEp = 0;								// スペシャルエピソードの保存用

	//エピソードアイコンの切り替え制御用
	private bool m_isMain = false;
	private bool m_isOption = false;
	private bool m_isSpecial = false;
	private EPISODE_ICON_POS m_episodeIconPosIndex = EPISODE_ICON_POS.ICON_MAIN;	//初期ポジション

	private QUES_EX_MODE m_questEXMode = QUES_EX_MODE.MODE_NORMAL;

	private bool m_isEX = false;
	private bool m_isUEX = false;

	//拠点機能
	private int m_optionNo = 0;
	private string m_optionName = "";

	// チュートリアル用
	private bool m_isTutorial = false;

	// 読み込み用
	private int m_loadCntMax = 0;
	/// <summary>
	/// m_loadCntMax counts the async loads started by setEpisode and setLocation, and m_loadCnt
	/// counts their callbacks. While m_loadCnt is behind, Update disables the close button and
	/// blocks menu touches.
	/// </summary>
	private int m_loadCnt = 0;
}
