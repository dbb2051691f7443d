/*
 * Works out which firmware versions one controller record is upgraded through, and whether that
 * record can be upgraded at all. GetFilesToProcess reads the version the controller reports for
 * its Linux system infrastructure. When that version is below the fixed hinge version and the
 * selected target is above it, the result holds the hinge version's files as well as the target's.
 * SquelchUpgrades checks one version entry against the current version and the version the scanner
 * reports. IsAvailable combines the record's selection flag with its disabling flags.
 */
using FirmwareUpdateUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirmwareUpdate.ViewModels
{
    public class ViewModelFirmwareRecordUpgradeFirmware : ViewModelFirmwareRecord
    {
        /// <summary>
        /// Intermediate version shared by every record. A controller that reports a version below
        /// it also gets this version's files when its target is above it. It is set once, in the
        /// static constructor.
        /// </summary>
        public static ControllerVersionInfo hingeVersion;

        static ViewModelFirmwareRecordUpgradeFirmware()
        {
            hingeVersion = new ControllerVersionInfo(string.Empty, string.Empty, "3.4", false);
        }

        public ViewModelFirmwareRecordUpgradeFirmware(ViewModelFirmwareUpgrade parent, string name) : base(parent, name)
        {
        }
    
        public override ViewModelDisableButtonCell InstantiateDisableButtonCell()
        {
            return new ViewModelDisableButtonCellUpgradeFirmware();
        }

        public override void ButtonClicked()
        {
            base.ButtonClicked();
        }

        public override SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetFilesToProcess()
        {            
            SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles = new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess>();
            do
            {
                try
                {
                    // Only the first entry flagged as Linux system infrastructure is compared, and
                    // any other entries are ignored.
                    ControllerVersionInfo reportedVersion = this.ControllerVersionInfo.Where(x => x.IsLinuxSystemInfrastructure).FirstOrDefault();

                    ViewModelFilesToProcess hingeFiles = null;
                    // Example: reported 3.2 with target 3.6 gives entries for both 3.4 and 3.6.
                    // Reported 3.2 with target 3.4 or 3.3, or reported 3.5, gives the target
                    // alone, since both comparisons are strict.
                    if (reportedVersion < hingeVersion)
                    {
                        if (SelectedMapRecord.Key > hingeVersion)
                        {
                            // When the hinge version has no files, the upgrade is not attempted at
                            // all: the exception passes the catch below to the job, which fails.
                            if (!MapVersionsFiles.TryGetValue(hingeVersion, out hingeFiles))
                            {
                                throw new Exceptions.ExceptionHingeVersionNotPresent();
                            }
                            mapVersionsFiles.Add(hingeVersion, hingeFiles.Clone());
                        }
                    }

                    // The target entry is added on every path that reaches this line, whether or
                    // not the hinge entry was added.
                    mapVersionsFiles.Add(SelectedMapRecord.Key, SelectedMapRecord.Value.Clone());

                }
                catch (Exceptions.ExceptionHingeVersionNotPresent)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is only traced. The map is then returned as filled so far,
                    // so it may be empty or hold the hinge entry alone.
                    System.Diagnostics.Trace.WriteLine($"Exception caught: {ex.Message}");
                }
            } while (false);
            return mapVersionsFiles;
        }

        public override string GetFormatJobEnqueueInfo()
        {
            return Resources.ResourceSharedControls.FormatJobEnqueuedInfoUpgradeFirmware;
        }

        protected override string OperationTypeDescription => Resources.ResourceSharedControls.OperationTypeUpgrade;

        protected override string GenerateOperationCancelledMessageFormat => Resources.ResourceSharedControls.FormatGenerateOperationCancelledMessageUpgrade;

        public override bool IsDisableableByVersion => true;

        public override bool IsUpgradeFirmware => true;

        /// <summary>
        /// For a version that is not above the current version, flags a match between the EVRARIA
        /// version and the one the scanner reports. For a version above it, asks the file set which
        /// EVRARIA files to squelch.
        /// </summary>
        protected override ViewModelFilesToProcess SquelchUpgrades(KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> version, out bool isFullDowngradeSameEVRARIAFileVersion)
        {
            // The current version is rebuilt from its truncated canonical form before the
            // comparison. A key equal to that truncated form therefore counts as not above the
            // current version.
            bool isAboveCurrentVersion = (new ControllerVersionInfo("", "", new CanonicalVersionNumber(false, CurrentVersion, 2).Truncated, false)) < version.Key;

            isFullDowngradeSameEVRARIAFileVersion = false;
            ViewModelFilesToProcess filesToProcess = version.Value;

            // Set only for a version that is not above the current one, and only when its EVRARIA
            // version equals the scanner-reported one.
            if (!isAboveCurrentVersion && ((filesToProcess.EVRARIACanonicalVersionNumberTruncated == ScannerReportedVersionNumberCanonical)))
            {
                isFullDowngradeSameEVRARIAFileVersion = true;
            }

            // Squelching is requested only for versions above the current one. Any other entry is
            // returned with its file set unchanged.
            if (isAboveCurrentVersion)
                filesToProcess.DetermineSquelchEVRARIAFiles(ScannerReportedVersionNumberCanonical);

            return filesToProcess;
        }
     
        public override bool IsAvailable
        {
            get
            {
                // Available only when the record is selected for upgrade, none of the three
                // disabling flags is set, and the controller is not a scanner emulator.
                return IsControllerSelectedForUpgrade && !IsDisabledByVersion && !IsDisabledByVersionTooLow && !IsDisabledByUnavailability &&
                   !IsScannerEmulator;
            }
        }
    }
}
