using System;
using System.ComponentModel;
using System.Linq;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.HelperClasses;

namespace PriraTor.AlignmentObjects.Components.Sensors;

/// <summary>
/// An abstract class representing a sensor alignment component.
/// </summary>
[Serializable]
public abstract class SensorComponent : AlignmentComponent, IInputEntity, System.Runtime.Serialization.IDeserializationCallback
{
	/// <summary>
	/// Fallback size used when the camera field-of-view size is not yet known.
	/// </summary>
	private const int InvalidBitmapInfoWidthDefault = 16;
	private const int InvalidBitmapInfoHeightDefault = 16;

	/// <summary>
	/// This image is shared by all sensors and is built once, by the static constructor.
	/// </summary>
	internal static BitmapInfo InvalidBitmapInfo;

	/// <summary>
	/// Flag to indicate if we have queued our sensor commands...
	/// </summary>
	[NonSerialized]
	protected bool sensorCommandsQueued;

	/// <summary>
	/// Gets or sets a flag to indicate that we wish to use our previously collected job results and not create new results.
	/// It is assumed that where this is used that the mouse wheel functionality in the GUI is used to replace our
	/// DBBitmapOverride member with an image captured from the main camera.
	/// </summary>
	[field: NonSerialized]
	public bool DatabaseOverrideEnabled { get; set; }

	/// <summary>
	/// Gets or sets a bitmap to use as a replacement for this sensor when DatabaseOverrideEnabled is true.
	/// </summary>
	[Browsable(false)]
	[field: NonSerialized]
	public BitmapInfo DBBitmapOverride { get; set; }

	/// <summary>
	/// Gets or sets the image considered our Master/gold image.
	/// </summary>
	[Browsable(false)]
	public BitmapInfo MasterImage { get; set; }

	/// <summary>
	/// Gets or sets a flag to indicate if we wish to use the targeted image or our master/gold image.
	/// </summary>
	public bool OverrideWithMasterImage { get; set; }

	static SensorComponent()
	{
		// This runs once per AppDomain before any sensor is used; if the camera size is not set
		// yet, the placeholder is 16 x 16.
		BuildInvalidBitmapInfo();
	}

	/// <summary>
	/// Do not use. Only for XML serialization
	/// </summary>
	public SensorComponent()
	{
		Initialize();
	}

	/// <summary>
	/// Initializes a new instance of the SensorComponent class with the specified name.
	/// </summary>
	/// <param name="name">The name of the sensor component.</param>
	public SensorComponent(string name)
		: base(name)
	{
		Initialize();
	}

	/// <summary>
	/// Initializes a new instance of the SensorComponent class with the specified name and GUID.
	/// </summary>
	/// <param name="name">The name of the sensor component.</param>
	/// <param name="guid">The GUID of the sensor component.</param>
	public SensorComponent(string name, Guid guid)
		: base(name, guid)
	{
		Initialize();
	}

	private void Initialize()
	{
		sensorCommandsQueued = false;
		ComponentType = AlignmentComponentTypes.Sensor;
	}

	/// <summary>
	/// Indicates the next execution of this sensor to produce an image that is a copy of the provided bitmap
	/// </summary>
	/// <param name="bitmapInfo"></param>
	public void SetNextBitmapInfoOverride(BitmapInfo bitmapInfo)
	{
		if (bitmapInfo != null)
		{
			// The bitmap is cloned, so later changes to the caller's bitmap do not affect the
			// override.
			DBBitmapOverride = bitmapInfo.Clone();
		}
		else
		{
			DBBitmapOverride = null;
		}
	}

	/// <summary>
	/// Primary method provided by all alignment components to produce the intended results given and input(s).
	/// </summary>
	/// <param name="inputResults">The input results used to produce new results from this component.</param>
	/// <param name="cancellationToken">Cancellation token to signal cancellation of the operation.</param>
	/// <exception cref="InvalidOperationException">The input results are not valid for this component.</exception>
	/// <exception cref="OperationCanceledException">Cancellation was requested for the executing component.</exception>
	protected override void PrimaryExecutionVarientSpecific(System.Collections.Generic.IReadOnlyList<AlignmentComponentResultsBase> inputResults, System.Threading.CancellationToken cancellationToken)
	{
		// If we are using previous results, then we are done...
		if (DatabaseOverrideEnabled)
		{
			if (DBBitmapOverride != null)
			{
				// The override image is reported through the same path as a real capture.
				ImageCaptured(DBBitmapOverride);
			}
			else
			{
				var results = new ProcessingComponentResults2DParameters(this,
					inputResults.ToList(),
					new Pose(0, 0, 0, 0, 0, 0),
					null,
					VISION_ECR.VISION_NO_DB_MATCH,
					Properties.Resources.AOImageDatabase_DatabaseOverrideFailed);

				ComponentResults = new ProcessingComponentResults2D(results);
			}
		}
		else
		{
			if (!sensorCommandsQueued)
			{
				// Commands are queued only once per execution cycle, until
				// ResetSensorCommandsQueued or deserialization clears the flag.
				QueueSensorScannerCommands();
			}
		}
	}

	/// <inheritdoc />
	protected override void PreloadExecutionVarientSpecific(System.Collections.Generic.IReadOnlyList<AlignmentComponentResultsBase> inputResults, System.Threading.CancellationToken cancellationToken)
	{
		// None for sensors.
	}

	/// <inheritdoc />
	protected override bool ShouldRunPreload()
	{
		// Default is no preload for sensors. SensorCircle will override this.
		return false;
	}

	/// <summary>
	/// Adds command to scanner queue
	/// </summary>
	internal virtual void QueueSensorScannerCommands()
	{
		sensorCommandsQueued = true;
	}

	/// <summary>
	/// Called by the tool that manages commands to the scanner when an image has been captured
	/// </summary>
	/// <param name="bitmapInfoToUse"></param>
	internal virtual void ImageCaptured(BitmapInfo bitmapInfoToUse)
	{
		var baseResults = new ProcessingComponentResults2DParameters(this,
			InputResults.ToList(),
			new Pose(0, 0, 0, 0, 0, 0),
			bitmapInfoToUse,
			VISION_ECR.VISION_OK,
			null);

		// Bitmap is set explicitly as well as through the constructor argument.
		baseResults.Bitmap = bitmapInfoToUse;

		ComponentResults = new ProcessingComponentResults2D(baseResults);
	}

	/// <summary>
	/// Resets State and Releases results to Clear results.
	/// </summary>
	public override void ResetComponentPrimaryExecution(bool fromUi = false)
	{
		// Call base class's version first
		base.ResetComponentPrimaryExecution(fromUi);
	}

	/// <summary>
	/// Resets the state of the sensor to indicate that scanner commands have not been queued.
	/// </summary>
	internal void ResetSensorCommandsQueued()
	{
		sensorCommandsQueued = false;
	}

	internal static void BuildInvalidBitmapInfo()
	{
		var size = Singleton<DataCaptureController>.Instance.CameraFOVSize;
		// A camera that was made but could not connect has no size yet either.
		if (!size.HasValue || size.Value.Width <= 0 || size.Value.Height <= 0)
		{
			size = new(InvalidBitmapInfoWidthDefault, InvalidBitmapInfoHeightDefault);
		}

		InvalidBitmapInfo = new BitmapInfo(CreateInvalidCheckerboardMono8(
			(int)size.Value.Width,
			(int)size.Value.Height),
			(int)size.Value.Width,
			(int)size.Value.Height);
	}

	private static byte[] CreateInvalidCheckerboardMono8(int width, int height)
	{
		if (width <= 0)
		{
			throw new ArgumentOutOfRangeException("width");
		}

		if (height <= 0)
		{
			throw new ArgumentOutOfRangeException("height");
		}

		// For example, 4 x 2 gives rows 255,0,255,0 and 0,255,0,255.
		var bytes = new byte[width * height];
		var i = 0;
		for (var y = 0; y < height; y++)
		{

			// Use 1-pixel checker squares and start each row's square opposite the previous row.
			var isWhiteRow = (y & 1) == 0;
			for (var x = 0; x < width; x++)
			{
				var isWhite = ((x & 1) == 0) == isWhiteRow;
				bytes[i++] = isWhite ? (byte)255 : (byte)0;
			}
		}

		return bytes;
	}

	/// <inheritdoc />
	public override void OnDeserialization(object sender)
	{
		base.OnDeserialization(sender);
		// The queued flag is not serialized, so it is cleared here and a loaded sensor will queue
		// its commands again.
		sensorCommandsQueued = false;
	}
}
