/*
 * Read-only row for a special entry: episode, area and location building numbers, view settings, a
 * start and end date, a demo number, an event type, a user group number, a view type and a dayWeek
 * value. The row is passed to Set on construction, read through the getters and duplicated by
 * Clone. The class only stores these values and does no date or weekday check of its own, so any
 * filtering by period or day is done by the code reading it.
 */
using System;
using System.Collections.Generic;
public class SpecialDetail : DetailBase
{
  private int specialNo = 0;
  private int startEpisodeNo = 0;
  private int appearAreaNo = 0;
  private int startLocationBldgNo = 0;
  private int endLocationBldgNo = 0;
  private int viewItemNo = 0;
  private string viewDssName = string.Empty;
  private int viewIconNo = 0;
  /// <summary>
  /// startDate and endDate start as default(DateTime), equal to DateTime.MinValue. An unassigned
  /// endDate is therefore earlier than every real time, so a test like now &lt;= EndDate is false
  /// for it.
  /// </summary>
  private DateTime startDate = default(DateTime);
  private DateTime endDate = default(DateTime);
  private int playDemoNo = 0;
  private int eventType = 0;
  private int userGroupNo = 0;
  private int viewType = 0;
  /// <summary>
  /// dayWeek is a plain int; the class neither maps it to DayOfWeek nor checks its range.
  /// </summary>
  private int dayWeek = 0;

  public SpecialDetail() { }

  public SpecialDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all fifteen fields. DateTime is a value type and strings are immutable, so the clone
    // shares no mutable state with the source.
    return new SpecialDetail()
    {
      specialNo = this.specialNo,
      startEpisodeNo = this.startEpisodeNo,
      appearAreaNo = this.appearAreaNo,
      startLocationBldgNo = this.startLocationBldgNo,
      endLocationBldgNo = this.endLocationBldgNo,
      viewItemNo = this.viewItemNo,
      viewDssName = this.viewDssName,
      viewIconNo = this.viewIconNo,
      startDate = this.startDate,
      endDate = this.endDate,
      playDemoNo = this.playDemoNo,
      eventType = this.eventType,
      userGroupNo = this.userGroupNo,
      viewType = this.viewType,
      dayWeek = this.dayWeek
    };
  }

  public int SpecialNo { get { return this.specialNo; } }
  public int StartEpisodeNo { get { return this.startEpisodeNo; } }
  public int AppearAreaNo { get { return this.appearAreaNo; } }
  public int StartLocationBldgNo { get { return this.startLocationBldgNo; } }
  public int EndLocationBldgNo { get { return this.endLocationBldgNo; } }
  public int ViewItemNo { get { return this.viewItemNo; } }
  public string ViewDssName { get { return this.viewDssName; } }
  public int ViewIconNo { get { return this.viewIconNo; } }
  public DateTime StartDate { get { return this.startDate; } }
  public DateTime EndDate { get { return this.endDate; } }
  public int PlayDemoNo { get { return this.playDemoNo; } }
  public int EventType { get { return this.eventType; } }
  public int UserGroupNo { get { return this.userGroupNo; } }
  public int ViewType { get { return this.viewType; } }
  public int DayWeek { get { return this.dayWeek; } }
}
