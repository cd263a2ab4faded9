/*
 * Read-only rarity row with a number, a name, an info text and a float mergeZeni value, passed to
 * Set on construction and copied by Clone.
 */
using System.Collections.Generic;
public class RareDetail : DetailBase
{
  private int rareNo = 0;
  private string name = string.Empty;
  private string info = string.Empty;
  /// <summary>
  /// mergeZeni is a float. When it is combined with an int amount the result is a float, e.g. 1000
  /// * 1.5f = 1500f, and needs an explicit cast to go back to int.
  /// </summary>
  private float mergeZeni = 0.0f;

  public RareDetail() { }

  public RareDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    return new RareDetail()
    {
      rareNo = this.rareNo,
      name = this.name,
      info = this.info,
      mergeZeni = this.mergeZeni
    };
  }

  public int RareNo { get { return this.rareNo; } }
  public string Name { get { return this.name; } }
  public string Info { get { return this.info; } }
  public float MergeZeni { get { return this.mergeZeni; } }
}
