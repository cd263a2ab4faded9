/*
 * Read-only pair of a quest number and a location number, passed to Set on construction and
 * duplicated by Clone.
 */
using System.Collections.Generic;
public class QuestLocationDetail : DetailBase
{
  private int questNo = 0;
  private int locationNo = 0;

  public QuestLocationDetail() { }

  public QuestLocationDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Both fields are ints, so the clone shares no state with the source.
    return new QuestLocationDetail()
    {
      questNo = this.questNo,
      locationNo = this.locationNo
    };
  }

  public int QuestNo { get { return this.questNo; } }
  public int LocationNo { get { return this.locationNo; } }
}
