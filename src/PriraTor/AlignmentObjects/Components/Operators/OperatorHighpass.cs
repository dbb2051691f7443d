using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Keeps the fine detail: each pixel becomes how far it lies from the mean of the square around
/// it, so flat areas are black and edges bright.
/// </summary>
[Serializable]
public class OperatorHighpass : OperatorFilter
{
	public OperatorHighpass()
	{
	}

	public OperatorHighpass(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) =>
		Combine(new[] { images[0], BoxMean(images[0]) }, v => Math.Abs(v[0] - v[1]));

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorHighPass;
}
