/// <summary>
/// オブジェクトのレイヤー番号.
/// </summary>
public enum Layer
{
	Battle = 8,		// 戦闘(BattleController の背景と同じ)
}
