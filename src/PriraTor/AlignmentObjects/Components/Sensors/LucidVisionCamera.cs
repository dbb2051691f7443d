using ArenaNET;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.EVRARIACommon.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PriraTor.AlignmentObjects.Components.Sensors
{
	internal partial class LucidVisionCamera : CameraBase
	{
		private const string MinimumTRICameraFirmwareVersionStr = "1.127.0.0";
		private const string MinimumTRXCameraFirmwareVersionStr = "1.19.0.0";

		// Arena SDK
		private IDevice device;
		private string connectedModelName;

		// Used to wait for the exposure to take place
		private readonly AutoResetEvent waitCompleteEvent = new AutoResetEvent(false);
		private volatile bool captureFrameWaiting;

		// Stream threads: receive buffer and process buffer
		private const int ReceiveBufferTimeoutMs = 200;
		private const int BufferStreams = 100;
		private const string ModelTRX051SM = "TRX051S-M";
		private const int ROI_TRX051SM_OffsetX = 320;
		private const int ROI_TRX051SM_OffsetY = 352;
		private const int ROI_TRX051SM_Width = 1792;
		private const int ROI_TRX051SM_Height = 1344;
		private Thread receiveBufferThread;
		private Thread processingThread;
		private bool keepRunning = true;

		// 0=idle  1=disconnecting
		private int disconnectInProgress;

		// Generates a captured image.  We can not go directly from an IBuffer to a Bitmap in ReceiveBufferThread() without
		// changing the binning value.  ReceiveBufferThread() will build this structure and queue it up for the ProcessCaptureQueueThread() to process.
		private struct CapturedFrameData
		{
			public Byte[] PixelData;
			public bool IsIncomplete;
		}

		// Queue for storing frames captured from the camera.
		private ConcurrentQueue<CapturedFrameData> captureQueue;


		public LucidVisionCamera() { }

		private void StartCaptureThreads()
		{
			// Start thread listening for new image buffers
			this.keepRunning = true;
			this.receiveBufferThread = new Thread(this.ReceiveBufferThread);
			this.receiveBufferThread.IsBackground = true;
			this.receiveBufferThread.Name = "LucidVisionCamera Receive Buffer Thread";
			this.receiveBufferThread.Start();

			// Start thread that sends the new frames to the processing queue
			this.processingThread = new Thread(this.ProcessCaptureQueue);
			this.processingThread.IsBackground = true;
			this.processingThread.Name = "LucidVisionCamera Processing Thread";
			this.processingThread.Start();
		}

		internal override Version MinimumCameraFirmwareVersion
		{
			get
			{
				if (this.connectedModelName == ModelTRX051SM)
				{
					// Since the firmware version is Major.Minor.Patch.Revision(.Build) we give this as 4 numbers.
					// In the database we only record the first three numbers
					return new Version(MinimumTRXCameraFirmwareVersionStr);
				}

				// Since the firmware version is Major.Minor.Patch.Revision(.Build) we give this as 4 numbers.
				// In the database we only record the first three numbers
				return new Version(MinimumTRICameraFirmwareVersionStr);
			}
		}

		// Do not add a destructor to this class because the destructor can be called at anytime , which will cause a crash the next time PictureBoxControl is used.
		// Implement IDispose instead.

		// Capture 2D Image
		public override System.Drawing.Bitmap CaptureFrame()
		{
			// The event is reset and the wait announced before the trigger, so the processing
			// thread sets it even for a frame that arrives at once.
			this.waitCompleteEvent.Reset();
			this.captureFrameWaiting = true;
			if (!this.TriggerCapture())
			{
				this.captureFrameWaiting = false;
				return null;
			}

			// If no frame arrives within the capture time-out, null is returned.
			bool frameArrived = this.waitCompleteEvent.WaitOne(TimeSpan.FromMilliseconds(Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.CameraCaptureTimeoutMs));
			this.captureFrameWaiting = false;

			// This returns whatever LastCapturedFrame holds when the event fires, which is not
			// necessarily the frame this trigger produced.
			return frameArrived ? this.LastCapturedFrame : null;
		}

		/// <summary>
		///  Triggers the camera to capture one frame
		///  The result will be delivered via ImageReady
		/// </summary>
		public override bool TriggerCapture()
		{
			try
			{
				// The camera only accepts a software trigger once it reports itself armed, so this
				// loop spins until then with no timeout.
				IBoolean nodeIsTriggerArmed = (IBoolean)this.device.NodeMap.GetNode("TriggerArmed");
				SpinWait retrySpin = new SpinWait();
				while (!nodeIsTriggerArmed.Value)
				{
					retrySpin.SpinOnce();
				}

				ICommand nodeSoftwareTrigger = (ICommand)this.device.NodeMap.GetNode("TriggerSoftware");
				nodeSoftwareTrigger.Execute();

				return true;
			}
			#pragma warning disable CA1031
			catch (ArenaNET.TimeoutException)
			{
				// had a time out exception camera probably got unplugged
				Disconnect();
				return false;
			}
			#pragma warning restore CA1031
		}

		/// <summary>
		/// This thread owns every buffer it takes from the device. Each one is requeued on every
		/// path, or the stream's pool of 100 buffers runs dry.
		/// </summary>
		private void ReceiveBufferThread()
		{
			while (keepRunning)
			{
				IBuffer buffer = null;
				try
				{
					if (!TryGetBuffer(out buffer))
					{
						Thread.Sleep(1);
						continue;
					}

					// Capture complete
					bool incompleteBuffer = buffer.IsIncomplete;
					byte[] pixelBuffer = null;
					// An incomplete frame carries no copied pixels. The consumer sees PixelData as
					// null together with IsIncomplete set to true.
					if (!incompleteBuffer)
					{
						int length = buffer.DataArray.Length;
						pixelBuffer = this.RentFromPool(length);
						// The pixels are copied into a pooled array so the device buffer can go
						// back to the stream before the slower bitmap work runs.
						Buffer.BlockCopy(buffer.DataArray, 0, pixelBuffer, 0, length);
					}

					// Immediately requeue the buffer, then construct a CaptureBuffer object and put that into a thread safe queue
					// processed by the ProcessCaptureQueueThread thread.
					device.RequeueBuffer(buffer);
					// Clearing the local variable stops the finally block from requeuing the same
					// buffer a second time.
					buffer = null;

					captureQueue.Enqueue(
						new CapturedFrameData
						{
							PixelData = pixelBuffer,
							IsIncomplete = incompleteBuffer
						});
				}
				finally
				{
					if (buffer != null)
					{
						// This runs only when something between GetBuffer and the normal requeue
						// throws, so the buffer still returns to the stream.
						device.RequeueBuffer(buffer);
						buffer = null;
					}
				}
			}
		}

		// As we are in a software trigger mode current we queue the frames up for quick responsiveness from the ReceiveBufferThread().
		private void ProcessCaptureQueue()
		{
			while (keepRunning)
			{
				// Frames are handed on in the order they were received. An incomplete frame is
				// still raised, with null bitmap info, so listeners can tell that a capture
				// failed.
				if (captureQueue.TryDequeue(out CapturedFrameData data))
				{
					BitmapInfo bitmapInfo = null;
					if (!data.IsIncomplete && data.PixelData != null)
					{
						// The width and height come from FOVSize, so the pixel array must be
						// exactly Width*Height bytes (Mono8, one byte per pixel).
						bitmapInfo = new BitmapInfo(data.PixelData, (int)FOVSize.Width, (int)FOVSize.Height, BindableTransform.IDENTITY_TRANSFORM, true, returnToPoolCallback);
					}
					CameraImageCapturedEvent?.Invoke(bitmapInfo, data.IsIncomplete);
					if (this.captureFrameWaiting)
					{
						this.LastCapturedFrame = bitmapInfo?.GetGrayscaleBitmap();
						this.waitCompleteEvent.Set();
					}
				}
				else
				{
					Thread.Sleep(1);
				}
			}
		}

		/// <summary>
		/// This returns false when no buffer arrives within 200 ms or when capture is shutting
		/// down. It returns true only with a buffer the caller must requeue.
		/// </summary>
		private bool TryGetBuffer(out IBuffer buf)
		{
			// Capture shutdown/disposal is racing with the receive thread. Read keepRunning and the 
			// local device reference once, and fail fast if the camera is already gone. Once we have grabbed the
			// buffer the owner (processing thread) is responsible for requeuing it
			if (!this.keepRunning || this.device == null)
			{
				buf = null;
				return false;
			}

			try
			{
				buf = this.device.GetBuffer(ReceiveBufferTimeoutMs);
				return true;
			}
			#pragma warning disable CA1031
			catch (ArenaNET.TimeoutException)
			{
				buf = null;
				return false;
			}
			catch (ArenaNET.InvalidArgumentException)
			{
				// Disposal won the race
				buf = null;
				// Clearing keepRunning makes the receive loop exit on its next check instead of
				// retrying against a destroyed device.
				this.keepRunning = false;
				return false;
			}
			#pragma warning restore CA1031
		}

		public override string GetFirmwareVersion()
		{
			// We can have a disconnect which makes the device null
			if (this.device == null)
			{
				return UnknownCameraFirmwareVersion;
			}

			// format is MAJOR.MINOR.PATCH.REVISION(.BUILD)
			IString version = (this.device.NodeMap.GetNode("DeviceFirmwareVersion") as IString);
			if (version == null || !version.IsReadable)
			{
				return UnknownCameraFirmwareVersion;
			}

			return version.Value;
		}

		public override bool Connect()
		{
			if (this.isCreated == false)
			{
				return false;
			}

			if (this.IsConnected)
			{
				return true;
			}

			bool success;
			try
			{
				DataInterface.CameraProperties.CameraSystemObject ??= Arena.OpenSystem();
				ISystem cameraSystem = DataInterface.CameraProperties.CameraSystemObject as ISystem;
				cameraSystem.UpdateDevices(100);   // is there a non-blocking way to detect devices?
				// The camera is matched by IP address, and only the first device with that address
				// is used.
				IDeviceInfo deviceInfo = cameraSystem.Devices.FirstOrDefault(d => d.IpAddressStr == this.IPAddress);

				if (deviceInfo != null)
				{
					this.connectedModelName = deviceInfo.ModelName;

					this.device = cameraSystem.CreateDevice(deviceInfo);
					if (!this.device.IsConnected)
					{
						CloseAndDestroy();
						this.device = null;
						return false;
					}

					// Configure runs before StartStream because several settings, such as ROI,
					// binning and pixel format, are normally only writable while the camera is not
					// streaming.
					Configure();
					this.IsConnected = true;
					this.device.StartStream(BufferStreams);
					// The warm-up capture pulls one frame through a software trigger and discards
					// it, then restores the configured trigger source. TryGetBuffer takes no frame
					// while keepRunning is false, as an earlier Disconnect leaves it.
					this.keepRunning = true;
					WarmUpCapture();

					// Ensure the frame queue is created before the capture threads are started.
					// ReceiveBufferThread() can enqueue frames immediately after StartStream().
					this.captureQueue = new ConcurrentQueue<CapturedFrameData>();

					StartCaptureThreads();
					OnConnected();
					success = true;
				}
				else
				{
					this.device = null;
					success = false;
				}
			}
			#pragma warning disable CA1031
			catch (Exception)
			{
				// Any failure partway through connecting is cleaned up through Disconnect. It
				// returns early if IsConnected was never set, so the created device is destroyed
				// here then.
				if (!this.IsConnected)
				{
					CloseAndDestroy();
					this.device = null;
				}
				Disconnect();
				success = false;
			}
			#pragma warning restore CA1031
			return success;
		}

		private void WarmUpCapture()
		{
			try
			{
				SetEnum(this.device.NodeMap, "TriggerSource", "Software");
				IBoolean nodeIsTriggerArmed = (IBoolean)this.device.NodeMap.GetNode("TriggerArmed");

				SpinWait retrySpin = new SpinWait();
				while (!nodeIsTriggerArmed.Value)
				{
					retrySpin.SpinOnce();
				}

				ICommand nodeSoftwareTrigger = (ICommand)this.device.NodeMap.GetNode("TriggerSoftware");
				nodeSoftwareTrigger.Execute();

				// The frame is returned to the stream without being used. If no frame arrives
				// within the timeout, nothing is requeued.
				if (TryGetBuffer(out IBuffer frame))
				{
					this.device.RequeueBuffer(frame);
				}

				// Put back hardware trigger
				SetTriggerSource(Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger);
			}
			#pragma warning disable CA1031
			catch (Exception)
			{
				// Expected when camera is not looking at an image; the configured trigger source
				// is put back all the same.
				SetTriggerSource(Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger);
			}
			#pragma warning restore CA1031
		}

		public override bool Disconnect()
		{
			// Reentry guard: only one Disconnect executes its body at a time. A nested call made from 
			// another threads IO error handler waits and returns as "disconnected" - the caller outcome is the same.
			if (Interlocked.CompareExchange(ref this.disconnectInProgress, 1, 0) != 0)
			{
				while (Volatile.Read(ref this.disconnectInProgress) == 1)
				{
					Thread.Sleep(10);
				}
				return true;
			}

			try
			{
				// This can be called if we were not connected to a camera, so just return true if we are
				// in that state
				if (!this.IsConnected)
				{
					return true;
				}

				// Shut down worker threads
				this.keepRunning = false;
				// The threads are joined before the stream stops and the device is destroyed, so
				// neither thread touches a device that has already been freed.
				this.receiveBufferThread?.Join();
				this.processingThread?.Join();

				// Don't write to the device if it is gone -- use local variable to make it a bit more robust to parallel testing
				IDevice lostDevice = this.device;
				if (lostDevice != null && IsDeviceAlive())
				{
					lostDevice.StopStream();
				}

				// Destroy the device
				CloseAndDestroy();

				// Set internal camera state
				this.IsConnected = false;
				this.device = null;
				OnDisconnected();
				return true;
			}
			finally
			{
				// The flag is cleared in finally, so a waiting caller is always released, even
				// when teardown throws.
				Volatile.Write(ref this.disconnectInProgress, 0);
			}
		}

		private void CloseAndDestroy()
		{
			if (DataInterface.CameraProperties.CameraSystemObject != null)
			{
				#pragma warning disable CA1031
				try
				{
					if (DataInterface.CameraProperties.CameraSystemObject is ISystem cameraSystem)
					{
						if (this.device != null)
						{
							// CameraSystemObject holds some stale devices so we need to call to Destroy
							cameraSystem.DestroyDevice(this.device);
						}

						Arena.CloseSystem(cameraSystem);
					}

					DataInterface.CameraProperties.CameraSystemObject = null;
				}
				catch (Exception)
				{
				}
				#pragma warning restore CA1031
			}
		}

		private void Configure()
		{
			// Give the map a short name as we are using it a bit
			INodeMap map = this.device.NodeMap;
			INodeMap streamMap = this.device.TLStreamNodeMap;

			// Enable stream auto negotiate and packet resend
			SetBool(streamMap, "StreamAutoNegotiatePacketSize", true);
			SetBool(streamMap, "StreamPacketResendEnable", true);

			// Disable for MDC software
			if (SetBufferHandlingMode(BufferHandlingMode.OldestFirst) == true)
			{
				Debugger.Break();
			}

			// Enable throughput throttling
			// Measured in bytes per second (B/s)
			// Maximum is 1,250,000,000 B/s = 1.25 GB/s = 10 Gbps.
			// 500,000,000 B/s = 500 MB/s = 4 Gbps
			// Do not set throughput higher than nic speed or your dataflow will stop
			SetEnum(map, "DeviceLinkThroughputLimitMode", "On");

			// Disable features not needed
			//	PixelFormat = Mono8
			//	AcquisitionMode = Continuous
			SetEnum(map, "PixelFormat", "Mono8");
			SetEnum(map, "AcquisitionMode", "Continuous");

			// TRIGGER SETTINGS
			//	TriggerSelector = FrameStart
			//	TriggerMode = On
			//	TriggerSource = User selected (Line2 hardware - Software)
			//  TriggerDebounceTime = N/R
			//	TriggerActivation = RisingEdge
			//	TriggerOverlap = PreviousFrame
			SetEnum(map, "TriggerSelector", "FrameStart");
			SetEnum(map, "TriggerMode", "On");
			SetEnum(map, "TriggerSource", "Software");
			SetEnum(map, "TriggerActivation", "RisingEdge");
			SetEnum(map, "TriggerOverlap", "PreviousFrame");

			SetEnum(map, "TransferControlMode", "Automatic");

			// EXPOSURE/ACQUISITION SETTINGS
			//	ExposureAuto = Off - disables auto exposure
			//	ExposureTime = user selected
			//	GainAuto = Off (cannot be changed while ExposureAuto is on)
			//	Gain = user selected
			SetEnum(map, "ExposureAuto", "Off");
			SetEnum(map, "GainAuto", "Off");

			SetBool(map, "ReverseX", Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.FlipHorizontal);
			SetBool(map, "ReverseY", Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.FlipVertical);


			// BINNING SETTINGS
			//	Binning changes the resolution - we will use off, not sure what bin levels should be based on camera resolution (1/2/4 on both H and v)
			//	Binning is disabled if the value is 1
			SetEnum(map, "BinningSelector", "Digital");
			SetEnum(map, "BinningVerticalMode", "Average");
			SetEnum(map, "BinningHorizontalMode", "Average");
			SetInteger(map, "BinningVertical", Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Binning);
			SetInteger(map, "BinningHorizontal", Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Binning);
			SetEnum(map, "ISPClockSpeed", "Fast");
			SetBool(map, "AcquisitionFrameRateEnable", false);

			// The binning value is read back from the camera because SetInteger clamps it to the
			// node's range. The ROI must be divided by the value actually applied.
			int vbinning = (int)((IInteger)map.GetNode("BinningVertical")).Value;

			// This must be called after we set the desired Binning level 
			ConfigureCameraROI(vbinning);

			// Must be called after configuring the ROI as we are getting the width and height of the camera off there
			RecordFovSize();

			// EXPOSURE/GAIN SETTINGS
			//  ExposureTime	( 20 micro. seconds - 30000000 micro. seconds)
			//  Gain			( 0 to 30 )
			SetImageCaptureSettings();

			// Set LED light signaling
			ConfigureIoLines();

			// Need to do this due to initial trigger weirdness
			SetTriggerSource(Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger);

			// Make sure configuration stored on camera properly
			SaveCameraConfiguration();

			// Throttle throughput as dropped packets were seen without it
			SetEnum(map, "DeviceLinkThroughputLimitMode", "On");
			SetInteger(map, "DeviceLinkThroughputLimit", 500000000);
		}

		private void ConfigureCameraROI(int binning)
		{
			// Give the map a short name as we are using it a bit
			INodeMap map = this.device.NodeMap;

			// If setting the binning to bigger than 1, then need to have reset the Roi or else we will get errors.
			SetInteger(map, "OffsetX", 0);
			SetInteger(map, "OffsetY", 0);

			// Scale down ROI to binning level
			if (this.connectedModelName == ModelTRX051SM)
			{
				// With binning 2, the TRX051S-M region becomes 896x672 at offset (160,176).
				// Integer division drops any remainder.
				int width = ROI_TRX051SM_Width / binning;
				int height = ROI_TRX051SM_Height / binning;
				int offsetX = ROI_TRX051SM_OffsetX / binning;
				int offsetY = ROI_TRX051SM_OffsetY / binning;

				// Width and height are set before the offsets so that the new offsets fit inside
				// the new, smaller region.
				SetInteger(map, "Width", width);
				SetInteger(map, "Height", height);
				SetInteger(map, "OffsetX", offsetX);
				SetInteger(map, "OffsetY", offsetY);
			}
			else
			{
				// If model is unknown, we can make the frame as big as possible.
				SetIntegerToMax(map, "Width");
				SetIntegerToMax(map, "Height");
			}
		}

		private static bool SetIntegerToMax(INodeMap map, string name)
		{
			try
			{
				IInteger node = map.GetNode(name) as IInteger;

				if (node == null)
				{
					return false;
				}
				node.Value = node.Max;
			}
			catch (ArenaNET.TimeoutException)
			{
				return false;
			}

			return true;
		}

		private void ConfigureIoLines()
		{
			// Give the map a short name as we are using it a bit
			INodeMap map = this.device.NodeMap;

			SetEnum(map, "LineSelector", "Line1");
			SetEnum(map, "LineMode", "Output");                 // Set LED4 to be the event opposite to what is expected (so if exposure starting, LED4 goes low)
			SetEnum(map, "LineSource", "ExposureActive");
			SetBool(map, "LineInverter", true);                 // This will cause the LED to turn on when auto test starts and turn off when image acquisition starts.

			SetEnum(map, "LineSelector", "Line2");
			SetEnum(map, "LineMode", "Input");
			SetEnum(map, "TriggerSelector", "FrameStart");
			SetEnum(map, "TriggerMode", "On");
			SetEnum(map, "TriggerActivation", "RisingEdge");
		}

		private void SaveCameraConfiguration()
		{
			ICommand cmd = (ICommand)this.device.NodeMap.GetNode("UserSetSave");
			SetEnum(this.device.NodeMap, "UserSetSelector", "UserSet1");
			// The first Execute saves the current settings into UserSet1. UserSetDefault then
			// makes UserSet1 load at power-up, and the second Execute saves again with the same
			// selection.
			cmd.Execute();

			SetEnum(this.device.NodeMap, "UserSetDefault", "UserSet1");
			cmd.Execute();
		}

		private void RecordFovSize()
		{
			int width = (int)((IInteger)this.device.NodeMap.GetNode("Width")).Value;
			int height = (int)((IInteger)this.device.NodeMap.GetNode("Height")).Value;

			FOVSize = new System.Drawing.SizeF(width, height);
			// Mono8 uses one byte per pixel, so a 1792x1344 region needs 2,408,448 bytes per
			// frame.
			this.expectedPixelBufferSize = width * height;
			for (int i = 0; i < PixelBufferPoolCapacity; i++)
			{
				// The pool is refilled with arrays of the new size. Arrays of an older size are
				// later refused by ReturnToPool and by the length check in RentFromPool.
				this.pixelBufferPool[i] = new byte[this.expectedPixelBufferSize];
			}
			this.returnToPoolCallback = ReturnToPool;
		}

		private bool SetImageCaptureSettings()
		{
			ImageCaptureSettings settings = new ImageCaptureSettings
			{
				ExposureTime = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.ExposureTime,
				Gain = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.Gain
			};

			return this.SetImageCaptureSettings(ref settings);
		}

		public override bool SetImageCaptureSettings(ref ImageCaptureSettings imageCaptureSettings)
		{
			double updatedExposure;
			if (SetFloat(this.device.NodeMap, "ExposureTime", imageCaptureSettings.ExposureTime, out updatedExposure) == false)
			{
				Disconnect();
				return false;
			}
			// The caller gets back the value the camera actually applied, which may be clamped or
			// rounded.
			imageCaptureSettings.ExposureTime = updatedExposure;

			double updatedGain;
			if (SetFloat(this.device.NodeMap, "Gain", imageCaptureSettings.Gain, out updatedGain) == false)
			{
				Disconnect();
				return false;
			}
			imageCaptureSettings.Gain = updatedGain;

			// Success
			return true;
		}

		public override void GetImageCaptureSettingsMinAndMax(out double gainMin, out double gainMax, out double expMin, out double expMax)
		{
			IFloat nodeExp = (this.device.NodeMap.GetNode("ExposureTime") as IFloat);
			expMin = nodeExp.Min;
			expMax = nodeExp.Max;

			IFloat nodeGain = (this.device.NodeMap.GetNode("Gain") as IFloat);
			gainMin = nodeGain.Min;
			gainMax = nodeGain.Max;
		}

		public override bool SetTriggerSource(bool hardwareTrigger)
		{
			// This is security check - if there is a disconnect triggers frames to not arrive and those eventually trigger this method.
			if (!IsDeviceAlive())
			{
				Disconnect();        // If the device is not connected, need to disconnect to clean up internal resources.
				return false;
			}

			bool success;
			if (hardwareTrigger)
			{
				success = SetEnum(this.device.NodeMap, "TriggerSource", "Line2");
			}
			else
			{
				success = SetEnum(this.device.NodeMap, "TriggerSource", "Software");
			}

			if (!success)
			{
				Disconnect();
			}

			return success;
		}

		public override bool SetBufferHandlingMode(BufferHandlingMode bufferHandlingMode)
		{
			if (this.device == null)
			{
				return false;
			}

			// Do this check before calling Disconnect
			if (!this.IsConnected)
			{
				return false;
			}

			// This is security check - if there is a disconnect triggers frames to not arrive and those eventually trigger this method.
			if (!IsDeviceAlive())
			{
				Disconnect();        // If the device is not connected, need to disconnect to clean up internal resources.
				return false;
			}

			// Must stop streaming to change buffer handling mode
			// This may trigger errors as well with frames coming via GenIcam library.
			bool restartThreads = false;
			// The capture threads are stopped before the stream is stopped, so the receive thread
			// is not blocked in GetBuffer while the stream goes down.
			if (this.keepRunning == true)
			{
				this.keepRunning = false;

				this.receiveBufferThread?.Join();
				this.processingThread?.Join();
				restartThreads = true;
			}

			// Most likely a disconnect occurred and it is not worth the time to re-cycle the camera.
			bool restartStreaming = false;
			try
			{
				this.device.StopStream();   // Issue Line
				restartStreaming = true;    // Only try to restart stream if the porior call worked
			}
			catch (ArenaNET.TimeoutException)
			{
				// Best to just disconnect and wurry about it later.
				Disconnect();
				return false;
			}

			bool success;
			switch (bufferHandlingMode)
			{
				case BufferHandlingMode.NewestOnly:
					success = SetEnum(this.device.TLStreamNodeMap, "StreamBufferHandlingMode", "NewestOnly");
					break;

				case BufferHandlingMode.OldestFirst:
					success = SetEnum(this.device.TLStreamNodeMap, "StreamBufferHandlingMode", "OldestFirst");
					break;

				default:
					throw EnumHelper.GetEnumNotHandledException(bufferHandlingMode);
			}

			if (!success)
			{
				Disconnect();
				return false;
			}

			// Restart things, make sure we are allocating buffers correctly in all this.
			if (restartStreaming)
			{
				try
				{
					// The stream restarts before the threads restart, so GetBuffer has a running
					// stream to read from.
					this.device.StartStream(BufferStreams);
				}
				catch (ArenaNET.TimeoutException)
				{
					Disconnect();
					return false;
				}
			}

			// Capture thread restart
			if (restartThreads)
			{
				// Safety check.
				if (this.captureQueue == null)
				{
					this.captureQueue = new ConcurrentQueue<CapturedFrameData>();
				}

				StartCaptureThreads();
			}

			return true;
		}

		private readonly byte[][] pixelBufferPool = new byte[PixelBufferPoolCapacity][];
		private int expectedPixelBufferSize;
		private Action<byte[]> returnToPoolCallback;

		private const int PixelBufferPoolCapacity = 3;

		/// <summary>
		/// Take a pointer from the pool, swap nulls it atomically.
		/// </summary>
		private byte[] RentFromPool(int requiredSize)
		{
			for (int i = 0; i < PixelBufferPoolCapacity; i++)
			{
				// Swapping a slot to null claims it atomically, so two threads can never rent the
				// same array. An array of the wrong size is dropped here rather than put back.
				byte[] candidate = Interlocked.Exchange(ref this.pixelBufferPool[i], null);
				if (candidate != null && candidate.Length == requiredSize)
				{
					return candidate;
				}
				// Could have failed due to 2 threads competing for the pixelBuffer (via Interlocked.Exchange which is atomic), can also have null candidate in pixelBufferPool
			}

			// When every slot is empty or holds the wrong size, a new array is allocated, so
			// renting never fails.
			return new byte[requiredSize];
		}

		private void ReturnToPool(byte[] buf)
		{
			if (buf.Length != this.expectedPixelBufferSize)
			{
				return;
			}
			for (int i = 0; i < PixelBufferPoolCapacity; i++)
			{
				// Put pointer back into pool (with thread safety for competing threads).
				if (Interlocked.CompareExchange(ref this.pixelBufferPool[i], buf, null) == null)
				{
					return;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			PerformDispose(disposing,
				() =>
				{
					// No unmanaged resources
				},
				() =>
				{
					base.Dispose(disposing);
				},
				() =>
				{
					// Shutdown and destroy device
					if (IsConnected)
					{
						Disconnect();
					}
					this.waitCompleteEvent.Dispose();
				}
			);
		}

		// Returns false if name is not found in the map.
		private static bool SetBool(INodeMap map, string name, bool val)
		{
			try
			{
				((IBoolean)map.GetNode(name)).Value = val;
			}
			catch (ArenaNET.TimeoutException)
			{
				return false;
			}
			catch (ArenaNET.AccessException)
			{
				// AccessException can also occur due to an inability to send a command
				// that is issued.
				return false;
			}

			return true;
		}

		// Returns false if name is not found in the map.
		// Sets updated to the value after it is truncated due to min/max.
		private static bool SetFloat(INodeMap map, string name, double val, out double updated)
		{
			updated = val;

			try
			{
				IFloat node = (map.GetNode(name) as IFloat);

				// Truncate to min/max
				node.Value = Math.Max(node.Min, Math.Min(node.Max, val));

				// Get updated const exposure, to tell calling function what is the new exposure time
				updated = node.Value;
				return true;
			}
			catch (ArenaNET.TimeoutException)
			{
				return false;
			}
			catch (ArenaNET.AccessException)
			{
				// AccessException can also occur due to an inability to send a command
				// that is issued.
				return false;
			}
		}

		// Returns false if name is not found in the map.
		private static bool SetInteger(INodeMap map, string name, long val)
		{
			try
			{
				IInteger node = (map.GetNode(name) as IInteger);

				// Truncate to min/max
				node.Value = Math.Max(node.Min, Math.Min(node.Max, val));
			}
			catch (ArenaNET.TimeoutException)
			{
				return false;
			}

			return true;
		}

		// Wihout throwing an exception
		// Returns false if name is not found in the map.
		private static bool GetInteger(INodeMap map, string name, out long value)
		{
			try
			{
				IInteger node = (map.GetNode(name) as IInteger);
				value = node.Value;
			}
			catch (ArenaNET.TimeoutException)
			{
				value = 0;
				return false;
			}

			return true;
		}

		// Do not call this method during Initialize() as it checks to see if we are connected and since we can Configure() during Connect()
		// if other threads call this method when we are connecting we could stop that connection.
		private bool IsDeviceAlive()
		{
			try
			{
				// Test to see if we can access the device.
				INodeMap temp = this.device.NodeMap;
				// Reading NodeMap first makes a disposed device throw here, which the catch turns
				// into false.
				return (this.device != null && this.device.IsConnected);
			}
			catch
			{
				return false;
			}
		}
	}
}
