/// <summary>
/// Kind of a campaign; the number is the campaignType column of the campaign master
/// (CampaignUtil.IsRunning searches "campaignType==" + (int)type).
/// </summary>
public enum CampaignType
{
	QuestDropUP					= 1,	// ドロップ率UP
	QuestExpUP					= 2,	// プレイヤー経験値UP
	QuestStaminaDOWN			= 3,	// 消費スタミナDOWN
	QuestCharaExpUP				= 4,	// キャラ経験値UP
	QuestAttackUp				= 5,	// 攻撃力UP
	QuestRecoverUP				= 6,	// 回復力UP
	QuestHpUP					= 7,	// HP UP
	QuestAllParamUP				= 8,	// 全パラメータUP
	MergeCostDOWN				= 9,	// 強化費用DOWN
	MergeProbUP					= 10,	// 強化大成功率UP
	MergeSpecialAttackProbUP	= 11,	// 必殺技レベルアップ率UP
	MergeStyleExpUP				= 12,	// スタイル経験値UP
	EvolutionCostDOWN			= 13,	// 進化費用DOWN
	PvpMedalUP					= 14,	// PvPメダルUP
}
