/*
 * Builds the upgrade dialog's catalogue of firmware versions from the subfolders of the
 * controller-upgrades directory, and hands it to the records. The constructor parses each
 * subfolder name as a version and gathers its EVRARIA and RPM files into one file set per version.
 * These sets go into a map ordered by a descending comparer, and the map's first key becomes the
 * maximum upgradable version. The constructor then either starts the polling thread or, in
 * scan-pack mode, creates and fills a single record for the given scanner. GetMapVersionsFiles
 * exposes the map, and the engineering-column check scans it.
 */
using FirmwareUpdateUtilities;
using Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace FirmwareUpdate.ViewModels
{
    public class ViewModelFirmwareUpgradeUpgrade : ViewModelFirmwareUpgrade
    {
        private CanonicalVersionNumber maximumUpgradableVersionNumberCanonical;

        /// <summary>
        /// Canonical text of the maximum version found during construction. It stays null if no
        /// folder yields a usable version.
        /// </summary>
        private string maximumUpgradableVersion;

        /// <summary>
        /// Maps each version to its file set, ordered by ControllerVersionInfoComparerDescending.
        /// It is filled in the constructor and returned by reference from GetMapVersionsFiles.
        /// </summary>
        private SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles;

        /// <summary>
        /// Passes an empty scanner name and a zero sdh. Both are used only when startPollingThread
        /// is false.
        /// </summary>
        public ViewModelFirmwareUpgradeUpgrade(FirmwareUpgradeManager parent, bool startPollingThread) : this(parent, startPollingThread, string.Empty, 0) { }

        public ViewModelFirmwareUpgradeUpgrade(FirmwareUpgradeManager parent, bool startPollingThread, string scannerName, uint sdh) : base(parent, true, true, startPollingThread)
        {
            mapVersionsFiles = new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess>(new ControllerVersionInfoComparerDescending());

            DirectoryInfo controllerUpgradesDirectory = new DirectoryInfo(InitialDirectoryControllerUpgrades);
            bool isEngineeringPresent = false;
            // Each subfolder is handled on its own. ExceptionValidationFailedTooManyIPGsSelected
            // propagates out of the constructor, while any other failure is swallowed and skips
            // the rest of that folder.
            foreach (DirectoryInfo versionDirectory in controllerUpgradesDirectory.EnumerateDirectories())
            {
                try
                {
                    ControllerVersionInfoDirectoryNameAdapter directoryNameAdapter = new ControllerVersionInfoDirectoryNameAdapter(versionDirectory.Name);
                    // Folders whose name yields no version are ignored.
                    if (directoryNameAdapter.Version != null)
                    {
                        ViewModelFilesToProcess filesToProcess = null;
                        bool isNewVersion = false;
                        // When two folder names map to the same version, they share one file set.
                        // The second folder's files are appended to the set already in the map.
                        if (!mapVersionsFiles.TryGetValue(directoryNameAdapter.Version, out filesToProcess))
                        {
                            filesToProcess = new ViewModelFilesToProcess(this.LoggingWindow, versionDirectory.FullName, false);
                            isNewVersion = true;
                        }
                        // EVRARIA files are described with false as the last argument, and RPM
                        // files below with true. A file whose descriptor throws ArgumentException
                        // is skipped, and the rest of the folder is still read.
                        foreach (FileInfo file in versionDirectory.EnumerateFiles("*.EVRARIA", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                ViewModelFileDescriptor fileDescriptor = new ViewModelFileDescriptor(LoggingWindow, file.FullName, false);
                                // Any single engineering EVRARIA file marks the whole scan as
                                // engineering-present.
                                isEngineeringPresent |= fileDescriptor.IsEngineering;
                                filesToProcess.AddFilePath(fileDescriptor);
                            }
                            catch (ArgumentException) { }
                        }
                        foreach (FileInfo file in versionDirectory.EnumerateFiles("*.RPM", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                filesToProcess.AddFilePath(new ViewModelFileDescriptor(LoggingWindow, file.FullName, true));
                            }
                            catch (ArgumentException) { }
                        }
                        // A new folder enters the map only when it contains at least one accepted
                        // EVRARIA or RPM file.
                        if ((filesToProcess.Count > 0) & isNewVersion)
                        {
                            mapVersionsFiles.Add(directoryNameAdapter.Version, filesToProcess);
                        }
                    }
                }
                catch (Exceptions.ExceptionValidationFailedTooManyIPGsSelected)
                {
                    throw;
                }
                catch (Exception)
                {

                }
            }

            // Keys are walked in the map's order, so the first key with non-empty canonical text
            // becomes the maximum. That key is the highest version only if the comparer puts
            // higher versions first. The backing fields are written directly, so no
            // PropertyChanged is raised here. Every key's canonical text is added to
            // VersionsAvailable in that same order.
            foreach (ControllerVersionInfo versionInfo in mapVersionsFiles.Keys)
            {
                if (string.IsNullOrEmpty(maximumUpgradableVersion))
                {
                    maximumUpgradableVersionNumberCanonical = versionInfo.VersionNumberCanonical;
                    maximumUpgradableVersion = versionInfo.VersionCanonical;
                }
                VersionsAvailable.Add(versionInfo.VersionCanonical);
            }

            if (startPollingThread)
            {
                this.StartPollingThread();
            } else { // ScanPackMode

                // Scan-pack mode builds one record named after the scanner. Its versions are read
                // once, using sdh and ScanPackLock, and the record is then added to the controller
                // collection.
                ViewModelFirmwareRecord record =  this.InstantiateRecord(this, scannerName);
                List<ControllerVersionInfo> versions = parent.GetVersionInfo(record, sdh, this.ScanPackLock, true);
                this.SetVersionsAndAddToControllerCollection(record, sdh, versions);

            }
        }

        public override void LocalizeText()
        {
            // The texts specific to this dialog are set before base.LocalizeText runs.
            DialogTitle = Resources.ResourceSharedControls.FirmwareUpgrade;
            ButtonExitText = Resources.ResourceSharedControls.ExitUpgradeMode;
            ButtonUpgradeAllText = Resources.ResourceSharedControls.UpgradeAll;

            base.LocalizeText();
        }

        public override ViewModelFirmwareRecord InstantiateRecord(ViewModelFirmwareUpgrade parent, string name)
        {
            return new ViewModelFirmwareRecordUpgradeFirmware(parent, name);
        }

        public override SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetMapVersionsFiles()
        {
            return mapVersionsFiles;
        }

        /// <summary>
        /// Returns true when the record is enabled and some map entry at or above the last item of
        /// its AvailableVersions has engineering files. A disabled record, an empty list or an
        /// unparsable version string gives false. Example: last item 3.4 with map entries 3.6 (no
        /// engineering) and 3.4 (engineering) gives true. If the only engineering entry is 3.2, the
        /// result is false.
        /// </summary>
        protected override bool GetDisplayColumnEngineeringVersionSelected(ViewModelFirmwareRecord record)
        {
            bool isEngineeringPresent = false;

            if (!record.IsDisabledByVersion && !record.IsDisabledByUnavailability)
            {
                SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles = GetMapVersionsFiles();
                if (mapVersionsFiles != null)
                {
                    int i = record.AvailableVersions.Count - 1;
                    if (i >= 0)
                    {
                        string versionCanonical = record.AvailableVersions[i];

                        try
                        {

                            ControllerVersionInfo lastAvailableVersion = new ControllerVersionInfo(string.Empty, string.Empty, versionCanonical, false);


                            foreach(var kvp in mapVersionsFiles)
                            {
                                // Entries below the last available version never count, and the
                                // loop stops at the first entry that qualifies.
                                if ((kvp.Key >= lastAvailableVersion) && (kvp.Value.IsEngineeringPresent))
                                {
                                    isEngineeringPresent = true;
                                    break;
                                }    
                            }
                        }
                        catch (FirmwareUpdateUtilities.Exceptions.ExceptionInvalidVersionNumber) { }
                    }
                }
            }

            return isEngineeringPresent;
        }

        public string MaximumUpgradableVersion
        {
            get
            {
                return maximumUpgradableVersion;
            }
            set
            {
                // PropertyChanged is raised only when the stored value actually changes, and the
                // setter below works the same way.
                if (maximumUpgradableVersion != value)
                {
                    maximumUpgradableVersion = value;
                    OnPropertyChanged("MaximumUpgradableVersion");
                }
            }
        }

        public CanonicalVersionNumber MaximumUpgradableVersionNumberCanonical
        {
            get
            {
                return maximumUpgradableVersionNumberCanonical;
            }
            set
            {
                if (maximumUpgradableVersionNumberCanonical != value)
                {
                    maximumUpgradableVersionNumberCanonical = value;
                    OnPropertyChanged("MaximumUpgradableVersionNumberCanonical");
                }
            }
        }

        public override void SetInstructions(ViewModelFirmwareRecord record)
        {
                // A record disabled for a too-low version gets the too-low message, in its named
                // or unnamed form, including the minimum upgradable version. Every other record
                // gets the initial instructions. For a null record the name passed into the format
                // is null.
                if (record?.IsDisabledByVersionTooLow == true)
                        Instructions = string.IsNullOrEmpty(record.Name) ?
                            string.Format(Resources.ResourceSharedControls.FormatInstructionsUpgradeFirmwareRecordDisabledByVersionTooLowNoControllerName,
                                    record.SelectedVersion, ControllerFamilyName, ControllerFamilyName, record.CurrentVersion,
                                    ViewModelFirmwareRecord.MinimumUpgradableVersion.VersionCanonical) :
                                string.Format(Resources.ResourceSharedControls.FormatInstructionsUpgradeFirmwareRecordDisabledByVersionTooLowWithControllerName,
                                        record.SelectedVersion, ControllerFamilyName, ControllerFamilyName, record.Name, record.CurrentVersion,
                                        ViewModelFirmwareRecord.MinimumUpgradableVersion.VersionCanonical);
                    else
                        Instructions = string.Format(Resources.ResourceSharedControls.FormatInstructionsInitialUpgradeFirmware, ControllerFamilyName, record?.Name);
        }
    }
}
