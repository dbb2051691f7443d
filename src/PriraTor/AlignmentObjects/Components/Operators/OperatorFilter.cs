/*
 * Provides BoxMean, a box filter that derived operators call from their Process; it averages a
 * square of side 2*(KernelSize/2)+1 around each pixel and keeps the image size and transform.
 */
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
		// Even sizes round down to the next odd square: KernelSize 4 gives radius 2, a 5x5 square;
		// 0 or 1 give radius 0, copying the image, and negative sizes also give 0.
		int radius = Math.Max(0, KernelSize / 2), width = image.Width, height = image.Height;
		var pixels = new byte[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int sum = 0;
				for (int dy = -radius; dy <= radius; dy++)
				{
					for (int dx = -radius; dx <= radius; dx++)
					{
						// Clamping both indices repeats the border pixels: at x = 0 with radius 1,
						// dx = -1 reads column 0 again.
						sum += image.BitmapByteArray[Math.Max(0, Math.Min(height - 1, y + dy)) * width + Math.Max(0, Math.Min(width - 1, x + dx))];
					}
				}
				// The mean is rounded, not truncated: a sum of 1276 over 9 pixels gives 141.8,
				// stored as 142.
				pixels[y * width + x] = (byte)Math.Round(sum / (double)((2 * radius + 1) * (2 * radius + 1)));
			}
		}
		return new BitmapInfo(pixels, width, height, image.Transform);
	}
}
