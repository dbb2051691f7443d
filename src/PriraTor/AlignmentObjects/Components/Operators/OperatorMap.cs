/*
 * Combine calls the lambda once per pixel with v[0] as that pixel's grey level, then rounds the
 * result and clips it to 0..255, so OutputBlack or OutputWhite set outside that range saturate.
 */
using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Maps the grey levels: InputBlack and below become OutputBlack, InputWhite and above become
/// OutputWhite, and the levels between are spread linearly between the two.
/// </summary>
[Serializable]
public class OperatorMap : OperatorComponent
{
	public OperatorMap()
	{
	}

	public OperatorMap(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMapInputBlack")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMapInputBlackDescription")]
	public int InputBlack { get; set; }

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMapInputWhite")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMapInputWhiteDescription")]
	public int InputWhite { get; set; } = 255;

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMapOutputBlack")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMapOutputBlackDescription")]
	public int OutputBlack { get; set; }

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorMapOutputWhite")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorMapOutputWhiteDescription")]
	public int OutputWhite { get; set; } = 255;

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images) => Combine(images, v =>
	{
		// Equal input levels turn the ramp into a threshold, avoiding a division by zero: levels
		// at or above InputWhite give 1, others 0. Otherwise, with InputBlack 50 and InputWhite
		// 150, level 100 gives 0.5, and levels outside the range clamp to 0 or 1; InputWhite below
		// InputBlack gives a falling ramp.
		double fraction = InputWhite == InputBlack
			? (v[0] >= InputWhite ? 1 : 0)
			: Math.Max(0, Math.Min(1, (v[0] - InputBlack) / (double)(InputWhite - InputBlack)));
		// With OutputBlack 0 and OutputWhite 200, a fraction of 0.5 gives 100; OutputWhite below
		// OutputBlack inverts the image.
		return OutputBlack + fraction * (OutputWhite - OutputBlack);
	});

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorMap;
}
