/*
 * Resamples the image by Factor through Remap with nearest-pixel lookup, and divides the
 * transform's pixel axes by the same factor so that each output pixel covers the matching world
 * distance.
 */
using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Resizes the image by a factor (nearest pixel); the transform follows, so each feature keeps its
/// place in the world.
/// </summary>
[Serializable]
public class OperatorScale : OperatorComponent
{
	public OperatorScale()
	{
	}

	public OperatorScale(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorScaleFactor")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorScaleFactorDescription")]
	public double Factor { get; set; } = 1;

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		var transform = image.Transform;
		// The transform's fields are float, so the factor is narrowed to match.
		float factor = (float)Factor;
		// Factor 2 halves each pixel's world step, since twice as many pixels span the same width;
		// Dx, Dy and Dz stay, so pixel (0, 0) keeps its origin.
		transform.Xx /= factor; transform.Xy /= factor; transform.Xz /= factor;
		transform.Yx /= factor; transform.Yy /= factor; transform.Yz /= factor;
		// Sizes are rounded and kept at least 1: 100 pixels at factor 0.333 give 33. Output x
		// reads source floor(x / Factor): factor 2 maps x = 5 to 2.
		return Remap(image, Math.Max(1, (int)Math.Round(image.Width * Factor)), Math.Max(1, (int)Math.Round(image.Height * Factor)), transform,
			(x, y) => ((int)Math.Floor(x / Factor), (int)Math.Floor(y / Factor)));
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorScale;
}
