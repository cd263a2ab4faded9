/*
 * Read-only special attack row holding turn bounds, a level cap, two flag values, a buff group
 * number, a float damage rate, a raiseTension value and an info text, passed to Set on
 * construction and copied by Clone. The class only stores these values; it computes no damage and
 * checks no range.
 */
using System.Collections.Generic;
public class SpecialAttackDetail : DetailBase
{
  private int specialAttackNo = 0;
  private string name = string.Empty;
  /// <summary>
  /// levelTurnMin and levelTurnMax are stored as given, and nothing here keeps min &lt;= max.
  /// </summary>
  private int levelTurnMin = 0;
  private int levelTurnMax = 0;
  private int specialAttackLevelMax = 0;
  /// <summary>
  /// damageFlg and forwardFlg are ints, not bools, so callers compare them with a number, for
  /// example damageFlg != 0. The class does not restrict them to 0 and 1.
  /// </summary>
  private int damageFlg = 0;
  private int forwardFlg = 0;
  private int attackBuffGroupNo = 0;
  /// <summary>
  /// damageRate is a float. Combined with an int, e.g. 1000 * 1.25f = 1250f, the result needs a
  /// cast to return to int.
  /// </summary>
  private float damageRate = 0.0f;
  private string info = string.Empty;
  private int raiseTension = 0;

  public SpecialAttackDetail() { }

  public SpecialAttackDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // raiseTension is copied before info, unlike the declaration order. Each assignment is
    // independent, so the order has no effect, and all eleven fields are copied.
    return new SpecialAttackDetail()
    {
      specialAttackNo = this.specialAttackNo,
      name = this.name,
      levelTurnMin = this.levelTurnMin,
      levelTurnMax = this.levelTurnMax,
      specialAttackLevelMax = this.specialAttackLevelMax,
      damageFlg = this.damageFlg,
      forwardFlg = this.forwardFlg,
      attackBuffGroupNo = this.attackBuffGroupNo,
      damageRate = this.damageRate,
      raiseTension = this.raiseTension,
      info = this.info
    };
  }

  public int SpecialAttackNo { get { return this.specialAttackNo; } }
  public string Name { get { return this.name; } }
  public int LevelTurnMin { get { return this.levelTurnMin; } }
  public int LevelTurnMax { get { return this.levelTurnMax; } }
  public int SpecialAttackLevelMax { get { return this.specialAttackLevelMax; } }
  public int DamageFlg { get { return this.damageFlg; } }
  public int ForwardFlg { get { return this.forwardFlg; } }
  public int AttackBuffGroupNo { get { return this.attackBuffGroupNo; } }
  public float DamageRate { get { return this.damageRate; } }
  public int RaiseTension { get { return this.raiseTension; } }
  public string Info { get { return this.info; } }
}
