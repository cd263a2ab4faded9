/// <summary>
/// Names of event object kinds as EventObject compares them with its EventObjectType.
/// </summary>
public static class EventType
{
	/// <summary>
	/// デモ再生のみ (no icon or name plate)
	/// </summary>
	public const FieldMapEventObjectType DEMO_ONLY = FieldMapEventObjectType.DemoOnly;
}
