using System;
using ThreeDScanning;

namespace FirmwareUpdateUtilities.Interfaces
{
    /// <summary>
    /// A host that reports the messages of its scanner maintenance work (backups and restores).
    /// </summary>
    public interface IScannerMaintenance
    {
        event EventHandler<EventArgsScannerMaintenanceMessage> ScannerMaintenanceMessageEvent;
    }
}
