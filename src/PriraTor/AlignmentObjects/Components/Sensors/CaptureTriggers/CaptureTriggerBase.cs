namespace PriraTor.AlignmentObjects.Components.Sensors.CaptureTriggers;

/// <summary>
/// Base class for capture triggers.
/// </summary>
public abstract class CaptureTriggerBase
{
	/// <summary>
	/// Initializes a new instance of the CaptureTriggerBase class.
	/// </summary>
	protected CaptureTriggerBase()
	{
	}

	/// <summary>
	/// Gets or sets the owner of this trigger.
	/// </summary>
	public object Owner { get; set; }
}
