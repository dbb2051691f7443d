using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components.Interfaces;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// Finds its pattern, the image of its second input, in the image of its first: the place where
/// the normalized cross-correlation of the pattern with the image is highest. The metric is that
/// correlation (0 to 1), the place is the pattern's centre there.
/// </summary>
[Serializable]
public class DetectorCorrelation : DetectorComponent2D, IPatternMatcher
{
	/// <summary>
	/// A pattern this many times the side of the search step is first looked for in images
	/// reduced by that step, then near the match in the full images.
	/// </summary>
	private const int CoarseSearchPatternSide = 8;

	public DetectorCorrelation()
	{
	}

	public DetectorCorrelation(string name, Guid guid)
		: base(name, guid)
	{
	}

	/// <summary>
	/// The pattern is the second input's image, which only a run changes.
	/// </summary>
	public event Action TrainingImageUpdated
	{
		add { }
		remove { }
	}

	public TrainingImage GetTrainingImage()
	{
		var pattern = InputComponents.Count > 1 ? GetInputBitmapInfo(1) : null;
		return pattern?.IsValid == true ? new TrainingImage(pattern.GetGrayscaleBitmap(), pattern.Transform) : null;
	}

	protected override Detection Detect(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		var pattern = images.ElementAtOrDefault(1);
		if (pattern == null || !pattern.IsValid || pattern.Width > image.Width || pattern.Height > image.Height)
		{
			return new Detection { Error = Resources.DetectorCorrelationNoPattern };
		}

		int step = Math.Max(1, Math.Min(pattern.Width, pattern.Height) / CoarseSearchPatternSide);
		var near = new Rectangle(0, 0, int.MaxValue, int.MaxValue);
		if (step > 1)
		{
			var coarse = Match(Reduce(image, step), Reduce(pattern, step), near);
			near = new Rectangle((coarse.X - 1) * step, (coarse.Y - 1) * step, 2 * step + 1, 2 * step + 1);
		}
		var (x, y, score) = Match(image, pattern, near);

		var outline = new GraphicsPath();
		outline.AddRectangle(new RectangleF(x - 0.5f, y - 0.5f, pattern.Width, pattern.Height));
		return new Detection
		{
			X = x + (pattern.Width - 1) / 2.0,
			Y = y + (pattern.Height - 1) / 2.0,
			Metric = Math.Max(0, score),
			Outline = outline,
		};
	}

	/// <summary>
	/// The top-left corner, within the area, where the pattern correlates best with the image.
	/// </summary>
	private static (int X, int Y, double Score) Match(BitmapInfo image, BitmapInfo pattern, Rectangle area)
	{
		int patternWidth = pattern.Width, patternHeight = pattern.Height, pixelCount = patternWidth * patternHeight;
		double patternSum = pattern.BitmapByteArray.Sum(v => (double)v);
		double patternVariance = pattern.BitmapByteArray.Sum(v => (double)v * v) - patternSum * patternSum / pixelCount;
		var best = (X: 0, Y: 0, Score: double.NegativeInfinity);
		for (int y = Math.Max(0, area.Top); y <= Math.Min(image.Height - patternHeight, area.Bottom - 1L); y++)
		{
			for (int x = Math.Max(0, area.Left); x <= Math.Min(image.Width - patternWidth, area.Right - 1L); x++)
			{
				double imageSum = 0, imageSquareSum = 0, productSum = 0;
				for (int j = 0; j < patternHeight; j++)
				{
					for (int i = 0; i < patternWidth; i++)
					{
						double v = image.BitmapByteArray[(y + j) * image.Width + x + i];
						imageSum += v;
						imageSquareSum += v * v;
						productSum += v * pattern.BitmapByteArray[j * patternWidth + i];
					}
				}
				double imageVariance = imageSquareSum - imageSum * imageSum / pixelCount;
				double score = imageVariance > 0 && patternVariance > 0 ? (productSum - imageSum * patternSum / pixelCount) / Math.Sqrt(imageVariance * patternVariance) : 0;
				if (score > best.Score)
				{
					best = (x, y, score);
				}
			}
		}
		return best;
	}

	/// <summary>
	/// The image reduced by the step: each pixel the mean of a step x step block.
	/// </summary>
	private static BitmapInfo Reduce(BitmapInfo image, int step)
	{
		int width = image.Width / step, height = image.Height / step;
		var pixels = new byte[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int sum = 0;
				for (int j = 0; j < step; j++)
				{
					for (int i = 0; i < step; i++)
					{
						sum += image.BitmapByteArray[(y * step + j) * image.Width + x * step + i];
					}
				}
				pixels[y * width + x] = (byte)(sum / (step * step));
			}
		}
		return new BitmapInfo(pixels, width, height, image.Transform);
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCorrelation;
}
