/*
 * Remap builds an image of the same size whose pixels are read from the mirrored source positions,
 * and the transform is passed through unchanged.
 */
using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Flips the image left to right and/or top to bottom.
/// </summary>
[Serializable]
public class OperatorMirror : OperatorComponent
{
	public OperatorMirror()
	{
	}

	public OperatorMirror(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMirrorHorizontal")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMirrorHorizontalDescription")]
	public bool FlipHorizontal { get; set; } = true;

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMirrorVertical")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMirrorVerticalDescription")]
	public bool FlipVertical { get; set; }

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		// Width 640 maps x = 0 to source column 639; mirrored indices always fall inside the
		// image, so no black fills in. Both flags false copies the image; both true equals a half
		// turn.
		return Remap(image, image.Width, image.Height, image.Transform, (x, y) => (
			FlipHorizontal ? image.Width - 1 - x : x,
			FlipVertical ? image.Height - 1 - y : y));
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorMirror;
}
