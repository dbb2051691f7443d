using System;
using System.Drawing;
using PriraTor.AlignmentObjects.HelperClasses.SpatialRegion;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.Components.Interfaces;

/// <summary>
/// A component that looks for a pattern; the component editor shows the pattern in its own tab.
/// </summary>
public interface IPatternMatcher
{
	/// <summary>
	/// Raised when the pattern changes other than by a run (the editor reloads it after each run).
	/// </summary>
	event Action TrainingImageUpdated;

	/// <summary>
	/// The pattern, or null when there is none.
	/// </summary>
	TrainingImage GetTrainingImage();
}

/// <summary>
/// A pattern's image with its pixel-to-world transform.
/// </summary>
public class TrainingImage
{
	public TrainingImage(Bitmap bitmap, Xform_3d_type transform)
	{
		Bitmap = bitmap;
		Transform = transform;
	}

	public Bitmap Bitmap { get; }

	public Xform_3d_type Transform { get; }
}

/// <summary>
/// A component that works on an area of interest of its input image, which the component editor
/// lets the user move, size and rotate on the image.
/// </summary>
public interface IAoiComponent
{
	SpatialRegion2d Aoi { get; }
}
