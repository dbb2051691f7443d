using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components.Interfaces;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.SpatialRegion;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// Which way a detector looks along its image: Horizontal follows the rows (it finds upright
/// features), Vertical follows the columns.
/// </summary>
public enum SearchDirection { Horizontal, Vertical }

/// <summary>
/// A detector that finds a feature in the 2D image of its input. The result's pose is where the
/// feature lies in the world (the image's transform applied to its pixel position); it passes when
/// the metric reaches MetricPassThreshold. The outline of the feature is drawn on the image. It
/// looks only inside its area of interest of the first image.
/// </summary>
[Serializable]
public abstract class DetectorComponent2D : DetectorComponent, IAoiComponent
{
	public DetectorComponent2D()
	{
	}

	public DetectorComponent2D(string name, Guid guid)
		: base(name, guid)
	{
		SensorCategory = SensorCategories.Image;
	}

	/// <summary>
	/// What a detector found: where (pixels of the first image), how well (the metric, 0 to 1) and
	/// its outline (pixels); or why nothing could be looked for.
	/// </summary>
	protected class Detection
	{
		public double X;
		public double Y;
		public double Metric;
		public GraphicsPath Outline;
		public string Error;
	}

	/// <summary>
	/// Where the detector looks in its first image, in world units like the pose. A region with no
	/// size, as a new detector's, is fitted to the whole image at the next run. None of the searches
	/// turns, so rotation is not allowed.
	/// </summary>
	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "DetectorAoi")]
	[DescriptionLocalizedML(typeof(Resources), "DetectorAoiDescription")]
	public SpatialRegion2d Aoi { get; set; } = new SpatialRegion2d();

	/// <summary>
	/// How many input images must be there; a detector may use more when they are given.
	/// </summary>
	protected virtual int InputCount => 1;

	/// <summary>
	/// Looks for the feature; the first InputCount images are valid, the list holds all inputs.
	/// </summary>
	protected abstract Detection Detect(IReadOnlyList<BitmapInfo> images);

	protected override void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		OnComponentClearGraphics();
		var images = inputResults.Select(r => (r as ProcessingComponentResults2D)?.BitmapInfo).ToList();
		var found = images.Count < InputCount || images.Take(InputCount).Any(b => b == null || !b.IsValid)
			? new Detection { Error = Resources.InputIsNull }
			: DetectInAoi(images);

		var pose = new Pose();
		if (found.Error == null)
		{
			var transform = images[0].Transform;
			pose = new Pose(
				transform.Xx * found.X + transform.Yx * found.Y + transform.Dx,
				transform.Xy * found.X + transform.Yy * found.Y + transform.Dy,
				transform.Xz * found.X + transform.Yz * found.Y + transform.Dz,
				0, 0, 0);
		}
		bool pass = found.Error == null && found.Metric >= MetricPassThreshold;
		if (found.Outline != null)
		{
			OnComponentAddGraphics(found.Outline, 2, pass ? Color.LimeGreen : Color.Red);
		}
		ComponentResults = new DetectorComponentResults2D(new DetectorComponentResults2DParameters(this,
			inputResults.ToList(),
			pose,
			MetricPassThreshold,
			found.Metric,
			pass ? DetectorResultEnum.Pass : DetectorResultEnum.Fail,
			found.Error,
			new DetectorDrawingResults(images.FirstOrDefault(), found.Outline, pass)));
	}

	/// <summary>
	/// Detect on the part of the first image inside the area of interest; the place and outline
	/// come back in the whole image's pixels.
	/// </summary>
	private Detection DetectInAoi(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		var toPixels = HelperMethods.WorldToPixXform(image.Transform);
		if (Aoi.Size.Width <= 0 || Aoi.Size.Height <= 0)
		{
			Aoi.CenterLocation.Point.SetXY(image.Width / 2.0, image.Height / 2.0, 0, 0, image.Transform);
			Aoi.Size.SetSize(image.Width, image.Height, toPixels);
		}
		var centre = Aoi.CenterLocation.Point;
		double x = toPixels.Xx * centre.X + toPixels.Yx * centre.Y + toPixels.Dx;
		double y = toPixels.Xy * centre.X + toPixels.Yy * centre.Y + toPixels.Dy;
		double halfPixelsPerUnit = Math.Sqrt(toPixels.Xx * toPixels.Xx + toPixels.Xy * toPixels.Xy) / 2;
		int left = (int)Math.Max(0, Math.Min(image.Width - 1, Math.Round(x - Aoi.Size.Width * halfPixelsPerUnit)));
		int top = (int)Math.Max(0, Math.Min(image.Height - 1, Math.Round(y - Aoi.Size.Height * halfPixelsPerUnit)));
		int width = (int)Math.Max(1, Math.Min(image.Width, Math.Round(x + Aoi.Size.Width * halfPixelsPerUnit)) - left);
		int height = (int)Math.Max(1, Math.Min(image.Height, Math.Round(y + Aoi.Size.Height * halfPixelsPerUnit)) - top);
		var area = OperatorCrop.Crop(image, new Rectangle(left, top, width, height));
		var found = Detect(new[] { area }.Concat(images.Skip(1)).ToList());
		found.X += left;
		found.Y += top;
		found.Outline?.Transform(new Matrix(1, 0, 0, 1, left, top));
		return found;
	}
}

/// <summary>
/// A detector that looks along the rows or the columns of its image, at the mean grey level of
/// each column or row, for a feature that crosses the whole image.
/// </summary>
[Serializable]
public abstract class DetectorProfile : DetectorComponent2D
{
	public DetectorProfile()
	{
	}

	public DetectorProfile(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "DetectorSearchDirection")]
	[DescriptionLocalizedML(typeof(Resources), "DetectorSearchDirectionDescription")]
	[TypeConverter(typeof(EnumDataConverter))]
	public SearchDirection Direction { get; set; }

	/// <summary>
	/// The mean grey level of each column (Horizontal) or row (Vertical).
	/// </summary>
	protected double[] Profile(BitmapInfo image)
	{
		bool alongX = Direction == SearchDirection.Horizontal;
		var profile = new double[alongX ? image.Width : image.Height];
		for (int y = 0; y < image.Height; y++)
		{
			for (int x = 0; x < image.Width; x++)
			{
				profile[alongX ? x : y] += image.BitmapByteArray[y * image.Width + x];
			}
		}
		int across = alongX ? image.Height : image.Width;
		return profile.Select(v => v / across).ToArray();
	}

	/// <summary>
	/// A feature that crosses the whole image at the position along the search direction: its
	/// place is the middle of that line.
	/// </summary>
	protected Detection LineAt(BitmapInfo image, double position, double metric)
	{
		var outline = new GraphicsPath();
		bool alongX = Direction == SearchDirection.Horizontal;
		if (alongX)
		{
			outline.AddLine((float)position, 0, (float)position, image.Height - 1);
		}
		else
		{
			outline.AddLine(0, (float)position, image.Width - 1, (float)position);
		}
		return new Detection
		{
			X = alongX ? position : (image.Width - 1) / 2.0,
			Y = alongX ? (image.Height - 1) / 2.0 : position,
			Metric = metric,
			Outline = outline,
		};
	}
}
