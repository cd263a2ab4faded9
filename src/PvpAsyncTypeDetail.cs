/*
 * Read-only row with a type number, a name and description, a force number and a banner image
 * string, passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class PvpAsyncTypeDetail : DetailBase
{
  private int typeNo = 0;
  private string name = string.Empty;
  private string description = string.Empty;
  private int forceNo = 0;
  /// <summary>
  /// imageBanner is stored as a string, not a number, and starts as string.Empty rather than null.
  /// </summary>
  private string imageBanner = string.Empty;

  public PvpAsyncTypeDetail() { }

  public PvpAsyncTypeDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // forceNo is assigned before the strings, unlike the declaration order. Each assignment is
    // independent, so the order has no effect.
    return new PvpAsyncTypeDetail()
    {
      typeNo = this.typeNo,
      forceNo = this.forceNo,
      name = this.name,
      description = this.description,
      imageBanner = this.imageBanner
    };
  }

  public int TypeNo { get { return this.typeNo; } }
  public int ForceNo { get { return this.forceNo; } }
  public string Name { get { return this.name; } }
  public string Description { get { return this.description; } }
  public string ImageBanner { get { return this.imageBanner; } }
}
