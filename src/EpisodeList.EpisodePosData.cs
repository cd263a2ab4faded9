/*
 * Keeps, per episode, the quest last selected in each of the normal, EX and UEX lists;
 * savePosition writes these records and questReset reads them back through loadPosiiton to restore
 * the earlier selection.
 */
using UnityEngine;

public partial class EpisodeList : PFScene
{
	
	/// <summary>
	/// エピソード（戻ったとき）の座標取得用クラス
	/// </summary>
	public class episodePosData
	{
		private int m_episodeNo = 0;
		/// <summary>
		/// Every record created in Start sets this to 0 straight away, so the -1 default does not
		/// reach questReset.
		/// </summary>
		private int m_selectQuestNo = -1;
		private QUES_EX_MODE m_selectEXMode = default(QUES_EX_MODE);
		private int m_selectQuestEXNo = 0;
		private int m_selectQuestUEXNo = 0;

		public episodePosData(){
		}

		public int EpisodeNo{
			set{m_episodeNo = value;}
			get{return m_episodeNo;}
		}

		public int SelectQuestNo{
			set{m_selectQuestNo = value;}
			get{return m_selectQuestNo;}
		}
		public QUES_EX_MODE SelectEXMode{
			set{m_selectEXMode = value;}
			get{return m_selectEXMode;}
		}

		public int SelectQuestEXNo{
			set{m_selectQuestEXNo = value;}
			get{return m_selectQuestEXNo;}
		}

		public int SelectQuestUEXNo{
			set{m_selectQuestUEXNo = value;}
			get{return m_selectQuestUEXNo;}
		}

	};

}
