/*
 * Read-only row tying a quest number to a location number with an info text, passed to Set on
 * construction and copied by Clone.
 */
using System.Collections.Generic;
public class QuestLocationUnlockDetail : DetailBase
{
  private int questNo = 0;
  private int locationNo = 0;
  /// <summary>
  /// info starts as string.Empty, so Info returns string.Empty rather than null when no value is
  /// assigned.
  /// </summary>
  private string info = string.Empty;

  public QuestLocationUnlockDetail() { }

  public QuestLocationUnlockDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    return new QuestLocationUnlockDetail()
    {
      questNo = this.questNo,
      locationNo = this.locationNo,
      info = this.info
    };
  }

  public int QuestNo { get { return this.questNo; } }
  public int LocationNo { get { return this.locationNo; } }
  public string Info { get { return this.info; } }
}
