/*
 * Read-only shop item row with a number, a name, a cost and an info text, passed to Set on
 * construction and copied by Clone.
 */
using System.Collections.Generic;
public class ShopItemListDetail : DetailBase
{
  private int shopItemNo = 0;	//!< アイテムNo
  private string name = string.Empty;	//!< アイテム名
  private int cost = 0;	//!< 消費GP
  private string info = string.Empty;	//!< 説明文

  public ShopItemListDetail() { }

  public ShopItemListDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all four fields. The two strings are shared by reference, which does no harm because
    // strings are immutable.
    return new ShopItemListDetail()
    {
      shopItemNo = this.shopItemNo,
      name = this.name,
      cost = this.cost,
      info = this.info
    };
  }

  public int ShopItemNo { get { return this.shopItemNo; } }
  public string Name { get { return this.name; } }
  public int Cost { get { return this.cost; } }
  public string Info { get { return this.info; } }
}
