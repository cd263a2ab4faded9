/*
 * Plain holder for one event character's keys, area, view number and date window.
 */
using System;

/// <summary>
/// マップに出るイベントキャラ(アイテム・バトル)
/// </summary>
public class EventCharaInfo
{
	public string UniquKey = string.Empty;
	public int KeyCode;
	public int AreaNo;
	public int EventItemViewNo;
	public DateTime StartDate;
	public DateTime EndDate;

	public void Clear()
	{
		// Clear returns every field to the value a new instance starts with, since default
		// DateTime is DateTime.MinValue.
		this.UniquKey = string.Empty;
		this.KeyCode = 0;
		this.AreaNo = 0;
		this.EventItemViewNo = 0;
		this.StartDate = DateTime.MinValue;
		this.EndDate = DateTime.MinValue;
	}
}
