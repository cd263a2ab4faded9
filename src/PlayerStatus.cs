/// <summary>
/// Stat gains of a merge preview (Calc.CalcStatus): Hp/Atk/Recover from the level-up, Lb* from the
/// limit break.
/// </summary>
public class PlayerStatus
{
	public int Hp = 0;
	public int Atk = 0;
	public int Recover = 0;
	public int LbHp = 0;
	public int LbAtk = 0;
	public int LbRecover = 0;
}
