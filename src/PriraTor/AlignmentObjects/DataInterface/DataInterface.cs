using System;
using System.Drawing;
using System.Linq;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.EVRARIACommon.Events;

namespace PriraTor.AlignmentObjects.DataInterface
{
    /// <summary>
    /// What the alignment objects share with the program that holds them: its configuration, and
    /// the notice that an alignment object was edited.
    /// </summary>
    public class DataInterface : Singleton<DataInterface>
    {
        private DataInterface() { }

        public AOConfiguration Configuration { get; set; } = new AOConfiguration();

        /// <summary>
        /// Raised with the alignment object's name when its editor closes.
        /// </summary>
        public static GenericDelegate<string> alignmentObjectEdited;
    }

    public enum CameraTypes { LucidVision }

    public class AOConfiguration
    {
        private const int TransformCount = 10;

        public ScannerProperties ScannerProperties { get; set; } = new ScannerProperties();

        public CameraProperties CameraProperties { get; set; } = new CameraProperties();

        /// <summary>
        /// The transforms that alignment objects set and that components wait on; Index is the
        /// position plus one.
        /// </summary>
        public BindableTransform[] Transforms { get; set; } =
            Enumerable.Range(1, TransformCount).Select(i => new BindableTransform { Index = i, Name = "Transform " + i }).ToArray();
    }

    public class ScannerProperties
    {
        public uint ScannerHandle { get; set; }
    }

    public class CameraProperties
    {
        /// <summary>
        /// The camera SDK's open system, shared by all cameras; the camera opens it when it is
        /// missing and closes it on disconnect.
        /// </summary>
        public static object CameraSystemObject { get; set; }

        public CameraTypes CameraType { get; set; } = CameraTypes.LucidVision;

        /// <summary>
        /// The camera's address on the network.
        /// </summary>
        public string IPAddress { get; set; } = "127.0.0.1";

        public SizeF Pixels { get; set; } = new SizeF(2448, 2048);

        public int Binning { get; set; } = 1;

        /// <summary>µs</summary>
        public double ExposureTime { get; set; } = 20000;

        public double Gain { get; set; }

        public bool HardwareTrigger { get; set; }

        public bool FlipHorizontal { get; set; }

        public bool FlipVertical { get; set; }

        /// <summary>Seconds between live view frames.</summary>
        public double LiveViewTriggerDelay { get; set; } = 0.1;

        public double CameraCaptureScanTimeoutMs { get; set; } = 5000;

        public double CameraCaptureTimeoutMs { get; set; } = 5000;

        /// <summary>Seconds.</summary>
        public float ScanTriggerDelay { get; set; } = 0.1f;

        /// <summary>Seconds.</summary>
        public float PrimaryTriggerDelay { get; set; } = 0.1f;

        /// <summary>Size at which an image database moves on to a new file; 0 or less: never.</summary>
        public double MaxDBSizeGB { get; set; } = 4;
    }
}
