/*
 * Records a sound started during a demo by its handle and its name.
 */
namespace Demo
{
    // デモ中に鳴らした音(ハンドルと名前、止めたら名前を空にする)
    public class soundObject
    {
        public int m_handle;
        public string m_name = string.Empty;

        /// <summary>
        /// Builds the record in one call from the playing handle and its name.
        /// </summary>
        public static soundObject Create(int handle, string name)
        {
            soundObject sound = new soundObject();
            sound.m_handle = handle;
            sound.m_name = name;
            return sound;
        }

        public string getName()
        {
            return m_name;
        }
    }
}
