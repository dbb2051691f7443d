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

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) => Crop(images[0], Region);

	/// <summary>
	/// The region (pixels) of the image, with the transform following it; parts outside the image
	/// are black. The 2D detectors cut their area of interest with it too.
	/// </summary>
	public static BitmapInfo Crop(BitmapInfo image, Rectangle region)
	{
		var transform = image.Transform;
		transform.Dx += transform.Xx * region.X + transform.Yx * region.Y;
		transform.Dy += transform.Xy * region.X + transform.Yy * region.Y;
		transform.Dz += transform.Xz * region.X + transform.Yz * region.Y;
		var pixels = new byte[region.Width * region.Height];
		int left = Math.Max(0, region.X), right = Math.Min(image.Width, region.Right);
		for (int y = Math.Max(0, region.Y); y < Math.Min(image.Height, region.Bottom) && left < right; y++)
		{
			Array.Copy(image.BitmapByteArray, y * image.Width + left, pixels, (y - region.Y) * region.Width + left - region.X, right - left);
		}
		return new BitmapInfo(pixels, region.Width, region.Height, transform);
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorCrop;
}
