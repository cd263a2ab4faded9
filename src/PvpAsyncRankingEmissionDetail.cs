/*
 * Read-only row pairing a ranking emission number and a rank with a reward group number, passed to
 * Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class PvpAsyncRankingEmissionDetail : DetailBase
{
  private int emissonNo = 0;
  private int rankingEmissionNo = 0;
  private int rank = 0;
  private int pvpRewardGroupNo = 0;

  public PvpAsyncRankingEmissionDetail() { }

  public PvpAsyncRankingEmissionDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all four int fields, so the clone is fully independent of this instance. A field
    // added to the class needs a line here too.
    return new PvpAsyncRankingEmissionDetail()
    {
      emissonNo = this.emissonNo,
      rankingEmissionNo = this.rankingEmissionNo,
      rank = this.rank,
      pvpRewardGroupNo = this.pvpRewardGroupNo
    };
  }

  public int EmissonNo { get { return this.emissonNo; } }
  public int RankingEmissionNo { get { return this.rankingEmissionNo; } }
  public int Rank { get { return this.rank; } }
  public int PvpRewardGroupNo { get { return this.pvpRewardGroupNo; } }
}
