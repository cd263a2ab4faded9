/*
 * Holds one PvpAsync event row as read-only values: the dictionary constructor hands the row to
 * the inherited Set, the getters expose each field, and Clone builds an independent copy. No
 * member here writes a field after construction except the initializer inside Clone, which fills a
 * new object.
 */
using System;
using System.Collections.Generic;
public class PvpAsyncDetail : DetailBase
{
  private int eventNo = 0;
  private string name = string.Empty;
  private string description = string.Empty;
  private int typeNo = 0;
  private int maxRound = 0;
  private int rankingEmissionNo = 0;
  /// <summary>
  /// The four date fields start as default(DateTime), which equals DateTime.MinValue. A date that
  /// is never assigned therefore compares earlier than any real time, so a test such as now &gt;=
  /// StartDate is true for it.
  /// </summary>
  private DateTime startDate = default(DateTime);
  private DateTime endDate = default(DateTime);
  private DateTime aggregateDate = default(DateTime);
  private DateTime logDate = default(DateTime);
  private int backgroundImageNo = 0;
  private int stageEffectType = 0;
  private int correctionNo = 0;
  private int rateNo = 0;
  private int emissionGroupNo = 0;
  private int enemyEventNo = 0;

  public PvpAsyncDetail() { }

  /// <summary>
  /// Passes the whole row to Set. Any field that is not assigned keeps its initializer above: 0,
  /// string.Empty or DateTime.MinValue.
  /// </summary>
  public PvpAsyncDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  {
    // Copies all sixteen fields into a new instance; the object initializer can write private
    // fields because it runs inside the class. A field added later must also be listed here, or
    // clones get its default value. The strings are shared by reference, which does no harm
    // because strings are immutable, and the DateTime values are copied.
    return new PvpAsyncDetail()
    {
      eventNo = this.eventNo,
      name = this.name,
      description = this.description,
      typeNo = this.typeNo,
      maxRound = this.maxRound,
      rankingEmissionNo = this.rankingEmissionNo,
      startDate = this.startDate,
      endDate = this.endDate,
      aggregateDate = this.aggregateDate,
      logDate = this.logDate,
      backgroundImageNo = this.backgroundImageNo,
      stageEffectType = this.stageEffectType,
      correctionNo = this.correctionNo,
      rateNo = this.rateNo,
      emissionGroupNo = this.emissionGroupNo,
      enemyEventNo = this.enemyEventNo
    };
  }

  /// <summary>
  /// Getter-only properties, so callers can read these values but never assign them.
  /// </summary>
  public int EventNo { get { return this.eventNo; } }
  public string Name { get { return this.name; } }
  public string Description { get { return this.description; } }
  public int TypeNo { get { return this.typeNo; } }
  public int MaxRound { get { return this.maxRound; } }
  public int RankingEmissionNo { get { return this.rankingEmissionNo; } }
  public DateTime StartDate { get { return this.startDate; } }
  public DateTime EndDate { get { return this.endDate; } }
  public DateTime AggregateDate { get { return this.aggregateDate; } }
  public DateTime LogDate { get { return this.logDate; } }
  public int BackgroundImageNo { get { return this.backgroundImageNo; } }
  public int StageEffectType { get { return this.stageEffectType; } }
  public int CorrectionNo { get { return this.correctionNo; } }
  public int RateNo { get { return this.rateNo; } }
  public int EmissionGroupNo { get { return this.emissionGroupNo; } }
  public int EnemyEventNo { get { return this.enemyEventNo; } }
}
