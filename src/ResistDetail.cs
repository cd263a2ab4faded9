/*
 * Read-only row linking a resist number and group number to a buff type number with a float rate,
 * passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class ResistDetail : DetailBase
{
  private int resistNo = 0;
  private int resistGroupNo = 0;
  private int buffTypeNo = 0;
  /// <summary>
  /// The class applies no range to resistRate, so whatever float is stored comes back from
  /// ResistRate unchanged.
  /// </summary>
  private float resistRate = 0.0f;

  public ResistDetail() { }

  public ResistDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // All four fields are value types, so the clone is independent.
    return new ResistDetail()
    {
      resistNo = this.resistNo,
      resistGroupNo = this.resistGroupNo,
      buffTypeNo = this.buffTypeNo,
      resistRate = this.resistRate
    };
  }

  public int ResistNo { get { return this.resistNo; } }
  public int ResistGroupNo { get { return this.resistGroupNo; } }
  public int BuffTypeNo { get { return this.buffTypeNo; } }
  public float ResistRate { get { return this.resistRate; } }
}
