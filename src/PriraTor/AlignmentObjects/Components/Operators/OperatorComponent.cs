using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.Properties;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// A component that turns its input image(s) into a new image.
/// </summary>
[Serializable]
public abstract class OperatorComponent : AlignmentComponent
{
	public OperatorComponent()
	{
		Initialize();
	}

	public OperatorComponent(string name, Guid guid)
		: base(name, guid)
	{
		Initialize();
	}

	private void Initialize()
	{
		ComponentType = AlignmentComponentTypes.Operator;
		OperatorCategory = HelperMethods.GetOperatorCategory(Tool);
	}

	/// <summary>
	/// The group of similar operators this one belongs to; choosing another in the editor replaces
	/// the operator with the first tool of that group.
	/// </summary>
	[DisplayNameLocalizedML(typeof(Resources), "ComponentOperatorCategoryDisplayName")]
	public OperatorCategories OperatorCategory { get; set; }

	/// <summary>
	/// How many input images the operator takes; they must have the same size.
	/// </summary>
	protected virtual int InputCount => 1;

	/// <summary>
	/// Makes the output image from the input images (InputCount valid images of one size).
	/// </summary>
	protected abstract BitmapInfo Process(IReadOnlyList<BitmapInfo> images);

	/// <summary>
	/// Gives a 2D image result; a missing or invalid input, or inputs of different sizes, give a
	/// failed result with no image.
	/// </summary>
	protected override void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		var images = inputResults.Take(InputCount).Select(r => (r as ProcessingComponentResults2D)?.BitmapInfo).ToList();
		BitmapInfo output = null;
		string error = null;
		if (images.Count < InputCount || images.Any(b => b == null || !b.IsValid))
		{
			error = Resources.InputIsNull;
		}
		else if (images.Any(b => b.Width != images[0].Width || b.Height != images[0].Height))
		{
			error = Resources.OperatorImageSizesDiffer;
		}
		else
		{
			output = Process(images);
		}
		ComponentResults = new ProcessingComponentResults2D(new ProcessingComponentResults2DParameters(this,
			inputResults.ToList(),
			new Pose(0, 0, 0, 0, 0, 0),
			output,
			error == null ? VISION_ECR.VISION_OK : VISION_ECR.cvFailure,
			error));
	}

	/// <summary>
	/// An image of the given size whose pixel (x, y) is the source pixel that map gives for it, or
	/// 0 where that lies outside the source.
	/// </summary>
	protected static BitmapInfo Remap(BitmapInfo source, int width, int height, Xform_3d_type transform, Func<int, int, (int X, int Y)> map)
	{
		var pixels = new byte[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				var (sx, sy) = map(x, y);
				if (sx >= 0 && sx < source.Width && sy >= 0 && sy < source.Height)
				{
					pixels[y * width + x] = source.BitmapByteArray[sy * source.Width + sx];
				}
			}
		}
		return new BitmapInfo(pixels, width, height, transform);
	}

	/// <summary>
	/// An image of the size of the first whose pixels are made from the images' pixels at the same
	/// place, clipped to 0..255.
	/// </summary>
	protected static BitmapInfo Combine(IReadOnlyList<BitmapInfo> images, Func<int[], double> pixel)
	{
		var first = images[0];
		var pixels = new byte[first.Width * first.Height];
		var values = new int[images.Count];
		for (int i = 0; i < pixels.Length; i++)
		{
			for (int k = 0; k < values.Length; k++)
			{
				values[k] = images[k].BitmapByteArray[i];
			}
			pixels[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(pixel(values))));
		}
		return new BitmapInfo(pixels, first.Width, first.Height, first.Transform);
	}
}
