/*
 * Read-only pair of a quest number and an emission item number, passed to Set on construction and
 * duplicated by Clone.
 */
using System.Collections.Generic;
public class QuestTipsDetail : DetailBase
{
  private int questNo = 0;
  private int emissionItemNo = 0;

  public QuestTipsDetail() { }

  public QuestTipsDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Both fields are value types, so the copy is independent of the source.
    return new QuestTipsDetail()
    {
      questNo = this.questNo,
      emissionItemNo = this.emissionItemNo
    };
  }

  public int QuestNo { get { return this.questNo; } }
  public int EmissionItemNo { get { return this.emissionItemNo; } }
}
