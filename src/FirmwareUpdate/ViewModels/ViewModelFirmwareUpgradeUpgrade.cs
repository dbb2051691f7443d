using FirmwareUpdateUtilities;
using Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// Upgrade-mode view model that builds the version-to-files map from the controller upgrades
    /// folder and fills VersionsAvailable.
    /// </summary>
    public class ViewModelFirmwareUpgradeUpgrade : ViewModelFirmwareUpgrade
    {
        private CanonicalVersionNumber maximumUpgradableVersionNumberCanonical;

        private string maximumUpgradableVersion;

        private SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles;

        public ViewModelFirmwareUpgradeUpgrade(FirmwareUpgradeManager parent, bool startPollingThread) : this(parent, startPollingThread, string.Empty, 0) { }

        public ViewModelFirmwareUpgradeUpgrade(FirmwareUpgradeManager parent, bool startPollingThread, string scannerName, uint sdh) : base(parent, true, true, startPollingThread)
        {
            // The descending comparer puts the newest version first. The loop below depends on
            // this when it takes the first key as the maximum upgradable version.
            mapVersionsFiles = new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess>(new ControllerVersionInfoComparerDescending());

            DirectoryInfo dirInfoRPlus = new DirectoryInfo(InitialDirectoryControllerUpgrades);
            bool isEngineeringPresent = false;
            foreach (DirectoryInfo di in dirInfoRPlus.EnumerateDirectories())
            {
                try
                {
                    // Each subfolder name is parsed as a version. Folders whose names do not parse
                    // give a null Version and are skipped.
                    ControllerVersionInfoDirectoryNameAdapter cviRPlusAdapter = new ControllerVersionInfoDirectoryNameAdapter(di.Name);
                    if (cviRPlusAdapter.Version != null)
                    {
                        ViewModelFilesToProcess vm_ftp = null;
                        bool isDirToMapVersionsFiles = false;
                        // When two folder names parse to the same version, their files are merged
                        // into the first folder's entry and no second entry is added.
                        if (!mapVersionsFiles.TryGetValue(cviRPlusAdapter.Version, out vm_ftp))
                        {
                            vm_ftp = new ViewModelFilesToProcess(this.LoggingWindow, di.FullName, false);
                            isDirToMapVersionsFiles = true;
                        }
                        foreach (FileInfo fi in di.EnumerateFiles("*.EVRARIA", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                ViewModelFileDescriptor vmfdRPlus = new ViewModelFileDescriptor(LoggingWindow, fi.FullName, false);
                                // Any single engineering EVRARIA file marks the whole scan as
                                // engineering-present.
                                isEngineeringPresent |= vmfdRPlus.IsEngineering;
                                vm_ftp.AddFilePath(vmfdRPlus);
                            }
                            catch (ArgumentException) { }
                        }
                        foreach (FileInfo fi in di.EnumerateFiles("*.RPM", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                vm_ftp.AddFilePath(new ViewModelFileDescriptor(LoggingWindow, fi.FullName, true));
                            }
                            catch (ArgumentException) { }
                        }
                        // A new folder enters the map only when it contains at least one accepted
                        // EVRARIA or RPM file.
                        if ((vm_ftp.Count > 0) & isDirToMapVersionsFiles)
                        {
                            mapVersionsFiles.Add(cviRPlusAdapter.Version, vm_ftp);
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

            foreach (ControllerVersionInfo cvi in mapVersionsFiles.Keys)
            {
                // Only the first key, which is the highest version because of the descending
                // order, sets the maximum. The backing fields are assigned directly, so no
                // property-changed events fire here.
                if (string.IsNullOrEmpty(maximumUpgradableVersion))
                {
                    maximumUpgradableVersionNumberCanonical = cvi.VersionNumberCanonical;
                    maximumUpgradableVersion = cvi.VersionCanonical;
                }
                VersionsAvailable.Add(cvi.VersionCanonical);
            }

            if (startPollingThread)
            {
                this.StartPollingThread();
            } else { // ScanPackMode

                ViewModelFirmwareRecord dr =  this.InstantiateRecord(this, scannerName);
                List<ControllerVersionInfo> versions = parent.GetVersionInfo(dr, sdh, this.ScanPackLock, true);
                this.SetVersionsAndAddToControllerCollection(dr, sdh, versions);

            }
        }

        public override void LocalizeText()
        {
            DialogTitle = Resources.ResourceSharedControls.FirmwareUpgrade;
            ButtonExitText = Resources.ResourceSharedControls.ExitUpgradeMode;
            ButtonUpgradeAllText = Resources.ResourceSharedControls.UpgradeAll;

            // The titles are set before the base call, so base localization runs after the
            // upgrade-specific text is in place.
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
        /// Shows the engineering column when a folder at or above the record's last available
        /// version holds engineering files. Disabled records, or records without versions, always
        /// get false.
        /// </summary>
        protected override bool GetDisplayColumnEngineeringVersionSelected(ViewModelFirmwareRecord dr)
        {
            bool isEngSelected = false;

            if (!dr.IsDisabledByVersion && !dr.IsDisabledByUnavailability)
            {
                SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles = GetMapVersionsFiles();
                if (mapVersionsFiles != null)
                {
                    int i = dr.AvailableVersions.Count - 1;
                    if (i >= 0)
                    {
                        string versionCanonical = dr.AvailableVersions[i];

                        try
                        {

                            // The last entry of AvailableVersions is used as the threshold. A
                            // version string that does not parse leaves the result false.
                            ControllerVersionInfo cviKeyboard = new ControllerVersionInfo(string.Empty, string.Empty, versionCanonical, false);


                            foreach(var kvp in mapVersionsFiles)
                            {
                                if ((kvp.Key >= cviKeyboard) && (kvp.Value.IsEngineeringPresent))
                                {
                                    isEngSelected = true;
                                    break;
                                }    
                            }
                        }
                        catch (FirmwareUpdateUtilities.Exceptions.ExceptionInvalidVersionNumber) { }
                    }
                }
            }

            return isEngSelected;
        }

        public string MaximumUpgradableVersion
        {
            get
            {
                return maximumUpgradableVersion;
            }
            set
            {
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
                // A record that is too old gets instructions naming the minimum upgradable
                // version, with its name where one exists. A null record falls through to the
                // generic instructions.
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
