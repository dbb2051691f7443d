using System;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// An operator that works with the mean of the KernelSize x KernelSize square around each pixel
/// (the border pixels repeated outside the image).
/// </summary>
[Serializable]
public abstract class OperatorFilter : OperatorComponent
{
	public OperatorFilter()
	{
	}

	public OperatorFilter(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorFilterKernelSize")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorFilterKernelSizeDescription")]
	public int KernelSize { get; set; } = 3;

	protected BitmapInfo BoxMean(BitmapInfo image)
	{
		int r = Math.Max(0, KernelSize / 2), w = image.Width, h = image.Height;
		var pixels = new byte[w * h];
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				int sum = 0;
				for (int dy = -r; dy <= r; dy++)
				{
					for (int dx = -r; dx <= r; dx++)
					{
						sum += image.BitmapByteArray[Math.Max(0, Math.Min(h - 1, y + dy)) * w + Math.Max(0, Math.Min(w - 1, x + dx))];
					}
				}
				pixels[y * w + x] = (byte)Math.Round(sum / (double)((2 * r + 1) * (2 * r + 1)));
			}
		}
		return new BitmapInfo(pixels, w, h, image.Transform);
	}
}
