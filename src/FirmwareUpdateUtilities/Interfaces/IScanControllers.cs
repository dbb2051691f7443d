namespace FirmwareUpdateUtilities.Interfaces
{
    /// <summary>
    /// The host's control of its scan controllers, which the firmware screens use around an upgrade.
    /// </summary>
    public interface IScanControllers
    {
        void StartStopEvrariaLaserDiscoveryMonitor(bool start);

        /// <summary>
        /// False when the scanner could not be locked for the restore.
        /// </summary>
        bool RestoreAllScannerFiles(string scannerName, ILoggingWindow loggingWindow);

        /// <summary>
        /// Throws when the backup fails.
        /// </summary>
        void BackupAllScannerFiles(string scannerName, ILoggingWindow loggingWindow);

        void DisconnectAndClose(string scannerName);

        void ScannerHasBeenUnlocked();

        void InformUpgradableVersionNumber(CanonicalVersionNumber currentVersion, CanonicalVersionNumber maximumUpgradableVersion, string scannerName);
    }
}
