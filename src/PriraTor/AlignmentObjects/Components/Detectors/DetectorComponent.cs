using System;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// A component that finds a pose in its input image(s) and passes or fails by its metric.
/// </summary>
[Serializable]
public abstract class DetectorComponent : AlignmentComponent
{
	public DetectorComponent()
	{
		ComponentType = AlignmentComponentTypes.Detector;
	}

	public DetectorComponent(string name)
		: base(name)
	{
		ComponentType = AlignmentComponentTypes.Detector;
	}

	public DetectorComponent(string name, Guid guid)
		: base(name, guid)
	{
		ComponentType = AlignmentComponentTypes.Detector;
	}

	/// <summary>
	/// The metric at or above which the detector passes.
	/// </summary>
	[VariantProperty]
	public virtual double MetricPassThreshold { get; set; } = 0.5;

	/// <summary>
	/// The image of the input at the index, or null when that input has no 2D image result.
	/// </summary>
	public BitmapInfo GetInputBitmapInfo(int index) =>
		(InputComponents[index]?.ComponentResults as ProcessingComponentResults2D)?.BitmapInfo;
}
