/*
 * Read-only store product row: a number, a name and info, two product id strings and a price under
 * the iap prefix, two more and a price under the iab prefix, basePt and freePt values, and an
 * image string. The row is passed to Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class StoreProductListDetail : DetailBase
{
  private int productNo = 0;
  private string name = string.Empty;
  private string info = string.Empty;
  /// <summary>
  /// Each prefix keeps two id strings (iapProductId with iapProductIdSandbox, iabProductId with
  /// iabProductIdTest). This class stores both and chooses neither, so the reader decides which id
  /// to use.
  /// </summary>
  private string iapProductId = string.Empty;
  private string iapProductIdSandbox = string.Empty;
  /// <summary>
  /// iapPrice and iabPrice are separate ints, and the class neither converts between them nor
  /// attaches a currency.
  /// </summary>
  private int iapPrice = 0;
  private string iabProductId = string.Empty;
  private string iabProductIdTest = string.Empty;
  private int iabPrice = 0;
  private int basePt = 0;
  private int freePt = 0;
  /// <summary>
  /// imageNo is stored as a string, so comparing it with an int requires parsing it first.
  /// </summary>
  private string imageNo = string.Empty;

  public StoreProductListDetail() { }

  public StoreProductListDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all twelve fields. A field added later must be listed here, or clones get 0 or
    // string.Empty for it.
    return new StoreProductListDetail()
    {
      productNo = this.productNo,
      name = this.name,
      info = this.info,
      iapProductId = this.iapProductId,
      iapProductIdSandbox = this.iapProductIdSandbox,
      iapPrice = this.iapPrice,
      iabProductId = this.iabProductId,
      iabProductIdTest = this.iabProductIdTest,
      iabPrice = this.iabPrice,
      basePt = this.basePt,
      freePt = this.freePt,
      imageNo = this.imageNo
    };
  }

  public int ProductNo { get { return this.productNo; } }
  public string Name { get { return this.name; } }
  public string Info { get { return this.info; } }
  public string IapProductId { get { return this.iapProductId; } }
  public string IapProductIdSandbox { get { return this.iapProductIdSandbox; } }
  public int IapPrice { get { return this.iapPrice; } }
  public string IabProductId { get { return this.iabProductId; } }
  public string IabProductIdTest { get { return this.iabProductIdTest; } }
  public int IabPrice { get { return this.iabPrice; } }
  public int BasePt { get { return this.basePt; } }
  public int FreePt { get { return this.freePt; } }
  public string ImageNo { get { return this.imageNo; } }
}
