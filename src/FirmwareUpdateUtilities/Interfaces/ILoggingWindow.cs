using ScanPackHelper;
using ThreeDScanning;

namespace FirmwareUpdateUtilities.Interfaces
{
    /// <summary>
    /// A log that the firmware screens write to: the host's logging window or a controller record.
    /// </summary>
    public interface ILoggingWindow
    {
        void LogMsg(string msg, EventsMsgType msgType);

        void Error(string message);

        /// <summary>
        /// The text that describes a failed scanning library call.
        /// </summary>
        string ScanPackFailedMessage(SPK_RC rc);
    }
}
