/*
 * Read-only row of a type number, a base star value, two bonus bounds and a float rate, passed to
 * Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class PvpAsyncPointDetail : DetailBase
{
  private int typeNo = 0;
  private int baseStar = 0;
  /// <summary>
  /// minBonus and maxBonus are plain stored values, and this class applies no ordering or range to
  /// them.
  /// </summary>
  private int minBonus = 0;
  private int maxBonus = 0;
  /// <summary>
  /// A float keeps about seven significant digits, so a rate such as 0.1 is stored as the nearest
  /// float, not exactly 0.1.
  /// </summary>
  private float subtractionRate = 0;

  public PvpAsyncPointDetail() { }

  public PvpAsyncPointDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    return new PvpAsyncPointDetail()
    {
      typeNo = this.typeNo,
      baseStar = this.baseStar,
      minBonus = this.minBonus,
      maxBonus = this.maxBonus,
      subtractionRate = this.subtractionRate
    };
  }

  public int TypeNo { get { return this.typeNo; } }
  public int BaseStar { get { return this.baseStar; } }
  public int MinBonus { get { return this.minBonus; } }
  public int MaxBonus { get { return this.maxBonus; } }
  public float SubtractionRate { get { return this.subtractionRate; } }
}
