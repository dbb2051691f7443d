/*
 * Carries a log message and its type to handlers, adding the name of the scanner it concerns.
 */
namespace ThreeDScanning
{
    public class EventArgsScannerMaintenanceMessage : LogEventArgs
    {
        public string ScannerName { get; private set; }
        public EventArgsScannerMaintenanceMessage(string scannerName, string msg, EventsMsgType msgType) : base(msg, msgType)
        {
            ScannerName = scannerName;
        }
    }
}
