using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Adds its two input images pixel by pixel, clipped at white.
/// </summary>
[Serializable]
public class OperatorAdd : OperatorComponent
{
	public OperatorAdd()
	{
	}

	public OperatorAdd(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override int InputCount => 2;

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) => Combine(images, v => v[0] + v[1]);

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorAdd;
}
