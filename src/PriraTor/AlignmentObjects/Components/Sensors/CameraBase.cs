/*
 * Declares the contract that a camera driver fulfils. Create records the camera's address and
 * marks the driver as created. The derived class's Connect, trigger, capture and settings methods
 * do the hardware work. Frames reach listeners through the capture callback field. A lost
 * connection is reported through OnDisconnected, which raises CameraDisconnected.
 */
using System;
using System.Drawing;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.DataInterface;
using Utilities;

namespace PriraTor.AlignmentObjects.Components.Sensors
{
    public enum BufferHandlingMode { NewestOnly, OldestFirst }

    public struct ImageCaptureSettings
    {
        /// <summary>µs</summary>
        public double ExposureTime;
        public double Gain;
    }

    /// <summary>
    /// A camera driver: connection, capture settings and triggers; frames arrive through
    /// CameraImageCapturedEvent (null image when incomplete).
    /// </summary>
    public abstract class CameraBase : DisposeBase
    {
        public const string UnknownCameraFirmwareVersion = "Unknown";

        /// <summary>
        /// Set only by Create in this class, so it stays false until Create has run.
        /// </summary>
        protected bool isCreated;

        /// <summary>
        /// Called with each frame and whether it is incomplete.
        /// </summary>
        public Action<BitmapInfo, bool> CameraImageCapturedEvent;

        /// <summary>
        /// Raised only through OnDisconnected, so an override of that hook that skips the base call
        /// silences it.
        /// </summary>
        public event Action CameraDisconnected;

        public bool IsConnected { get; protected set; }

        public string IPAddress { get; protected set; }

        public SizeF FOVSize { get; protected set; }

        public Bitmap LastCapturedFrame { get; protected set; }

        internal abstract Version MinimumCameraFirmwareVersion { get; }

        /// <summary>
        /// Takes the camera's settings; Connect uses them.
        /// </summary>
        public virtual bool Create(CameraProperties cameraProperties)
        {
            IPAddress = cameraProperties.IPAddress;
            isCreated = true;
            // Always succeeds here; an override may validate the properties and return false.
            return true;
        }

        public abstract Bitmap CaptureFrame();

        public abstract bool TriggerCapture();

        public abstract string GetFirmwareVersion();

        public abstract bool Connect();

        public abstract bool Disconnect();

        /// <summary>
        /// The struct is passed by ref, so an implementation may write values back into the
        /// caller's copy.
        /// </summary>
        public abstract bool SetImageCaptureSettings(ref ImageCaptureSettings imageCaptureSettings);

        public abstract void GetImageCaptureSettingsMinAndMax(out double gainMin, out double gainMax, out double expMin, out double expMax);

        public abstract bool SetTriggerSource(bool hardwareTrigger);

        public abstract bool SetBufferHandlingMode(BufferHandlingMode bufferHandlingMode);

        /// <summary>
        /// Empty hook; derived drivers decide when to call it.
        /// </summary>
        protected virtual void OnConnected()
        {
        }

        protected virtual void OnDisconnected() => CameraDisconnected?.Invoke();
    }
}
