namespace Demo
{
    // 命令種別([xxx]の命令名から)
    public enum COMMAND_KIND
    {
        COMMAND_KIND_TELOP = 0,         // [telop] テロップ(命令名の無い行もこれ)
        COMMAND_KIND_SERIF,             // [speak] セリフ
        COMMAND_KIND_IMAGE,             // [image] 画像
        COMMAND_KIND_ENTRY_IMAGE,       // [entryImage] 画像の登録
        COMMAND_KIND_ANIME,             // [anime] アニメ
        COMMAND_KIND_ENTRY_ANIME,       // [entryAnime] アニメの登録
        COMMAND_KIND_BG,                // [bg] 背景
        COMMAND_KIND_WAIT,              // [wait] 待ち
        COMMAND_KIND_DELETE,            // [delete] 削除
        COMMAND_KIND_ALLDELETE,         // [alldelete] 全削除
        COMMAND_KIND_DELETEBG,          // [deleteBG] 背景削除
        COMMAND_KIND_FADEIN,            // [fadein]
        COMMAND_KIND_FADEOUT,           // [fadeout]
        COMMAND_KIND_PLAY_SOUND,        // [soundPlay]
        COMMAND_KIND_STOP_SOUND,        // [soundStop]
        COMMAND_KIND_STOP_SOUND_CATE,   // [soundStopMaster]
        COMMAND_KIND_VOLUME_SOUND,      // [soundVolume]
        COMMAND_KIND_VOLUME_DUCKING,    // [soundDuckingVolume]
        COMMAND_KIND_SOUND_A_STOP,      // [soundAStop]
        COMMAND_KIND_TOUCH_IMPOSSIBLE,  // [touchImpossible]
        COMMAND_KIND_NAVI_BACK,         // [naviBack]
        COMMAND_KIND_FIRST_EXPLAIN,     // [firstExplain]
        COMMAND_KIND_SET_STEP,          // [setStep]
    }

    // 動き種別([aXxx]のアクション名から)
    public enum ACTION_KIND
    {
        ACTION_KIND_NONE = 0,           // 名前の合わないアクション: 動かない
        ACTION_KIND_MOVE_IN,            // [aMoveIn] 0..方向 1..スピード 2..SE有無
        ACTION_KIND_MOVE_OUT,           // [aMoveOut] 0..方向 1..スピード
        ACTION_KIND_JUMP,               // [aJump] 0..高さ
        ACTION_KIND_MOVE,               // [aMove] 0..行き先の位置番号 1..スピード
        ACTION_KIND_MOVE_POINT,         // [aMovePoint] 0..x 1..y 2..スピード
        ACTION_KIND_CHANGE_POINT,       // [aChangePoint] 0..x 1..y
        ACTION_KIND_CHANGE_OFFSET,      // [aChangeOffset] 0..x 1..y
        ACTION_KIND_ZOOM,               // [aZoom] 0..初期% 1..目標% 2..スピード
        ACTION_KIND_ZOOM_IN,            // [aZoomIn] 0..スピード
        ACTION_KIND_SMALL_OUT,          // [aSmallOut] 0..スピード
        ACTION_KIND_FADE_IN,            // [aFadeIn] 0..時間(ms)
        ACTION_KIND_FADE_OUT,           // [aFadeOut] 0..時間(ms)
        ACTION_KIND_GRAY_IN,            // [aGrayoutIn]
        ACTION_KIND_GRAY_OUT,           // [aGrayoutOut]
        ACTION_KIND_NEVER_GRAY,         // [aGrayoutNever]
        ACTION_KIND_RIGHT_ROTATE,       // [aRightRotate] 0..角度 1..スピード
        ACTION_KIND_LEFT_ROTATE,        // [aLeftRotate] 0..角度 1..スピード
        ACTION_KIND_SHAKE,              // [aShake] 0..揺れ幅 1..揺れ時間(ms)
        ACTION_KIND_ALPHA,              // [aAlpha] 0..透明度%
        ACTION_KIND_DELAY,              // [aDelay] 0..時間(ms)
        ACTION_KIND_TAPCPOUNT,          // [aTapCount] 0..タップ数
        ACTION_KIND_PRIORITY,           // [aPriority] 0..表示順
    }

    // オブジェクト種別
    public enum OBJECT_KIND
    {
        OBJECT_KIND_NONE = 0,
        OBJECT_KIND_ANIME,
        OBJECT_KIND_IMAGE,
        OBJECT_KIND_FADE,
        OBJECT_KIND_SERIF,
        OBJECT_KIND_TELOP,
        OBJECT_KIND_BG,
    }
}
