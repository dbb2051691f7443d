using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Subtracts its second input image from its first pixel by pixel, clipped at black.
/// </summary>
[Serializable]
public class OperatorSubtract : OperatorComponent
{
	public OperatorSubtract()
	{
	}

	public OperatorSubtract(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override int InputCount => 2;

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) => Combine(images, v => v[0] - v[1]);

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorSubtract;
}
