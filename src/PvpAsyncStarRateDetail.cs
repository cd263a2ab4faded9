/*
 * Read-only mapping from a rate number to a float rate value, passed to Set on construction and
 * copied by Clone.
 */
using System.Collections.Generic;
public class PvpAsyncStarRateDetail : DetailBase
{
  private int rateNo = 0;
  private float rateValue = 0.0f;

  public PvpAsyncStarRateDetail() { }

  public PvpAsyncStarRateDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Both fields are value types, so the copy shares nothing with this instance.
    return new PvpAsyncStarRateDetail()
    {
      rateNo = this.rateNo,
      rateValue = this.rateValue
    };
  }

  public int RateNo { get { return this.rateNo; } }
  public float RateValue { get { return this.rateValue; } }
}
