using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using System.Collections.Generic;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Sensors;

/// <summary>
/// An alignment class for creating a sensor that generates a filled circle image with specified color and radius.
/// </summary>
[Serializable]
public class SensorCircle : SensorComponent
{
	/// <summary>
	/// Default Constructor
	/// </summary>
	public SensorCircle()
	{
	}

	/// <summary>
	/// Constructor setting the name property
	/// </summary>
	/// <param name="name"></param>
	public SensorCircle(string name)
		: base(name)
	{
	}

	/// <summary>
	/// Constructor, setting the name and guid
	/// </summary>
	/// <param name="name"></param>
	/// <param name="guid"></param>
	public SensorCircle(string name, Guid guid)
		: base(name, guid)
	{
		// Tool and the defaults are set only by this constructor; the other constructors leave
		// Radius at 0.
		Tool = AlignmentComponentTools.SensorCircle;
		this.Radius = 5f;
		base.SensorCategory = SensorCategories.Image;
	}

	/// <summary>
	/// Gets or sets the radius of the circle used in the sensor component.
	/// </summary>
	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "SensorCircleRadius")]
	[DescriptionLocalizedML(typeof(Resources), "SensorCircleRadiusDescription")]
	public float Radius { get; set; }

	/// <summary>
	/// Gets or sets the color of the circle that will be used in the generated image.
	/// </summary>
	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "SensorGeneratorColor")]
	[DescriptionLocalizedML(typeof(Resources), "SensorGeneratorColorDescription")]
	[TypeConverter(typeof(EnumDataConverter))]
	public SensorColors Color { get; set; }

	/// <inheritdoc />
	protected override bool ShouldRunPreload()
	{
		// Since we read nothing from disk, create our images in the preload step...
		return true;
	}

	/// <inheritdoc />
	protected override void PreloadExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		// A generator usually has no input; a missing or invalid input image leads to a null bitmap
		// with an OK code.
		var inputComponentResults = InputComponents.FirstOrDefault()?.ComponentResults as ProcessingComponentResults2D;
		var bitmapInfo = inputComponentResults?.BitmapInfo?.IsValid == true ? inputComponentResults?.BitmapInfo : null;
		bitmapInfo?.SetCameraTransform(bitmapInfo.Width, bitmapInfo.Height, new HelperClasses.Point.Point3d(0, 0, 0));

		// set transform for this image...
		var results = new ProcessingComponentResults2DParameters(this,
			inputResults.ToList(),
			new Pose(0, 0, 0, 0, 0, 0),
			bitmapInfo,
			VISION_ECR.VISION_OK,
			null);

		ComponentResults = new ProcessingComponentResults2D(results);
		// Preload and current results are separate objects built from the same parameters.
		PreloadResults = new ProcessingComponentResults2D(results);
	}

	/// <inheritdoc />
	protected override void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		// make sure inherited call is made...
		base.PrimaryExecutionVarientSpecific(inputResults, cancellationToken);

		// If we are using previous results, then we are done...
		if (DatabaseOverrideEnabled)
		{
			return;
		}

		var ecr = VISION_ECR.VISION_OK;
		var binningSize = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Binning;
		if (binningSize <= 0)
		{
			// A binning of zero or less is treated as 1, which avoids a division by zero.
			binningSize = 1;
		}

		// Binning divides the camera size with integer division; for example, 2448 / 3 gives 816.
		var width = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Width / binningSize;
		var height = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Height / binningSize;
		var byteArray = new byte[width * height];

		var bitmapInfo = new BitmapInfo(byteArray, width, height, BindableTransform.IDENTITY_TRANSFORM);

		// The transform is set before the radius conversion, which uses it.
		bitmapInfo.SetCameraTransform(width, height, new HelperClasses.Point.Point3d(0, 0, 0));

		// Radius is in world units and is truncated to whole pixels.
		var radiusInPixels = (int)HelperMethods.WorldToPixANumber(bitmapInfo, Radius);

		// The native call fills byteArray in place; its return code becomes the result's error
		// code.
		ecr = (VISION_ECR)EVRARIACommon.DLLImports.VisionDLLImports.generate_filled_circle(
			width,
			height,
			radiusInPixels,
			Color == SensorColors.BlackOnWhiteBackground,
			byteArray);

		// The image is rebuilt from the filled buffer so the result holds the generated pixels.
		bitmapInfo = new BitmapInfo(byteArray, width, height, BindableTransform.IDENTITY_TRANSFORM);

		bitmapInfo.SetCameraTransform(width, height, new HelperClasses.Point.Point3d(0, 0, 0));

		// set transform for this image...
		var results = new ProcessingComponentResults2DParameters(this,
			inputResults.ToList(),
			new Pose(0, 0, 0, 0, 0, 0),
			bitmapInfo,
			ecr,
			null);

		ComponentResults = new ProcessingComponentResults2D(results);
	}

	/// <inheritdoc />
	protected override void SetToolEnum()
	{
		Tool = AlignmentComponentTools.SensorCircle;
	}
}
