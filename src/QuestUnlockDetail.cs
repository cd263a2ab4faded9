/*
 * Read-only row of a quest number, an unlock number and an info text, passed to Set on
 * construction and copied by Clone.
 */
using System.Collections.Generic;
public class QuestUnlockDetail : DetailBase
{
  private int questNo = 0;
  private int unlockNo = 0;
  private string info = string.Empty;

  public QuestUnlockDetail() { }

  public QuestUnlockDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // The info string is shared by reference with the source, which does no harm because strings
    // are immutable.
    return new QuestUnlockDetail()
    {
      questNo = this.questNo,
      unlockNo = this.unlockNo,
      info = this.info
    };
  }

  public int QuestNo { get { return this.questNo; } }
  public int UnlockNo { get { return this.unlockNo; } }
  public string Info { get { return this.info; } }
}
