using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.HelperClasses;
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
/// the metric reaches MetricPassThreshold. The outline of the feature is drawn on the image.
/// </summary>
[Serializable]
public abstract class DetectorComponent2D : DetectorComponent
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
			: Detect(images);

		var pose = new Pose();
		if (found.Error == null)
		{
			var t = images[0].Transform;
			pose = new Pose(
				t.Xx * found.X + t.Yx * found.Y + t.Dx,
				t.Xy * found.X + t.Yy * found.Y + t.Dy,
				t.Xz * found.X + t.Yz * found.Y + t.Dz,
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
