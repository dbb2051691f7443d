namespace PriraTor.AlignmentObjects.Components.Sensors.CaptureTriggers;

/// <summary>
/// Represents a Location Distance Based Trigger Cache Handler.
/// </summary>
public class LDDCaptureTriggerItem : CaptureTriggerBase
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public LDDCaptureTriggerItem()
	{
	}
}
