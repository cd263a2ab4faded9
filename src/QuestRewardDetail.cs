/*
 * Read-only reward row of a reward number, a group number, an emission item number and a drop
 * count, passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class QuestRewardDetail : DetailBase
{
  private int questRewardNo = 0;
  private int questRewardGroupNo = 0;
  private int emissionItemNo = 0;
  private int dropCnt = 0;

    public QuestRewardDetail() { }

  public QuestRewardDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all four int fields. A new field must be added here as well, or clones carry 0 for
    // it.
    return new QuestRewardDetail()
    {
      questRewardNo = this.questRewardNo,
      questRewardGroupNo = this.questRewardGroupNo,
      emissionItemNo = this.emissionItemNo,
      dropCnt = this.dropCnt
    };
  }

  public int QuestRewardNo { get { return this.questRewardNo; } }
  public int QuestRewardGroupNo { get { return this.questRewardGroupNo; } }
  public int EmissionItemNo { get { return this.emissionItemNo; } }
  public int DropCnt { get { return this.dropCnt; } }
}
