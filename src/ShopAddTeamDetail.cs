/*
 * Read-only shop entry with a number, a name, an int cost, an info text and a cond value, passed
 * to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class ShopAddTeamDetail : DetailBase
{
  private int shopTeamNo = 0;
  private string name = string.Empty;
  /// <summary>
  /// cost is an int with no range applied here, so 0 or a negative value reaches callers unchanged.
  /// </summary>
  private int cost = 0;
  private string info = string.Empty;
  private int cond = 0;

  public ShopAddTeamDetail() { }

  public ShopAddTeamDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all five fields; a field added later must be listed here too.
    return new ShopAddTeamDetail()
    {
      shopTeamNo = this.shopTeamNo,
      name = this.name,
      cost = this.cost,
      info = this.info,
      cond = this.cond
    };
  }

  public int ShopTeamNo { get { return this.shopTeamNo; } }
  public string Name { get { return this.name; } }
  public int Cost { get { return this.cost; } }
  public string Info { get { return this.info; } }
  public int Cond { get { return this.cond; } }
}
