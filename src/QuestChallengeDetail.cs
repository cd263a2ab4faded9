/*
 * Read-only challenge row of a challenge number, a condition type and value, an info text and a
 * reward group number, passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class QuestChallengeDetail : DetailBase
{
  private int challengeNo = 0;
  private int conditionType = 0;
  private int conditionValue = 0;
  /// <summary>
  /// info starts as string.Empty, so Info on an instance built with the empty constructor returns
  /// string.Empty rather than null.
  /// </summary>
  private string info = string.Empty;
  private int questRewardGroupNo = 0;

  public QuestChallengeDetail() { }

  public QuestChallengeDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all five fields. The info string is shared by reference, which does no harm because
    // strings are immutable.
    return new QuestChallengeDetail()
    {
      challengeNo = this.challengeNo,
      conditionType = this.conditionType,
      conditionValue = this.conditionValue,
      info = this.info,
      questRewardGroupNo = this.questRewardGroupNo
    };
  }

  public int ChallengeNo { get { return this.challengeNo; } }
  public int ConditionType { get { return this.conditionType; } }
  public int ConditionValue { get { return this.conditionValue; } }
  public string Info { get { return this.info; } }
  public int QuestRewardGroupNo { get { return this.questRewardGroupNo; } }
}
