using PriraTor.AlignmentObjects.HelperClasses.Point;

namespace PriraTor.AlignmentObjects.Components.Sensors.CaptureTriggers;

/// <summary>
/// Class representing a capture trigger with additional functionality.
/// Inherits from CaptureTriggerBase.
/// </summary>
public class CameraCaptureTriggerItem : CaptureTriggerBase
{
	/// <summary>
	/// Gets or sets The location from the previous trigger.
	/// </summary>
	public Point3d TriggerLocation { get; set; }

	/// <summary>
	/// Default constructor
	/// </summary>
	public CameraCaptureTriggerItem()
	{
	}
}
