/*
 * Read-only shop row with a number, a name, an int cost, an int charge and an info text, passed to
 * Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class ShopExchangeZeniDetail : DetailBase
{
  private int no = 0;
  private string name = string.Empty;
  /// <summary>
  /// cost and charge are separate ints that the class does not relate to each other, so any ratio
  /// between them is worked out by the code reading them.
  /// </summary>
  private int cost = 0;
  private int charge = 0;
  private string info = string.Empty;

  public ShopExchangeZeniDetail() { }

  public ShopExchangeZeniDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all five fields; the strings are shared by reference, which does no harm because
    // strings are immutable.
    return new ShopExchangeZeniDetail()
    {
      no = this.no,
      name = this.name,
      cost = this.cost,
      charge = this.charge,
      info = this.info
    };
  }

  public int No { get { return this.no; } }
  public string Name { get { return this.name; } }
  public int Cost { get { return this.cost; } }
  public int Charge { get { return this.charge; } }
  public string Info { get { return this.info; } }
}
