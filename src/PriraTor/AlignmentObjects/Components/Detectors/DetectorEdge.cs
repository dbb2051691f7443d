using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// Finds the strongest step between dark and bright along the search direction: the edge lies
/// between the two neighbouring columns (or rows) whose mean grey levels differ most, and the
/// metric is that difference as a share of full white.
/// </summary>
[Serializable]
public class DetectorEdge : DetectorProfile
{
	public DetectorEdge()
	{
	}

	public DetectorEdge(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override Detection Detect(IReadOnlyList<BitmapInfo> images)
	{
		var profile = Profile(images[0]);
		int best = 1;
		for (int i = 2; i < profile.Length; i++)
		{
			if (Math.Abs(profile[i] - profile[i - 1]) > Math.Abs(profile[best] - profile[best - 1]))
			{
				best = i;
			}
		}
		return profile.Length < 2
			? LineAt(images[0], 0, 0)
			: LineAt(images[0], best - 0.5, Math.Abs(profile[best] - profile[best - 1]) / 255);
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorEdge;
}
