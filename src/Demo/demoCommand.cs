/*
 * Holds one parsed line of a demo script: its command kind, its place by page and turn, and the
 * text, display and timing values, plus the movements attached to it.
 */
namespace Demo
{
    using System.Collections.Generic;

    // スクリプト1行分の命令
    public class demoCommand
    {
        /// <summary>
        /// A line defaults to a telop, matching lines that carry no command name.
        /// </summary>
        public COMMAND_KIND m_commandKind = COMMAND_KIND.COMMAND_KIND_TELOP;
        public string m_commandText = string.Empty;  // 行の元の文字列
        public int m_serialNo;          // 行の通し番号
        public int m_processNo;         // "->" で区切られたページ番号
        public int m_turnNo;            // ページ内の順番
        public string m_name = string.Empty;        // オブジェクト名・サウンド名
        public int m_defoPos = -1;      // 表示位置番号(-1 = 指定無し)
        public string m_text = string.Empty;        // 表示する文字列
        public string m_chara = string.Empty;       // 話しているキャラ名
        public string m_imageName = string.Empty;   // 画像名
        public string m_fontName = string.Empty;
        public int m_fontSize = -1;     // 文字サイズ・音量(-1 = 指定無し)
        public float m_speed;           // 文字送りスピード
        public int m_fontAline;         // 0..左 1..中 2..右
        public int m_color;             // 文字色・フェード色
        public int m_color2;            // 吹き出し色
        public int m_isJump;            // 1..吹き出しが跳ねる
        public float m_time;            // 時間(ms)
        /// <summary>
        /// Starts empty rather than null, so code can add to or loop over the movements without a
        /// check.
        /// </summary>
        public List<Action> m_actionList = new List<Action>();
    }
}
