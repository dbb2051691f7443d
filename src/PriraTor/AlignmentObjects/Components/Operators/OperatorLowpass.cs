using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Smooths the image: each pixel becomes the mean of the square around it.
/// </summary>
[Serializable]
public class OperatorLowpass : OperatorFilter
{
	public OperatorLowpass()
	{
	}

	public OperatorLowpass(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) => BoxMean(images[0]);

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorLowPass;
}
