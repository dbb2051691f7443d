using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using System.Drawing;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Cuts a rectangle (pixels) out of the image; the transform follows, so each feature keeps its
/// place in the world. Parts of the rectangle outside the image are black.
/// </summary>
[Serializable]
public class OperatorCrop : OperatorComponent
{
	public OperatorCrop()
	{
	}

	public OperatorCrop(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorCropRegion")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorCropRegionDescription")]
	public Rectangle Region { get; set; } = new Rectangle(0, 0, 100, 100);

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		var t = image.Transform;
		t.Dx += t.Xx * Region.X + t.Yx * Region.Y;
		t.Dy += t.Xy * Region.X + t.Yy * Region.Y;
		t.Dz += t.Xz * Region.X + t.Yz * Region.Y;
		return Remap(image, Region.Width, Region.Height, t, (x, y) => (x + Region.X, y + Region.Y));
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorCrop;
}
