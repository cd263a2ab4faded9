/*
 * Holds one demo queued to play, with its file, key and played flag.
 */
namespace Demo
{
    // 再生予定のデモ(プレイリストの1件)
    public class playListData
    {
        public string fileName = string.Empty;
        public string keyName = string.Empty;
        public bool isPlay;
    }
}
