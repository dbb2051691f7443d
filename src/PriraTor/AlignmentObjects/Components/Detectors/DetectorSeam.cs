using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// Finds a seam, a narrow line darker (or brighter) than the background, across the search
/// direction. The background is the median of the column (or row) means; the seam is the run of
/// columns around the one furthest from it that lie more than half as far, and its place is their
/// centre weighted by that distance. The metric is the greatest distance as a share of full white.
/// </summary>
[Serializable]
public class DetectorSeam : DetectorProfile
{
	public DetectorSeam()
	{
	}

	public DetectorSeam(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "DetectorSeamColor")]
	[DescriptionLocalizedML(typeof(Resources), "DetectorSeamColorDescription")]
	[System.ComponentModel.TypeConverter(typeof(EnumDataConverter))]
	public SensorColors SeamColor { get; set; }

	protected override Detection Detect(IReadOnlyList<BitmapInfo> images)
	{
		var profile = Profile(images[0]);
		double background = profile.OrderBy(v => v).ElementAt(profile.Length / 2);
		double sign = SeamColor == SensorColors.BlackOnWhiteBackground ? -1 : 1;
		var depth = profile.Select(v => sign * (v - background)).ToArray();
		int best = Array.IndexOf(depth, depth.Max());
		if (depth[best] <= 0)
		{
			return LineAt(images[0], best, 0);
		}
		int first = best, last = best;
		while (first > 0 && depth[first - 1] > depth[best] / 2)
		{
			first--;
		}
		while (last < depth.Length - 1 && depth[last + 1] > depth[best] / 2)
		{
			last++;
		}
		var run = Enumerable.Range(first, last - first + 1);
		double centre = run.Sum(i => i * depth[i]) / run.Sum(i => depth[i]);
		return LineAt(images[0], centre, depth[best] / 255);
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorSeam;
}
