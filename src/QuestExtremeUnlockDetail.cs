/*
 * Read-only unlock row for a quest: an extreme number, a quest number, an unlock number and five
 * condition slots, each made of a type, a value and an item number. The row is passed to Set on
 * construction, read through the getters and duplicated by Clone. The class itself evaluates no
 * condition; it only stores the fifteen slot values for whatever reads them.
 */
using System.Collections.Generic;
public class QuestExtremeUnlockDetail : DetailBase
{
  private int extremeNo = 0;
  private int questNo = 0;
  private int unlockNo = 0;
  /// <summary>
  /// Each slot is three parallel fields rather than an object, so slot n is read as ConditionNType,
  /// ConditionNValue and ConditionNItem together. A slot that is never assigned reads 0 in all
  /// three. Changing the slot count means adding or removing three fields, three getters and three
  /// Clone lines.
  /// </summary>
  private int condition1Type = 0;
  private int condition1Value = 0;
  private int condition1Item = 0;
  private int condition2Type = 0;
  private int condition2Value = 0;
  private int condition2Item = 0;
  private int condition3Type = 0;
  private int condition3Value = 0;
  private int condition3Item = 0;
  private int condition4Type = 0;
  private int condition4Value = 0;
  private int condition4Item = 0;
  private int condition5Type = 0;
  private int condition5Value = 0;
  private int condition5Item = 0;

  public QuestExtremeUnlockDetail() { }

  public QuestExtremeUnlockDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all eighteen fields. Every field is an int, so the clone is a full copy that shares
    // no state with the source.
    return new QuestExtremeUnlockDetail()
    {
      extremeNo = this.extremeNo,
      questNo = this.questNo,
      unlockNo = this.unlockNo,
      condition1Type = this.condition1Type,
      condition1Value = this.condition1Value,
      condition1Item = this.condition1Item,
      condition2Type = this.condition2Type,
      condition2Value = this.condition2Value,
      condition2Item = this.condition2Item,
      condition3Type = this.condition3Type,
      condition3Value = this.condition3Value,
      condition3Item = this.condition3Item,
      condition4Type = this.condition4Type,
      condition4Value = this.condition4Value,
      condition4Item = this.condition4Item,
      condition5Type = this.condition5Type,
      condition5Value = this.condition5Value,
      condition5Item = this.condition5Item
    };
  }

  /// <summary>
  /// Getter-only properties, laid out in the same slot order as the fields.
  /// </summary>
  public int ExtremeNo { get { return this.extremeNo; } }
  public int QuestNo { get { return this.questNo; } }
  public int UnlockNo { get { return this.unlockNo; } }
  public int Condition1Type { get { return this.condition1Type; } }
  public int Condition1Value { get { return this.condition1Value; } }
  public int Condition1Item { get { return this.condition1Item; } }
  public int Condition2Type { get { return this.condition2Type; } }
  public int Condition2Value { get { return this.condition2Value; } }
  public int Condition2Item { get { return this.condition2Item; } }
  public int Condition3Type { get { return this.condition3Type; } }
  public int Condition3Value { get { return this.condition3Value; } }
  public int Condition3Item { get { return this.condition3Item; } }
  public int Condition4Type { get { return this.condition4Type; } }
  public int Condition4Value { get { return this.condition4Value; } }
  public int Condition4Item { get { return this.condition4Item; } }
  public int Condition5Type { get { return this.condition5Type; } }
  public int Condition5Value { get { return this.condition5Value; } }
  public int Condition5Item { get { return this.condition5Item; } }
}
