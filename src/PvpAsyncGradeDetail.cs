/*
 * Read-only pairing of a grade number with a long point value, passed to Set on construction and
 * duplicated by Clone.
 */
using System.Collections.Generic;
public class PvpAsyncGradeDetail : DetailBase
{
  private int gradeNo = 0;
  private long point = 0;

  public PvpAsyncGradeDetail() { }

  public PvpAsyncGradeDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Both fields are value types, so the clone shares no state with this instance.
    return new PvpAsyncGradeDetail()
    {
      gradeNo = this.gradeNo,
      point = this.point
    };
  }

  public int GradeNo { get { return this.gradeNo; } }
  public long Point { get { return this.point; } }
}
