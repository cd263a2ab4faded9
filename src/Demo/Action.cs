/*
 * Holds one scripted movement of a demo object: its kind, its numeric parameters and the running
 * state (jump speed, shake timers, end flag). getActionParam reads a parameter by index and falls
 * back to a per-kind default when the script gave too few numbers.
 */
namespace Demo
{
    using System.Collections.Generic;

    // オブジェクトの動き1つ分
    public class Action
    {
        public ACTION_KIND m_actionKind = ACTION_KIND.ACTION_KIND_NONE;
        public List<int> m_statusList;  // パラメータ
        public bool m_end;              // 動き終了
        public float m_add;             // ジャンプの速度
        public float m_timer;           // 揺れの経過時間
        public float m_timer_s;         // 揺れ1振りの経過時間
        public int m_count;             // 揺れの振り数

        // 省略時の値: スピードは 3 が標準(各動きはスピード/3 で掛ける)
        private const int m_defSpeed = 3;

        // パラメータ取得: スクリプトに書かれていない番号は動きごとの省略時の値
        public int getActionParam(ACTION_KIND kind, List<int> status_list, int index)
        {
            // A value given in the script always wins. A null list, or an index outside it
            // (negative included), drops to the per-kind defaults below.
            if (status_list != null && index >= 0 && index < status_list.Count)
            {
                return status_list[index];
            }

            switch (kind)
            {
                case ACTION_KIND.ACTION_KIND_MOVE_IN:
                case ACTION_KIND.ACTION_KIND_MOVE_OUT:
                    // 0..方向(0=上 1=右 2=下 3=左) 1..スピード 2..SE無し
                    if (index == 1)
                    {
                        return m_defSpeed;
                    }
                    return 0;
                case ACTION_KIND.ACTION_KIND_JUMP:
                    // 高さ 3 で初速 5
                    return m_defSpeed;
                case ACTION_KIND.ACTION_KIND_MOVE:
                case ACTION_KIND.ACTION_KIND_RIGHT_ROTATE:
                case ACTION_KIND.ACTION_KIND_LEFT_ROTATE:
                    // 0..行き先・角度 1..スピード
                    if (index == 1)
                    {
                        return m_defSpeed;
                    }
                    return 0;
                // For example, [aMovePoint] with only x and y gives a two-item list, so index 2 is
                // out of range and the speed becomes 3.
                case ACTION_KIND.ACTION_KIND_MOVE_POINT:
                    // 0..x 1..y 2..スピード
                    if (index == 2)
                    {
                        return m_defSpeed;
                    }
                    return 0;
                case ACTION_KIND.ACTION_KIND_ZOOM:
                    // 0..初期% 1..目標% 2..スピード(0 = すぐ)
                    if (index == 2)
                    {
                        return 0;
                    }
                    // Both zoom percents default to 100, so a bare [aZoom] keeps the size, and
                    // with speed 0 it applies at once.
                    return 100;
                // The kinds below return their default whatever the index, since each takes a
                // single parameter.
                case ACTION_KIND.ACTION_KIND_ZOOM_IN:
                case ACTION_KIND.ACTION_KIND_SMALL_OUT:
                    return m_defSpeed;
                case ACTION_KIND.ACTION_KIND_FADE_IN:
                case ACTION_KIND.ACTION_KIND_FADE_OUT:
                    // フェード命令と同じ 500ms
                    return 500;
                case ACTION_KIND.ACTION_KIND_ALPHA:
                    return 100;
                case ACTION_KIND.ACTION_KIND_TAPCPOUNT:
                    // オブジェクトの既定のタップ数
                    return 2;
                default:
                    // 位置・揺れ・ウェイト・表示順など
                    return 0;
            }
        }
    }
}
