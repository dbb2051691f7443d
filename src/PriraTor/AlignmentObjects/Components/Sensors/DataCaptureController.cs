/*
 * Coordinates one camera with a laser scanner reached through ScanPack, in two modes. In live view
 * a timer keeps triggering the camera and forwards each complete frame to ImageCapturedEvent. In
 * triggered mode each camera trigger moves and strobes through the scanner and enqueues a
 * PendingCameraOwner; the camera's image callback dequeues the head owner and reports the image or
 * the failure to it. A thread-pool poller watches the scanner's wait status to measure wait time
 * and start the owner's timeout clock. A two-second watchdog timer fails the head owner on
 * cancellation or timeout. cameraCaptureProcesses keeps that watchdog idle while triggers or
 * callbacks are running.
 */
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components.Sensors.CaptureTriggers;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.Point;
using PriraTor.EVRARIACommon.Events;
using PriraTor.EVRARIACommon.Helpers;
using PriraTor.Properties;
using ScanPackHelper;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;

namespace PriraTor.AlignmentObjects.Components.Sensors
{
    /// <summary>
    /// Singleton reached through Singleton&lt;DataCaptureController&gt;, since the constructor is
    /// private. It owns at most one camera and one scanner handle, and both modes use them.
    /// </summary>
    public class DataCaptureController : Singleton<DataCaptureController>
    {
        /// <summary>
        /// Owner names containing this text get the scan timeout and scan trigger delay.
        /// CalculateCaptureTimeout matches it ignoring case, while GetTriggerDelay matches it
        /// exactly.
        /// </summary>
        public const string ScanCameraName = "%%Scan";
        /// <summary>
        /// Flag values swapped with Interlocked.Exchange: a caller that gets back ReentrancyBusy
        /// knows another run is active and returns.
        /// </summary>
        private const int ReentrancyIdle = 0;
        private const int ReentrancyBusy = 1;
        private CameraBase camera;
        private uint scannerHandle;
        private bool isLive = false;
        private Timer timer = null;
        /// <summary>
        /// Keeps live-view timer ticks from overlapping when a TriggerCapture call outlasts the
        /// timer period.
        /// </summary>
        private int isTriggerRunning = ReentrancyIdle;
        /// <summary>
        /// Count of image callbacks, trigger queuing and PrepareForScan calls in progress. While it
        /// is nonzero the watchdog does nothing for that tick.
        /// </summary>
        private int cameraCaptureProcesses = 0;
        /// <summary>
        /// 1 once the watchdog timer exists. QueueSensorTrigger creates the timer only when it
        /// swaps this from 0 to 1, and DisableCameraOwnerWatchdog resets it to 0.
        /// </summary>
        private int cameraOwnerWatchdogArmed = 0;
        private int cameraOwnerWatchdogRunning = ReentrancyIdle;
        private Timer cameraOwnerWatchdog;
        /// <summary>
        /// FIFO of owners waiting for an image. Each image arriving outside live view is matched to
        /// the current head, so queue order must follow trigger order.
        /// </summary>
        private readonly ConcurrentQueue<PendingCameraOwner> pendingCameraOwners = new ConcurrentQueue<PendingCameraOwner>();
        /// <summary>
        /// Allows only one wait-status poller at a time; a request made while one runs is dropped.
        /// </summary>
        private int waitStatusPollerRunning = ReentrancyIdle;
        /// <summary>
        /// Serializes QueueSensorTrigger and PrepareForScan, so only one move/strobe sequence runs
        /// at a time.
        /// </summary>
        private readonly object acquisitionProcessLock = new object();
        /// <summary>
        /// Guards every dequeue or removal in pendingCameraOwners, so the image callback, the
        /// watchdog and the trigger-failure rollback never take the same owner twice.
        /// </summary>
        private readonly object cameraProcessLock = new object();
        /// <summary>
        /// Set false only while PrepareForScan runs. Triggers that arrive then return without
        /// notifying their owner.
        /// </summary>
        private bool acceptingTriggers = true;
        /// <summary>
        /// Used both as the watchdog's first delay and as its period, in milliseconds.
        /// </summary>
        private static readonly int WatchdogCallbackMs = 2000;

        public bool CameraInitialized { get; set; } = false;
        /// <summary>
        /// When true, QueueSensorTrigger turns scanner dryrun off before the move/strobe and back
        /// on afterwards. It adds the measured switching time to the owner's excluded downtime.
        /// </summary>
        public bool Dryrun { get; set; } = false;

        public GenericDelegate<bool> CameraConnectionStatusEvent;
        public GenericDelegate<bool> CameraLiveStatusEvent;
        public GenericDelegate<BitmapInfo> ImageCapturedEvent;

        private DataCaptureController() { }

        /// <summary>
        /// Returns true at once if a camera is already connected; the counters are not reset in
        /// that case. Otherwise it sets the scanner handle, which also turns the laser off, then
        /// creates and connects the camera from configuration. Returns false when CameraProperties
        /// is null or creation fails.
        /// </summary>
        public bool Initialize()
        {
            if (IsCameraConnected())
            {
                return true;
            }

            bool cameraStatus = false;

            AOConfiguration config = Singleton<DataInterface.DataInterface>.Instance.Configuration;

            SetScannerHandle(config.ScannerProperties.ScannerHandle);

            // The second connection check repeats the early return. CreateCamera also destroys any
            // camera left over from an earlier failed attempt.
            if ((config.CameraProperties != null) && !IsCameraConnected() && CreateCamera(config.CameraProperties))
            {
                cameraStatus = CameraConnect();

                CameraInitialized = cameraStatus;
            }

            if (IsCameraConnected())
            {
                // The invalid-bitmap info is built only once a camera is actually connected.
                SensorComponent.BuildInvalidBitmapInfo();
            }

            // Zeroing the in-flight count lets the watchdog act again. Clearing the armed flag
            // makes the next queued trigger create a new watchdog timer.
            cameraCaptureProcesses = 0;
            cameraOwnerWatchdogArmed = 0;

            return cameraStatus;
        }

        /// <summary>
        /// Setting the handle turns the laser off as a side effect, so every call leaves the laser
        /// off.
        /// </summary>
        public void SetScannerHandle(uint handle)
        {
            scannerHandle = handle;

            ScanPackLib.TurnOffLaser(scannerHandle);
        }

        /// <summary>
        /// Raised by the camera itself. Live view is ended here by disposing the timer instead of
        /// calling Stop, which would try to reconfigure a camera that is gone. Pending owners stay
        /// queued until the watchdog times them out.
        /// </summary>
        private void Camera_CameraDisconnected()
        {
            CameraInitialized = false;

            if (isLive)
            {
                timer?.Dispose();
                timer = null;
                isLive = false;
                CameraLiveStatusEvent.AsyncFire(isLive);
            }

            // Notify the GUI of the disconnected state.
            CameraConnectionStatusEvent.AsyncFire(false);
        }

        /// <summary>
        /// Only LucidVision is supported; any other type throws from EnumHelper. Handlers are
        /// attached before Create runs. If Create returns false, the camera stays assigned, and the
        /// next call destroys it first.
        /// </summary>
        public bool CreateCamera(CameraProperties cameraProperties)
        {
            if (camera != null)
            {
                DestroyCamera();
            }

            if (cameraProperties.CameraType == CameraTypes.LucidVision)
            {
                camera = new LucidVisionCamera();
            }
            else throw EnumHelper.GetEnumNotHandledException(cameraProperties.CameraType);

            camera.CameraImageCapturedEvent += Camera_CameraImageCapturedEvent;
            camera.CameraDisconnected += Camera_CameraDisconnected;

            return camera.Create(cameraProperties);
        }

        /// <summary>
        /// Stops live view first and ignores Stop's result. Unsubscribing and disposing happen
        /// under cameraProcessLock, so an image callback already inside that lock finishes first.
        /// The finally disposes the watchdog even if disconnecting throws.
        /// </summary>
        public bool DestroyCamera()
        {
            try
            {
                if (camera == null) return true;

                Stop();

                bool retVal = true;

                lock (cameraProcessLock)
                {
                    camera.CameraImageCapturedEvent -= Camera_CameraImageCapturedEvent;
                    camera.CameraDisconnected -= Camera_CameraDisconnected;

                    if (camera.IsConnected)
                    {
                        camera.Disconnect();
                    }

                    // Notify the GUI of the disconnected state.
                    CameraConnectionStatusEvent.AsyncFire(false);

                    camera.Dispose();
                    camera = null;
                    CameraInitialized = false;

                    return retVal;
                }
            }
            finally
            {
                DisableCameraOwnerWatchdog();
            }
        }

        #region Camera Image Captured Methods

        // Leave callbacks fast and non-blocking to avoid stalling delivery threads
        private void Camera_CameraImageCapturedEvent(BitmapInfo bitmap, bool isIncomplete)
        {
            // Counted so the watchdog cannot time out or remove an owner while this image is being
            // delivered.
            Interlocked.Increment(ref cameraCaptureProcesses);

            try
            {
                PendingCameraOwner pendingOwner = null;
                lock (cameraProcessLock)
                {
                    // In live view, frames go only to ImageCapturedEvent and no queued owner is
                    // consumed. Null or incomplete frames are dropped.
                    if (IsLive)
                    {
                        if (bitmap != null && !isIncomplete)
                        {
                            bitmap.SetCameraTransform(bitmap.Width, bitmap.Height, new Point3d());     // Transform not needed, Z not needed here, pulse center.
                            ImageCapturedEvent.AsyncFire(bitmap);
                        }
                        return;
                    }

                    // Dequeuing under the lock keeps the watchdog from failing this same owner
                    // after it is taken here.
                    if (!pendingCameraOwners.TryDequeue(out pendingOwner))
                    {
                        return; // nobody waiting; ignore
                    }
                }

                // The owner is called outside the lock, so a slow ImageCaptured handler does not
                // block other threads.
                if (pendingOwner.Owner != null)
                {
                    // Flush any still-pending wait interval so WaitDowntimeUs is accurate.
                    pendingOwner.FlushPendingWaitExclusion();

                    // Checks run in this order: incomplete, then null, then success. The success
                    // call carries the excluded downtime gathered by the dryrun and wait
                    // measurements.
                    if (isIncomplete)
                    {
                        pendingOwner.Owner.ImageCaptureFailed(pendingOwner.ScanPackStartFrame, pendingOwner.ScanPackEndFrame, Resources.CameraImageIncomplete);
                    }
                    else if (bitmap == null)
                    {
                        pendingOwner.Owner.ImageCaptureFailed(pendingOwner.ScanPackStartFrame, pendingOwner.ScanPackEndFrame, "null image");
                    }
                    else
                    {
                        pendingOwner.Owner.ImageCaptured(bitmap, pendingOwner.ScanPackStartFrame, pendingOwner.ScanPackEndFrame, pendingOwner.ExcludedDowntimeUs);
                    }
                }

                // Disarm watchdog when queue empties; re-start poller for next owner.
                if (pendingCameraOwners.IsEmpty)
                {
                    // An empty queue disarms the watchdog. Otherwise a poller is started for the
                    // new head; if an older poller is still running, the call returns, and the
                    // watchdog later restarts polling for a head that has no timeout.
                    DisableCameraOwnerWatchdog();
                }
                else if (pendingCameraOwners.TryPeek(out var next))
                {
                    StartWaitStatusPoller(next);
                }
            }
            finally
            {
                Interlocked.Decrement(ref cameraCaptureProcesses);
            }
        }

        #endregion

        #region Camera Methods

        /// <summary>
        /// False when no camera has been created.
        /// </summary>
        public bool IsCameraConnected()
        {
            if (camera == null) return false;
            return camera.IsConnected;
        }

        /// <summary>
        /// Only a successful connect raises CameraConnectionStatusEvent. A failed attempt is
        /// reported solely by the return value.
        /// </summary>
        public bool CameraConnect()
        {
            if (camera == null) return false;

            if (camera.IsConnected)
            {
                return true;
            }

            bool cameraStatus = camera.Connect();

            // Only notify the GUI of status changes.
            if (cameraStatus == true)
            {
                CameraConnectionStatusEvent.AsyncFire(cameraStatus);
            }

            return (cameraStatus);
        }

        /// <summary>
        /// Falls back to UnknownCameraFirmwareVersion when there is no connected camera.
        /// </summary>
        public string GetCameraFirmwareVersion()
        {
            if ((camera == null) || (IsCameraConnected() == false))
            {
                return CameraBase.UnknownCameraFirmwareVersion;
            }
            else return camera.GetFirmwareVersion();
        }

        /// <summary>
        /// Null when no camera exists.
        /// </summary>
        public System.Version MinimumCameraFirmwareVersion => camera?.MinimumCameraFirmwareVersion;

        #endregion

        #region Live View Methods

        /// <summary>
        /// Read without locking by the timer and image callbacks to choose between live and
        /// triggered handling.
        /// </summary>
        public bool IsLive => isLive;

        /// <summary>
        /// Live view switches the camera to software triggering and newest-only buffering, so stale
        /// frames are skipped. The timer fires at once and then every interval. If any step fails,
        /// isLive stays false, and settings already applied are not undone.
        /// </summary>
        public bool Start()
        {
            if (isLive) return true;

            if (!camera.IsConnected) return false;

            if (!camera.SetTriggerSource(false)) return false;

            if (!camera.SetBufferHandlingMode(BufferHandlingMode.NewestOnly)) return false;

            // LiveViewTriggerDelay is in seconds: 0.1 gives a trigger every 100 ms.
            TimeSpan interval = TimeSpan.FromSeconds(Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.LiveViewTriggerDelay);

            // The timer's first tick runs immediately, so the camera is triggered before isLive is
            // set true, and that tick returns at its isLive check.
            timer = new Timer(TriggerTimerCallback, null, TimeSpan.Zero, interval);

            isLive = true;
            CameraLiveStatusEvent.AsyncFire(isLive);

            return true;
        }

        /// <summary>
        /// isLive is cleared before the timer is disposed, so a tick already in flight returns at
        /// its first check. If reconfiguring fails, the method returns false with isLive already
        /// false and no status event.
        /// </summary>
        public bool Stop()
        {
            if (!isLive) return true;

            isLive = false;

            timer?.Dispose();
            timer = null;

            if (Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger)
            {
                // The hardware trigger source is restored only when the configuration asks for it;
                // otherwise the camera stays on software triggering.
                if (!camera.SetTriggerSource(true)) return false;
            }

            // OldestFirst buffering delivers queued images in capture order, which the FIFO owner
            // matching relies on.
            if (!camera.SetBufferHandlingMode(BufferHandlingMode.OldestFirst)) return false;

            CameraLiveStatusEvent.AsyncFire(isLive);

            return true;
        }

        #endregion

        #region Image Capture Methods

        // set the camera image capture settings
        public bool SetImageCaptureSettings(ref ImageCaptureSettings imageCaptureSettings) => ((camera != null) && IsCameraConnected() && camera.SetImageCaptureSettings(ref imageCaptureSettings));

        /// <summary>
        /// The ref values are left unchanged when no camera is connected.
        /// </summary>
        public void GetImageCaptureSettingsMinAndMax(ref double gainMin, ref double gainMax, ref double expMin, ref double expMax)
        {
            if (camera != null && IsCameraConnected())
            {
                camera.GetImageCaptureSettingsMinAndMax(out gainMin, out gainMax, out expMin, out expMax);
            }
        }

        /// <summary>
        /// Null when no camera exists.
        /// </summary>
        public SizeF? CameraFOVSize => camera?.FOVSize;

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs on a thread-pool thread each timer period. Exceptions from TriggerCapture are
        /// swallowed, so one failed tick leaves later ticks running.
        /// </summary>
        private void TriggerTimerCallback(object state)
        {
            if (!isLive) return;

            // an older tick is still running
            if (Interlocked.Exchange(ref isTriggerRunning, ReentrancyBusy) == ReentrancyBusy) return;

            try
            {
                if (!camera.IsConnected) return;

                camera.TriggerCapture();
            }
            catch (Exception)
            {
            }
            finally
            {
                Interlocked.Exchange(ref isTriggerRunning, ReentrancyIdle);
            }
        }

        /// <summary>
        /// Shows a modal error box with sender as its caption and returns false when no camera
        /// exists or it never connected.
        /// </summary>
        internal bool CheckIfCameraIsInitialized(string sender)
        {
            bool retVal = true;
            if ((camera == null) || !CameraInitialized)
            {
                retVal = false;
                MessageBox.Show(Resources.CameraIsNotInitialized, sender, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Returns how long the scanner's dryrun switch call took, in microseconds, as read from
        /// TimeKeeper.
        /// </summary>
        private long ExecuteDryrunAndMeasureUs(bool enable)
        {
            long tStart = TimeKeeper.GetMicroseconds();
            ScanPack.Instance.Dryrun(scannerHandle, enable);
            return TimeKeeper.GetMicroseconds() - tStart;
        }

        #endregion

        #region Trigger Methods

        //******************************************************************
        //* Trigger Press-to-Capture call is now async
        //* Calls with async trigger process and deliver their results to their async callbacks
        //* Async trigger queues are MT-safe
        //******************************************************************

        public void QueueSensorTrigger(CaptureTriggerBase trigger)
        {
            // Counted like an image callback, so the watchdog stays idle until this trigger is
            // fully queued; the finally undoes it on every exit, including throws.
            Interlocked.Increment(ref cameraCaptureProcesses);

            try
            {
                // Triggers dropped here get no failure callback.
                if (!acceptingTriggers)
                {
                    return;
                }

                if (trigger == null || trigger.Owner == null)
                {
                    throw new ArgumentNullException("Trigger owner cannot be null.");
                }

                //synchronize with image capture processing so we cannot capture two images at once
                lock (acquisitionProcessLock)
                {
                    // Only camera triggers are handled; any other trigger type throws
                    // NotSupportedException while the lock is held.
                    if (trigger is CameraCaptureTriggerItem cameraTrigger)
                    {
                        var sensorCamera = trigger.Owner as SensorCamera;
                        if (sensorCamera == null)
                        {
                            throw new ArgumentException("Trigger owner must be of type SensorCamera.");
                        }

                        // With no connected camera the owner fails at once with frames 0 and 0,
                        // and nothing is queued.
                        if (!IsCameraConnected())
                        {
                            sensorCamera.ImageCaptureFailed(0, 0, Resources.CameraIsNotInitialized);
                            return;
                        }

                        // we can queue camera triggers to deque on image acquired since we can capture several images in a row without waiting for the scanner to finish them
                        // to do this, use a queue and deque when images are acquired rather than the "active..." callback mechanism

                        // Set time-out value
                        TimeSpan timeoutInterval = CalculateCaptureTimeout(sensorCamera);

                        // add the owner to the queue
                        PendingCameraOwner newOwner = new PendingCameraOwner(sensorCamera, timeoutInterval);
                        // A cancelled owner fails before enqueueing, so it never occupies the
                        // queue head.
                        if (newOwner.Owner.CancellationRequested)
                        {
                            newOwner.Owner.ImageCaptureFailed(0, 0, Resources.CameraCancelled);
                            return;
                        }
                        // Enqueued before the strobe, so an image arriving quickly already finds
                        // its owner at the queue position matching trigger order.
                        pendingCameraOwners.Enqueue(newOwner);

                        // The start frame is read before the move/strobe and the end frame after
                        // it, bracketing the frames this capture spans.
                        newOwner.SetScanPackStartFrame(ScanPack.Instance.GetFrameNumber(scannerHandle));
                        bool isHardwareTriggered = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger;

                        // Cast to int and then zeroed for software triggering, so the scanner
                        // receives an exposure only with the hardware trigger.
                        int exposureTime = (int)Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.ExposureTime;
                        if (!Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.HardwareTrigger)
                        {
                            // hook bug somewhere - since this parameter is really only used for rtc5 systems, just set it to 0 (not used) if hardware trigger is not selected
                            exposureTime = 0; 
                        }

                        // Dryrun disable adds measurable time to the
                        // move/strobe window. Accumulate the cost so it shows up
                        // in FindTime without double-counting WaitDowntimeUs.
                        if (Dryrun)
                        {
                            // The disable-side switching cost goes into ExcludedDowntimeUs.
                            newOwner.AddExcludedDowntime(ExecuteDryrunAndMeasureUs(enable: false));
                        }

                        // The trigger delay comes from the owner name, so scan-camera owners use
                        // ScanTriggerDelay and all others use PrimaryTriggerDelay.
                        ScanPack.Instance.MoveAndStrobeCameraViaScanPack(scannerHandle, cameraTrigger.TriggerLocation, exposureTime, GetTriggerDelay(newOwner.Owner.Name));

                        // Non-short-circuit & on two bools gives the same result as &&. Under the
                        // hardware trigger, dryrun is re-enabled only after the scanner FIFO
                        // drains.
                        if (Dryrun & isHardwareTriggered)
                        {
                            ScanPack.Instance.WaitForFIFOToBeEmpty(scannerHandle);
                            // The enable-side dryrun cost is added after the
                            // WaitForFIFOToBeEmpty call.
                            newOwner.AddExcludedDowntime(ExecuteDryrunAndMeasureUs(enable: true));
                        }

                        // Read after the FIFO wait only under the hardware trigger with dryrun. On
                        // the software path it is read before that wait.
                        newOwner.SetScanPackEndFrame(ScanPack.Instance.GetFrameNumber(scannerHandle));

                        // trigger the camera
                        if (!isHardwareTriggered)
                        {
                            // want to wait for image capture (when a software trigger call is used) so the trigger position returned from the ScanPack call is accurate
                            // this is particularly important when the host computer is under heavy processing load
                            ScanPack.Instance.WaitForFIFOToBeEmpty(scannerHandle);
                            // The software-trigger path adds Dryrun cost after the wait.
                            if (Dryrun)
                            {
                                // Re-enabled only after the FIFO drained, so dryrun does not cut
                                // into the move/strobe.
                                newOwner.AddExcludedDowntime(ExecuteDryrunAndMeasureUs(enable: true));
                            }
                            // On failure the entry just enqueued is taken out again; the owners
                            // queued before it stay, in their order.
                            if (!camera.TriggerCapture())
                            {
                                // remove from pending queue
                                lock (cameraProcessLock)
                                {
                                    // Rotates the queue once through its count: with [A, B, new],
                                    // A and B are re-enqueued and new is dropped, leaving [A, B].
                                    // Holding cameraProcessLock keeps the image callback from
                                    // dequeuing mid-rotation.
                                    for (int i = pendingCameraOwners.Count; i > 0 && pendingCameraOwners.TryDequeue(out var queued); i--)
                                    {
                                        if (!ReferenceEquals(queued, newOwner)) pendingCameraOwners.Enqueue(queued);
                                    }
                                }
                                // The failure reuses the CameraIsNotInitialized message, with the
                                // frames recorded for this attempt.
                                sensorCamera.ImageCaptureFailed(newOwner.ScanPackStartFrame, newOwner.ScanPackEndFrame, Resources.CameraIsNotInitialized);
                                return;
                            }
                            // With software triggering the timeout clock starts right after the
                            // trigger. Under the hardware trigger it is left for the poller or
                            // watchdog, once the scanner stops waiting.
                            newOwner.SetTimeNow();
                        }

                        // start background poller once per owner
                        StartWaitStatusPoller(newOwner);
                    }
                    else
                        throw new NotSupportedException("LDDCaptureTriggerItem");
                }

                // arm watchdog once (no blocking on owner thread)
                if (Interlocked.Exchange(ref cameraOwnerWatchdogArmed, 1) == 0)
                {
                    // Early returns above skip arming, so a trigger that failed or was cancelled
                    // creates no watchdog.
                    EnableCameraOwnerWatchdog();
                }
            }
            finally
            {
                Interlocked.Decrement(ref cameraCaptureProcesses);
            }
        }

        /// <summary>
        /// Blocks new triggers, waits for any trigger in progress by taking acquisitionProcessLock,
        /// waits for the scanner FIFO to drain, then discards every pending owner without notifying
        /// them. The watchdog then finds an empty queue on a later tick and disarms itself.
        /// </summary>
        public void PrepareForScan()
        {
            Interlocked.Increment(ref cameraCaptureProcesses);

            try
            {
                acceptingTriggers = false;

                //wait for camera processing to complete
                lock (acquisitionProcessLock)
                {
                    ScanPack.Instance.WaitForFIFOToBeEmpty(scannerHandle);

                    lock (cameraProcessLock)
                    {
                        // destroy existing pending trigger queues
                        while (pendingCameraOwners.TryDequeue(out var _)) { }
                    }
                }
            }
            finally
            {
                // Reset in the finally, so an exception while draining still lets triggers through
                // afterwards.
                acceptingTriggers = true;
                Interlocked.Decrement(ref cameraCaptureProcesses);
            }
        }

        /// <summary>
        /// The result is the base timeout in ms, plus ExposureTime / 1000, plus trigger delay ×
        /// 1000. For example, base 500, ExposureTime 20000 and delay 0.05 give 500 + 20 + 50 = 570
        /// ms.
        /// </summary>
        private TimeSpan CalculateCaptureTimeout(SensorCamera cameraOwner)
        {
            // Set time-out value
            double timeoutTime = 0;
            // Matched ignoring case, so "abc%%scan" also selects CameraCaptureScanTimeoutMs.
            if (cameraOwner.Name.ToLower().Contains(ScanCameraName.ToLower()))
            {
                timeoutTime = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.CameraCaptureScanTimeoutMs;
            }
            else
            {
                timeoutTime = Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.CameraCaptureTimeoutMs;
            }
            timeoutTime += (Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.ExposureTime / 1000.0);
            timeoutTime += GetTriggerDelay(cameraOwner.Name) * 1000.0;
            return TimeSpan.FromMilliseconds(timeoutTime);
        }

        /// <summary>
        /// Case-sensitive match; a null or empty name always gets PrimaryTriggerDelay.
        /// </summary>
        private float GetTriggerDelay(string cameraOwnerName)
        {
            if (!string.IsNullOrEmpty(cameraOwnerName) && cameraOwnerName.Contains(ScanCameraName))
            {
                return Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.ScanTriggerDelay;
            }
            else
            {
                return Singleton<DataInterface.DataInterface>.Instance.Configuration.CameraProperties.PrimaryTriggerDelay;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// The last callback given to PerformDispose destroys the camera, which also stops live
        /// view and disposes the watchdog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PerformDispose(disposing, () => { }, () => base.Dispose(disposing), () =>
            {
                DestroyCamera();
            });
        }
        #endregion

        #region Watchdog Methods

        /// <summary>
        /// Runs every WatchdogCallbackMs on a thread-pool thread. Each pass looks at the queue
        /// head: with no timeout set, it either starts the clock or ensures a poller; with a
        /// timeout set, it fails the owner on cancellation or an expired deadline. The loop repeats
        /// only after such a removal, so several expired owners can clear in one tick.
        /// </summary>
        private void CameraOwnerWatchdogCallback(object state)
        {
            if (Interlocked.Exchange(ref cameraOwnerWatchdogRunning, ReentrancyBusy) == ReentrancyBusy) return;
            try
            {
                while (true)
                {
                    // active capture => do nothing
                    if (Volatile.Read(ref cameraCaptureProcesses) != 0)
                    {
                        return;
                    }

                    if (pendingCameraOwners.IsEmpty)
                    {
                        // Disarming here means the next queued trigger recreates the timer.
                        DisableCameraOwnerWatchdog();
                        return;
                    }

                    PendingCameraOwner pendingOwner;
                    if (!pendingCameraOwners.TryPeek(out pendingOwner))
                    {
                        return;
                    }

                    if (pendingOwner == null)
                    {
                        return;
                    }

                    // trigger not sent yet: seed timeout once scan stops (WaitStatus==0), else ensure poller
                    if (!pendingOwner.TimeoutSet)
                    {
                        // A wait status of 0 means the scanner is no longer waiting, so the
                        // timeout clock can start now.
                        if (ScanPack.Instance.GetWaitStatus(scannerHandle) == 0)
                        {
                            pendingOwner.SetTimeNow();
                            return;
                        }
                        // While the scanner still waits, the poller measures the wait and seeds
                        // the timeout when it ends.
                        StartWaitStatusPoller(pendingOwner);
                        return;
                    }

                    // post-trigger: cancellation or timeout
                    bool shouldFail = false;
                    string message = null;

                    var now = DateTime.UtcNow;

                    if (pendingOwner.Owner.CancellationRequested)
                    {
                        shouldFail = true;
                        message = Resources.CameraCancelled;
                    }
                    else if (pendingOwner.TimeoutSet && now > pendingOwner.DeadlineUtc)
                    {
                        shouldFail = true;
                        message = Resources.CameraTimeout;
                    }

                    if (!shouldFail)
                    {
                        return;
                    }

                    // remove the failed owner from the queue, unless the capture callback took it
                    // since it was peeked
                    lock (cameraProcessLock)
                    {
                        // If the image callback took this owner since it was peeked, the loop
                        // re-checks the new head instead of failing the wrong owner.
                        if (!pendingCameraOwners.TryPeek(out var head) || !ReferenceEquals(head, pendingOwner)) continue;
                        pendingCameraOwners.TryDequeue(out var _);
                    }

                    // Copies captured for the thread-pool item. Each loop pass gets its own
                    // pendingOwner variable, so a queued failure keeps the owner it removed.
                    var owner = pendingOwner.Owner;
                    var msg = message;

                    // Reporting off the watchdog thread keeps a slow failure handler from delaying
                    // checks on later owners.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        owner.ImageCaptureFailed(pendingOwner.ScanPackStartFrame, pendingOwner.ScanPackEndFrame, msg);
                    });
                }
            }
            finally
            {
                Interlocked.Exchange(ref cameraOwnerWatchdogRunning, ReentrancyIdle);
            }
        }

        /// <summary>
        /// Polls on a thread pool thread every 10 ms while the given owner is the head. It records
        /// the first and latest times the scanner was waiting, and stops when the wait ends or, if
        /// no wait was seen, after 65000 µs. Then it seeds the owner's timeout if it is still the
        /// head and has none.
        /// </summary>
        private void StartWaitStatusPoller(PendingCameraOwner owner)
        {
            if (Interlocked.Exchange(ref waitStatusPollerRunning, ReentrancyBusy) == ReentrancyBusy) return;

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    long start = TimeKeeper.GetMicroseconds();
                    bool observedWait = false;

                    while (true)
                    {
                        // Stops as soon as the owner leaves the head, for example after its image
                        // arrived or the watchdog failed it.
                        if (!pendingCameraOwners.TryPeek(out var head) || !ReferenceEquals(head, owner))
                        {
                            return;
                        }

                        uint waitStatus = ScanPack.Instance.GetWaitStatus(scannerHandle);

                        if (waitStatus != 0) // actively waiting
                        {
                            long nowUs = TimeKeeper.GetMicroseconds();
                            if (!observedWait)
                            {
                                observedWait = true;
                                // MarkWaitStart keeps only the first value, so this records the
                                // start of the measured interval once.
                                owner.MarkWaitStart(nowUs);
                            }
                            owner.MarkWaitLastActive(nowUs);
                            Thread.Sleep(10);
                        }
                        else
                        {
                            // drained or quiet
                            if (observedWait)
                            {
                                // A wait seen from 1000 to 31000 µs adds 30000 to
                                // ExcludedDowntimeUs.
                                owner.FlushPendingWaitExclusion();
                                break;
                            }
                            // With no wait seen, polling ends 65000 µs after it started.
                            if (TimeKeeper.GetMicroseconds() - start >= 65000) break;
                            Thread.Sleep(10);
                        }
                    }

                    // seed timeout once head still this owner
                    if (!pendingCameraOwners.TryPeek(out var latest) || !ReferenceEquals(latest, owner))
                    {
                        return;
                    }

                    // Already set on the software-trigger path; on the hardware path the clock
                    // starts here, after the scanner wait.
                    if (!owner.TimeoutSet)
                    {
                        owner.SetTimeNow();
                    }
                }
                finally
                {
                    Interlocked.Exchange(ref waitStatusPollerRunning, ReentrancyIdle);
                }
            });
        }

        // disables arming on future captures AND disposes current watchdog if any (queue is empty)
        private void DisableCameraOwnerWatchdog()
        {
            // Swapping the field to null lets only one caller dispose a given timer. Timer.Dispose
            // does not wait for a callback already running, so this is callable from the
            // watchdog's own tick.
            Interlocked.Exchange(ref cameraOwnerWatchdog, null)?.Dispose();
            Volatile.Write(ref cameraOwnerWatchdogArmed, 0);
        }

        // creates the watchdog timer
        private void EnableCameraOwnerWatchdog()
        {
            // The first tick comes after WatchdogCallbackMs, then repeats at that period.
            cameraOwnerWatchdog = new Timer(CameraOwnerWatchdogCallback, null, WatchdogCallbackMs, WatchdogCallbackMs);
            Interlocked.Exchange(ref cameraOwnerWatchdogArmed, 1);
        }

        #endregion
    }

    /// <summary>
    /// We cannot queue the owner into a list upon triggering because:
    /// If we do we cannot guarantee the owner will be notified when image capture completes
    /// if we pass along a reference to the owner since it leaves the function that calls CaptureImage
    /// </summary>
    internal class PendingCameraOwner
    {
        /// <summary>
        /// Set once by the constructor. QueueSensorTrigger ensures it is non-null before
        /// enqueueing.
        /// </summary>
        internal SensorCamera Owner { get; private set; }
        /// <summary>
        /// TimeoutStartUtc and DeadlineUtc hold DateTime.MinValue until SetTimeNow runs. TimeoutSet
        /// tells the watchdog whether the deadline means anything.
        /// </summary>
        internal DateTime TimeoutStartUtc { get; private set; }
        internal DateTime DeadlineUtc { get; private set; }
        internal TimeSpan Timeout { get; private set; }
        internal bool TimeoutSet { get; private set; }
        /// <summary>
        /// Frame numbers read from the scanner before and after the move/strobe, and passed back on
        /// both success and failure.
        /// </summary>
        internal uint ScanPackStartFrame { get; private set; }
        internal uint ScanPackEndFrame { get; private set; }
        // Downtime accounted separately from the wait intervals (e.g. dryrun
        // switching cost and flushed wait intervals).
        internal long ExcludedDowntimeUs { get; private set; }
        /// <summary>
        /// A new owner has no deadline and no measured wait until the poller, watchdog or
        /// software-trigger path starts them.
        /// </summary>
        public PendingCameraOwner(SensorCamera owner, TimeSpan timeout)
        {
            Owner = owner;
            Timeout = timeout;
            TimeoutStartUtc = TimeUnset;
            DeadlineUtc = TimeUnset;
            TimeoutSet = false;
            ScanPackStartFrame = 0;
            ScanPackEndFrame = 0;
            pendingWaitStartUs = WaitStartUnset;
            pendingWaitLastActiveUs = WaitStartUnset;
        }
        private static readonly DateTime TimeUnset = DateTime.MinValue;

        /// <summary>
        /// 0 marks "no observation", so a timestamp equal to 0 counts as unset.
        /// </summary>
        private const long WaitStartUnset = 0L;
        private long pendingWaitStartUs;       // earliest observed wait start (us)
        private long pendingWaitLastActiveUs;  // last observed wait-active time (us)

        /// <summary>
        /// CompareExchange stores the value only while unset, so the earliest start wins until a
        /// flush clears it.
        /// </summary>
        internal void MarkWaitStart(long startUs)
        {
            Interlocked.CompareExchange(ref pendingWaitStartUs, startUs, WaitStartUnset);
        }

        internal void MarkWaitLastActive(long nowUs)
        {
            // update latest observation
            Interlocked.Exchange(ref pendingWaitLastActiveUs, nowUs);
        }

        /// <summary>
        /// Both values are swapped back to unset before use, so when the poller and the image
        /// callback both flush, the interval is added only once. If either value was unset or the
        /// difference is not positive, nothing is added, but both are still cleared.
        /// </summary>
        internal void FlushPendingWaitExclusion()
        {
            long start = Interlocked.Exchange(ref pendingWaitStartUs, WaitStartUnset);
            if (start == WaitStartUnset) return;

            long last = Interlocked.Exchange(ref pendingWaitLastActiveUs, WaitStartUnset);
            if (last == WaitStartUnset) return;

            long delta = last - start;
            if (delta <= 0) return;

            ExcludedDowntimeUs += delta;
        }

        /// <summary>
        /// Deadline = now + Timeout; a second call restarts the clock from the new now.
        /// </summary>
        internal void SetTimeNow()
        {
            TimeoutStartUtc = DateTime.UtcNow;
            DeadlineUtc = TimeoutStartUtc + Timeout;
            TimeoutSet = true;
        }
        internal void SetScanPackStartFrame(uint scanPackStartFrame)
        {
            ScanPackStartFrame = scanPackStartFrame;
        }
        internal void SetScanPackEndFrame(uint scanPackEndFrame)
        {
            ScanPackEndFrame = scanPackEndFrame;
        }
        /// <summary>
        /// Dryrun switching costs accumulate here alongside the flushed wait intervals.
        /// </summary>
        internal void AddExcludedDowntime(long downtimeUs)
        {
            ExcludedDowntimeUs += downtimeUs;
        }
    }
}
