using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using System.Drawing;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Moves the image content by an offset in pixels; what comes in at the border is black.
/// </summary>
[Serializable]
public class OperatorShift : OperatorComponent
{
	public OperatorShift()
	{
	}

	public OperatorShift(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorShiftOffset")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorShiftOffsetDescription")]
	public Point Offset { get; set; }

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		return Remap(image, image.Width, image.Height, image.Transform, (x, y) => (x - Offset.X, y - Offset.Y));
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorShift;
}
