/*
 * Read-only reward row of a reward number, its group number, an emission item number and a count,
 * passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class PvpRewardDetail : DetailBase
{
  private int pvpRewardNo = 0;
  private int pvpRewardGroupNo = 0;
  private int emissionItemNo = 0;
  private int itemCnt = 0;

  public PvpRewardDetail() { }

  public PvpRewardDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all four int fields. A field added to the class must be added here as well, or clones
    // get 0 for it.
    return new PvpRewardDetail()
    {
      pvpRewardNo = this.pvpRewardNo,
      pvpRewardGroupNo = this.pvpRewardGroupNo,
      emissionItemNo = this.emissionItemNo,
      itemCnt = this.itemCnt
    };
  }

  public int PvpRewardNo { get { return this.pvpRewardNo; } }
  public int PvpRewardGroupNo { get { return this.pvpRewardGroupNo; } }
  public int EmissionItemNo { get { return this.emissionItemNo; } }
  public int ItemCnt { get { return this.itemCnt; } }
}
