/*
 * Declares the nested enums that drive EpisodeList: how the screen was entered, each step of its
 * per-frame state machine, which of the three episode icon slots is centred, and which difficulty
 * tier of quests is listed.
 */
using UnityEngine;

public partial class EpisodeList : PFScene
{
	/// <summary>
	/// エピソード遷移方法
	/// </summary>
	public enum EPISODE_MODE
	{
		MODE_LOCATION,
		MODE_QUEST,
		MODE_QUEST_ONLY,
		MODE_SHORT_CUT,
		MODE_SHORT_CUT_QUEST,
	}

	/// <summary>
	/// ステージ状態
	/// </summary>
	private enum EPISODE_STEP
	{
		/// <summary>
		/// Order matters: Update hides every pooled episode icon but the selected one when the step
		/// is before EPISODE_SELECT_UPDATE or after EPISODE_SELECT_WAIT, and Update and TouchFunc
		/// stop touch handling from EPISODE_DEMO_PRE_INIT onward.
		/// </summary>
		EPISODE_SELECT_INIT,
		EPISODE_SELECT_SCALE,
		EPISODE_SELECT_UPDATE,
		EPISODE_SELECT_MOVE_EPISODE_ICON,
		EPISODE_SELECT_MOVE_EPISODE_ICON_END,
		EPISODE_SELECT_WAIT,
		EPISODE_SELECT_QUESTINFO_INIT,
		EPISODE_SELECT_QUESTINFO_SCALE,
		EPISODE_SELECT_QUESTINFO_UPDATE,
		EPISODE_HELPER_SELECT_INIT,
		EPISODE_HELPER_SELECT_UPDATE,
		EPISODE_HELPER_INFO_INIT,
		EPISODE_HELPER_INFO_SCALE,
		EPISODE_HELPER_INFO_UPDATE,
		EPISODE_TEAM_SELECT_INIT,
		EPISODE_TEAM_SELECT_SCALE,
		EPISODE_TEAM_SELECT_UPDATE,
		EPISODE_START_UPDATE,
		EPISODE_DEMO_PRE_INIT,
		EPISODE_DEMO_PRE_UPDATE,
		EPISODE_LOAD_INIT,
		EPISODE_LOAD_UPDATE,
		EPISODE_ERROR_INIT,
		EPISODE_ERROR_UPDATE,
		EPISODE_NO_STAMINA_INIT,
		EPISODE_NO_STAMINA_INIT2,
		EPISODE_NO_STAMINA_UPDATE,
		EPISODE_NO_STAMINA_UPDATE2,
		EPISODE_OPTION_OPTION,
		EPISODE_NEXT_EPISODE,
    };
	
	/// <summary>
	/// エピソードアイコンのポジション
	/// </summary>
	private enum EPISODE_ICON_POS
	{
	    ICON_MAIN,
	    ICON_SPECIAL,
	    ICON_OPTION,
	}

  	/// <summary>
	/// クエストのEXモード
	/// </summary>
	public enum QUES_EX_MODE
	{
	    MODE_NORMAL,
	    MODE_EX,
	    MODE_UEX
	}
};
