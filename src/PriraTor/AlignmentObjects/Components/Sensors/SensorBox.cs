using System;
using System.ComponentModel;
using System.Linq;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using Dimensions = PriraTor.AlignmentObjects.HelperClasses.Dimensions;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.Components.Sensors;

/// <summary>
/// A sensor that generates an image of a filled rectangle as image data
/// </summary>
[Serializable]
public class SensorBox : SensorComponent
{
	/// <summary>
	/// Default Constructor
	/// </summary>
	public SensorBox()
	{
	}

	/// <summary>
	/// Constructor to create an instance of SensorBox and set its name.
	/// </summary>
	/// <param name="name">The name of the sensor.</param>
	public SensorBox(string name)
		: base(name)
	{
	}

	/// <summary>
	/// Constructor to create an instance of SensorBox and set its name and unique identifier.
	/// </summary>
	/// <param name="name">The name of the sensor.</param>
	/// <param name="guid">The unique identifier of the sensor.</param>
	public SensorBox(string name, Guid guid)
		: base(name, guid)
	{
		// Tool and the defaults are set only by this constructor; the other constructors leave
		// Size null until it is assigned.
		Tool = AlignmentComponentTools.SensorBox;
		Size = new Dimensions.Size2d(10, 10);
		base.SensorCategory = SensorCategories.Image;
	}

	/// <summary>
	/// Gets or sets the size of the box.
	/// </summary>
	[VariantProperty]
	[TypeConverter(typeof(CommonDataConverter))]
	[DisplayNameLocalizedML(typeof(Resources), "SensorBoxSize")]
	[DescriptionLocalizedML(typeof(Resources), "SensorBoxSizeDescription")]
	public Dimensions.Size2d Size { get; set; }

	/// <summary>
	/// Gets or sets the color of the box sensor.
	/// </summary>
	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "SensorGeneratorColor")]
	[DescriptionLocalizedML(typeof(Resources), "SensorGeneratorColorDescription")]
	[TypeConverter(typeof(EnumDataConverter))]
	public SensorColors Color { get; set; }

	/// <summary>
	/// Executes the primary logic for the sensor component, which involves generating a filled rectangle image based on specified dimensions and colors.
	/// </summary>
	/// <param name="inputResults">The list of input alignment component results. This method does not utilize any input results.</param>
	/// <param name="cancellationToken">Cancellation token to signal cancellation of the operation.</param>
	protected override void PrimaryExecutionVarientSpecific(System.Collections.Generic.IReadOnlyList<AlignmentComponentResultsBase> inputResults, System.Threading.CancellationToken cancellationToken)
	{
		// make sure inherited call is made...
		base.PrimaryExecutionVarientSpecific(inputResults, cancellationToken);

		// If we are using previous results, then we are done...
		if (DatabaseOverrideEnabled)
		{
			// The base call has already produced results from the override bitmap or an error, so
			// no box is generated.
			return;
		}

		var ecr = VISION_ECR.VISION_OK;
		var width = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Width;
		var height = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Pixels.Height;
		// The buffer is sized to the full camera pixel count with no binning, unlike the circle
		// sensor.
		var byteArray = new byte[width * height];

		var bitmapInfo = new BitmapInfo(byteArray, width, height, BindableTransform.IDENTITY_TRANSFORM);

		// The transform has to be set before the world-to-pixel conversion, which relies on it.
		bitmapInfo.SetCameraTransform(bitmapInfo.Width, bitmapInfo.Height, new HelperClasses.Point.Point3d(0, 0, 0));

		// Size is in world units; the pixel sizes are truncated toward zero, so a box smaller than
		// one pixel becomes 0.
		var widthInPixels = (int)HelperMethods.WorldToPixANumber(bitmapInfo, (float)Size.Width);
		var heightInPixels = (int)HelperMethods.WorldToPixANumber(bitmapInfo, (float)Size.Height);

		// The native call fills byteArray in place; its return code becomes the result's error
		// code and is not checked here.
		ecr = (VISION_ECR)EVRARIACommon.DLLImports.VisionDLLImports.generate_filled_rectangle(
			width,
			height,
			widthInPixels,
			heightInPixels,
			Color == SensorColors.BlackOnWhiteBackground,
			byteArray);

		// A new BitmapInfo is built from the filled buffer, and its transform is set again, so the
		// result carries the generated pixels and not the earlier wrapper.
		bitmapInfo = new BitmapInfo(byteArray, width, height, BindableTransform.IDENTITY_TRANSFORM);

		bitmapInfo.SetCameraTransform(bitmapInfo.Width, bitmapInfo.Height, new HelperClasses.Point.Point3d(0, 0, 0));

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
		Tool = AlignmentComponentTools.SensorBox;
	}
}
