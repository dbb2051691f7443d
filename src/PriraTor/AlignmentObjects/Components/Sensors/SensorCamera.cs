using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Xml.Serialization;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components.Sensors.CaptureTriggers;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.CustomTypeConverter;
using PriraTor.AlignmentObjects.HelperClasses.Location;
using PriraTor.AlignmentObjects.HelperClasses.Point;
using PriraTor.EVRARIACommon.Helpers;
using PriraTor.Properties;


namespace PriraTor.AlignmentObjects.Components.Sensors;

[Serializable]
public class SensorCamera : SensorComponent, System.Runtime.Serialization.IDeserializationCallback
{
	[NonSerialized] private ManualResetEventSlim waitCompleteEvent = new ManualResetEventSlim(false);

	// Camera location on the device based on the caputre time of the image to the location where it was suppose to have been captured (because we exclude switchover times).
	[NonSerialized] private Point3d adjustedCameraLocation;

	[field: NonSerialized]
	internal uint ScannerStartFrame { get; set; }
	[field: NonSerialized]
	internal uint ScannerEndFrame { get; set; }

	// Total time spent excluded during capture. 
	[field: NonSerialized]
	internal long ExcludedDowntimeUs { get; private set; }

	[VariantProperty]
	[DisplayNameLocalizedML(typeof(Resources), "SensorCameraLocation")]
	[DescriptionLocalizedML(typeof(Resources), "SensorCameraLocationDescription")]
	[TypeConverter(typeof(LocationConverter))]
	public Location3d Location3d { get; set; } = new(false, 1, new Point3d(0, 0, 0));

	[NonSerialized] internal bool isFromSequencer;

	/// <summary>
	///     Flag to mark if a camera image is being captured.
	/// </summary>
	[NonSerialized] private volatile bool imageProcessing;

	/// <summary>
	///     Timestamp when camera frame was received
	/// </summary>
	[NonSerialized] private long imageCapturedAtUs;

	/// <summary>
	///     Amount of time captured during the exclusion ocurred.  When we turn the decoding engine off in order to give correct image capture position feedback,
	///     since we can not change parameters while it runs, we will set this variable so that back in PrimayExecutionVariantSpecific()
	///     we will set the capture time of the sensor to the time it should have been.
	/// </summary>
	[NonSerialized] private long pendingExcludedDowntimeUs;

	/// <summary>
	///     Stores errors set by the camera.
	/// </summary>
	[NonSerialized] private string errorMessage;
	private const string ErrorMessageDefault = null;


	public SensorCamera() => this.SensorCategory = SensorCategories.Image;

	public SensorCamera(string name) : base(name) => this.SensorCategory = SensorCategories.Image;

	public SensorCamera(string name, Guid guid) : base(name, guid)
	{
		this.SensorCategory = SensorCategories.Image;
		this.Location3d = new Location3d(false, 1, new Point3d(0, 0, 0));
		this.ScannerStartFrame = 0;
		this.ScannerEndFrame = 0;
		this.adjustedCameraLocation = new Point3d(0, 0, 0);
	}

	/// <summary>
	///     Causes current execution thread to stop and wait till an image is captured before signalling function is complete.
	///     Also puts camera into processing mode if a component connected to it requires a processor (could be multiple)
	/// </summary>
	/// <param name="inputResults"></param>
	/// <param name="cancellationToken"></param>
	protected override void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		base.PrimaryExecutionVarientSpecific(inputResults, cancellationToken);
		if (DatabaseOverrideEnabled)
		{
			return;
		}

		// This is cleared before the wait because the Wait routines can leave it set to true.
		this.sensorCommandsQueued = false;	// Needs to be here, as the imageProcessing Wait routines will overwrite a true value from QueueSensorScannerCommands
		this.isFromSequencer = false;

		if (this.imageProcessing)
		{
			// Wait until the image has been captured
			this.waitCompleteEvent.Wait(cancellationToken);
			this.imageProcessing = false;
		}

		// Compute picture capture time vs exluded time during this primary execution.
		long totalWaitTime = 0;

		// imageCapturedAtUs - set in ImageCaptured
		if (this.imageCapturedAtUs > 0)
		{
			// This measures the time from the creation of the commands to the frame's arrival. For
			// example, a frame received 3,000 µs after QueueSensorScannerCommands adds 3,000 µs of
			// downtime.
			totalWaitTime = imageCapturedAtUs - this._startTimeUs;

			// Make sure positive just in case
			if (totalWaitTime < 0)
			{
				totalWaitTime = 0;
			}
		}

		// The tally below must not go backwards, so a negative pending value is clamped to zero.
		long pendingExcludedDowntimeUsLocal = pendingExcludedDowntimeUs + totalWaitTime;
		if (pendingExcludedDowntimeUsLocal < 0)
		{
			pendingExcludedDowntimeUsLocal = 0;
		}

		// Add the pending wait time to the total
		this.ExcludedDowntimeUs += pendingExcludedDowntimeUsLocal;

		// Reset count
		this.pendingExcludedDowntimeUs = 0;
	}

	protected override void SetToolEnum() => this.Tool = AlignmentComponentTools.SensorCamera;

	protected override void PreloadExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
		// Only run pre load execution if we are using the image tester to build systems and we actually need a camera to capture an image
		if ((this.Parent?.ImageDatabaseConfig?.Source).GetValueOrDefault() != AcquisitionSource.LiveCamera)
		{
			return;
		}

		// Connect to camera if currently disconnected
		if (!Singleton<DataCaptureController>.Instance.IsCameraConnected())
		{
			Singleton<DataCaptureController>.Instance.CameraConnect();
		}
	}

	protected override bool ShouldRunPreload() => true;	// Sensor always runs Preload Execution

	public override void ResetComponentPrimaryExecution(bool fromUi = false)
	{
		this.ExcludedDowntimeUs = 0;
		this.pendingExcludedDowntimeUs = 0;
		base.ResetComponentPrimaryExecution(fromUi);
	}

	internal override void QueueSensorScannerCommands()
	{
		if (this.CancellationRequested)
		{
			return;
		}

		// Set capture time, which back in Primary Execution will get checked to see if the capture time is later than when the comamnds were created.
		this._startTimeUs = TimeKeeper.GetMicroseconds();
		
		base.QueueSensorScannerCommands();
		// The event is reset before the trigger is queued, so a completion signal from an earlier
		// capture cannot release the next wait.
		this.waitCompleteEvent.Reset();
		this.errorMessage = ErrorMessageDefault;
		this.pendingExcludedDowntimeUs = 0;

		// Find position of where the image will be captured.
		this.adjustedCameraLocation = ImageHelper.PictureLocation(Location3d.EffectivePoint);

		var captureTrigger = new CameraCaptureTriggerItem
		{
			TriggerLocation = this.adjustedCameraLocation,
			Owner = this,
		};

		// Call here so that we fence the entry below - no point in capturing a null value.
		this.imageCapturedAtUs = 0;
		this.imageProcessing = true;

		// Put the camera into a frame receptive state
		Singleton<DataCaptureController>.Instance.QueueSensorTrigger(captureTrigger);
	}

	internal void ImageCaptureFailed(uint scanPackStartFrame, uint scanPackEndFrame, string errorMessage)
	{
		this.errorMessage = errorMessage;
		this.ImageCaptured(SensorComponent.InvalidBitmapInfo, scanPackStartFrame, scanPackEndFrame);
	}

	internal void ImageCaptured(BitmapInfo bitmapInfo, uint scanPackStartFrame, uint scanPackEndFrame, long excludedDowntimeUs = 0)
	{
		// Record scanner positions regardless of vision ECR so Stop&Go statistics stay consistent.
		this.ScannerStartFrame = scanPackStartFrame;
		this.ScannerEndFrame = scanPackEndFrame;

		// A zero or negative value leaves any pending downtime already recorded unchanged.
		if(excludedDowntimeUs > 0)
		{
			this.pendingExcludedDowntimeUs = excludedDowntimeUs;
		}

		this.ImageCaptured(bitmapInfo);
	}

	internal override void ImageCaptured(BitmapInfo bitmapInfo)
	{
		var processingComponentResults2DParameters = new ProcessingComponentResults2DParameters(this, InputResults,
				new Pose(0, 0, 0, 0, 0, 0), bitmapInfo, this.errorMessage == null ? VISION_ECR.cvSuccess : VISION_ECR.cvFailure, this.errorMessage);

		// Save camera location (unless external vision machine configuration)
		if (!DatabaseOverrideEnabled)
		{
			// Adjusted Camera Location is derived from the scanner's current position
			// and setup positions.
			Point3d location = this.adjustedCameraLocation ?? this.Location3d.EffectivePoint;
			// This calls into bitmapInfo directly, so a null bitmapInfo would throw here unless
			// DatabaseOverrideEnabled is set.
			bitmapInfo.SetCameraTransform(bitmapInfo.Width, bitmapInfo.Height, location);
		}

		processingComponentResults2DParameters.Bitmap = bitmapInfo;

		this.ComponentResults = new ProcessingComponentResults2D(processingComponentResults2DParameters);
		// The timestamp is written before the event is set, so the waiting thread reads the
		// arrival time of this image.
		this.imageCapturedAtUs = TimeKeeper.GetMicroseconds();
		this.waitCompleteEvent.Set();
		this.imageProcessing = false;
	}

	public override void OnDeserialization(object sender)
	{
		base.OnDeserialization(sender);
		// The event is not serialized, so it must be recreated after deserialization. Without it,
		// Reset and Wait would hit a null field.
		this.waitCompleteEvent = new ManualResetEventSlim(false);
	}
}
