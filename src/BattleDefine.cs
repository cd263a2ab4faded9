/// <summary>
/// 戦闘の定義.
/// </summary>
public static class BattleDefine
{
	/// <summary>
	/// 戦闘の種類.
	/// </summary>
	public enum Mode
	{
		Quest,		// クエスト
		AsyncPVP,	// 非同期対人戦
	}
}
