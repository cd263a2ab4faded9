/// <summary>
/// Style result of a merge (Calc.CalcSkillStyleLvup / CalcStyleResult): the accumulated exp of each
/// style and the levels it rises.
/// </summary>
public class SkillStyleLvup
{
	public int Style1Exp = 0;
	public int Style1LvUpCount = 0;
	public int Style2Exp = 0;
	public int Style2LvUpCount = 0;
}
