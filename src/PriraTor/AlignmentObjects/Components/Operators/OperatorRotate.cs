using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// Turns the image content about the image centre by an angle (degrees, clockwise on the screen);
/// what comes in at the corners is black.
/// </summary>
[Serializable]
public class OperatorRotate : OperatorComponent
{
	public OperatorRotate()
	{
	}

	public OperatorRotate(string name, Guid guid)
		: base(name, guid)
	{
	}

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "OperatorRotateAngle")]
	[DescriptionLocalizedML(typeof(Resources), "OperatorRotateAngleDescription")]
	public double Angle { get; set; }

	protected override BitmapInfo Process(IReadOnlyList<BitmapInfo> images)
	{
		var image = images[0];
		double cos = Math.Cos(Angle * Math.PI / 180), sin = Math.Sin(Angle * Math.PI / 180);
		double cx = (image.Width - 1) / 2.0, cy = (image.Height - 1) / 2.0;
		// Each output pixel takes the source pixel that the rotation brings onto it.
		return Remap(image, image.Width, image.Height, image.Transform, (x, y) => (
			(int)Math.Round(cx + cos * (x - cx) + sin * (y - cy)),
			(int)Math.Round(cy - sin * (x - cx) + cos * (y - cy))));
	}

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.OperatorRotate;
}
