/*
 * Read-only round row: a round number and quest number, a name, before and after demo numbers,
 * entry and exit types, six enemy slots each paired with a dead type, and an info text. The row is
 * passed to Set on construction, read through the getters and duplicated by Clone. No logic here
 * interprets the slots or the types.
 */
using System.Collections.Generic;
public class RoundDetail : DetailBase
{
  private int roundNo = 0;
  private int questNo = 0;
  private string name = string.Empty;
  private int beforeDemoNo = 0;
  private int afterDemoNo = 0;
  private int entryType = 0;
  private int exitType = 0;
  /// <summary>
  /// Each enemy slot is a pair of fields, EnemyNoN and EnemyNoNDeadType, numbered 1 to 6, and code
  /// reading a round has to address each pair by name. Changing the slot count means adding two
  /// fields, two getters and two Clone lines per slot.
  /// </summary>
  private int enemyNo1 = 0;
  private int enemyNo1DeadType = 0;
  private int enemyNo2 = 0;
  private int enemyNo2DeadType = 0;
  private int enemyNo3 = 0;
  private int enemyNo3DeadType = 0;
  private int enemyNo4 = 0;
  private int enemyNo4DeadType = 0;
  private int enemyNo5 = 0;
  private int enemyNo5DeadType = 0;
  private int enemyNo6 = 0;
  private int enemyNo6DeadType = 0;
  /// <summary>
  /// info starts as string.Empty rather than null.
  /// </summary>
  private string info = string.Empty;

  public RoundDetail() { }

  public RoundDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all twenty fields. name and info are shared string references, which does no harm
    // because strings are immutable, and every other field is an int.
    return new RoundDetail()
    {
      roundNo = this.roundNo,
      questNo = this.questNo,
      name = this.name,
      beforeDemoNo = this.beforeDemoNo,
      afterDemoNo = this.afterDemoNo,
      entryType = this.entryType,
      exitType = this.exitType,
      enemyNo1 = this.enemyNo1,
      enemyNo1DeadType = this.enemyNo1DeadType,
      enemyNo2 = this.enemyNo2,
      enemyNo2DeadType = this.enemyNo2DeadType,
      enemyNo3 = this.enemyNo3,
      enemyNo3DeadType = this.enemyNo3DeadType,
      enemyNo4 = this.enemyNo4,
      enemyNo4DeadType = this.enemyNo4DeadType,
      enemyNo5 = this.enemyNo5,
      enemyNo5DeadType = this.enemyNo5DeadType,
      enemyNo6 = this.enemyNo6,
      enemyNo6DeadType = this.enemyNo6DeadType,
      info = this.info
    };
  }


  /// <summary>
  /// Getter-only properties that mirror the fields one to one.
  /// </summary>
  public int RoundNo { get { return this.roundNo; } }
  public int QuestNo { get { return this.questNo; } }
  public string Name { get { return this.name; } }
  public int BeforeDemoNo { get { return this.beforeDemoNo; } }
  public int AfterDemoNo { get { return this.afterDemoNo; } }
  public int EntryType { get { return this.entryType; } }
  public int ExitType { get { return this.exitType; } }
  public int EnemyNo1 { get { return this.enemyNo1; } }
  public int EnemyNo1DeadType { get { return this.enemyNo1DeadType; } }
  public int EnemyNo2 { get { return this.enemyNo2; } }
  public int EnemyNo2DeadType { get { return this.enemyNo2DeadType; } }
  public int EnemyNo3 { get { return this.enemyNo3; } }
  public int EnemyNo3DeadType { get { return this.enemyNo3DeadType; } }
  public int EnemyNo4 { get { return this.enemyNo4; } }
  public int EnemyNo4DeadType { get { return this.enemyNo4DeadType; } }
  public int EnemyNo5 { get { return this.enemyNo5; } }
  public int EnemyNo5DeadType { get { return this.enemyNo5DeadType; } }
  public int EnemyNo6 { get { return this.enemyNo6; } }
  public int EnemyNo6DeadType { get { return this.enemyNo6DeadType; } }
  public string Info { get { return this.info; } }
}
