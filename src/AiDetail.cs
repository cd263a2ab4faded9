/*
 * Holds one AI action master record as read-only values. The dictionary constructor hands the
 * record to DetailBase's Set, and the getters return the stored fields. Clone builds a new
 * AiDetail with every field copied, so a copy can be handed out without sharing this instance.
 */
using System.Collections.Generic;

// AI行動マスター詳細
public class AiDetail : DetailBase
{
	/// <summary>
	/// Every field starts at 0 or string.Empty, so a value that Set does not assign reads as zero
	/// or empty, never null.
	/// </summary>
	private int aiNo = 0;
	private int aiGroupNo = 0;
	private int targetType = 0;
	private int targetValue1 = 0;
	private int monitoringType = 0;
	private int valueMin = 0;
	private int valueMax = 0;
	private int actionTarget = 0;
	private int actionType = 0;
	private float actionValue1 = 0;
	private float activeRate = 0;
	private string command = string.Empty;

	public AiDetail() { }

	public AiDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		// Each field must appear here: a field added to the class but left out of this list comes
		// back as its default in every clone.
		return new AiDetail()
		{
			aiNo = this.aiNo,
			aiGroupNo = this.aiGroupNo,
			targetType = this.targetType,
			targetValue1 = this.targetValue1,
			monitoringType = this.monitoringType,
			valueMin = this.valueMin,
			valueMax = this.valueMax,
			actionTarget = this.actionTarget,
			actionType = this.actionType,
			actionValue1 = this.actionValue1,
			activeRate = this.activeRate,
			command = this.command
		};
	}

	public int AiNo { get { return this.aiNo; } }
	public int AiGroupNo { get { return this.aiGroupNo; } }
	public int TargetType { get { return this.targetType; } }
	public int TargetValue1 { get { return this.targetValue1; } }
	public int MonitoringType { get { return this.monitoringType; } }
	public int ValueMin { get { return this.valueMin; } }
	public int ValueMax { get { return this.valueMax; } }
	public int ActionTarget { get { return this.actionTarget; } }
	public int ActionType { get { return this.actionType; } }
	public float ActionValue1 { get { return this.actionValue1; } }
	public float ActiveRate { get { return this.activeRate; } }
	public string Command { get { return this.command; } }
}
