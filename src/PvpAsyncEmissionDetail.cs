/*
 * Read-only row of an emission number, a long point value, a group number and a reward group
 * number, passed to Set on construction and copied field by field in Clone.
 */
using System.Collections.Generic;
public class PvpAsyncEmissionDetail : DetailBase
{
  private int pointEmissionNo = 0;
  /// <summary>
  /// point is a long, so it holds values above int.MaxValue (2,147,483,647) that the int fields
  /// beside it cannot.
  /// </summary>
  private long point = 0;
  private int emissionGroupNo = 0;
  private int pvpRewardGroupNo = 0;

  public PvpAsyncEmissionDetail() { }

  public PvpAsyncEmissionDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Clone returns DetailBase, so callers cast the result back to PvpAsyncEmissionDetail to reach
    // these getters.
    return new PvpAsyncEmissionDetail()
    {
      pointEmissionNo = this.pointEmissionNo,
      point = this.point,
      emissionGroupNo = this.emissionGroupNo,
      pvpRewardGroupNo = this.pvpRewardGroupNo
    };
  }

  public int PointEmissionNo { get { return this.pointEmissionNo; } }
  public long Point { get { return this.point; } }
  public int EmissionGroupNo { get { return this.emissionGroupNo; } }
  public int PvpRewardGroupNo { get { return this.pvpRewardGroupNo; } }
}
