/// <summary>
/// 戦闘中の値の定義.
/// </summary>
public class BcWork
{
	/// <summary>
	/// フィーバー(ドライブ)の状態. BattleWork.FeverMode は残りのドライブターン数で、0 がフィーバーしていない.
	/// </summary>
	public static class FEVER_MODE
	{
		public const int NON = 0;
	}
}
