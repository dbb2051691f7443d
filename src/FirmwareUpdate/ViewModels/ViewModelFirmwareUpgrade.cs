using FirmwareUpdate.EventArguments;
using FirmwareUpdate.Resources;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Extensions;
using FirmwareUpdateUtilities.Interfaces;
using Utilities;
using ScanPackHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using static ScanPackHelper.ScanPackLib;
using static ScanPackHelper.ScanPackUtilities;

namespace FirmwareUpdate.ViewModels
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Abstract base: a derived class decides which instructions to show for a record and how to
    /// create a record for a newly seen name, and may override the polling pass, the
    /// engineering-version test, image loading and the versions-to-files map. Dispose stops the
    /// polling loop and the timer and turns the discovery monitor back on.
    /// </summary>
    public abstract class ViewModelFirmwareUpgrade :
        ViewModelLocalizable,
        INotifyPropertyChanged,
        IDisposable
    {
        /// <summary>
        /// The kind of controller that the texts name, as in "EVRARIA Controller {name}".
        /// </summary>
        public const string ControllerFamilyName = "EVRARIA";

        /// <summary>
        /// Event for when another control has been upgraded
        /// so that whether or not any control has been upgraded
        /// is available.
        /// </summary>
        public event EventHandler<EventArgsControllerRecordAdded> ControllerRecordAdded;
        /// <summary>
        /// Raised from Record_PropertyChanged when a record reports that IsScannerEmulator changed,
        /// on whatever thread the record raised that change; the event args carry the record.
        /// </summary>
        public event EventHandler<EventArgsDataRecordIsScannerEmulatorValueChanged> DataRecordIsScannerEmulatorValueChanged;
        public event EventHandler EvrariaScannerSelected;
        public event EventHandler EvrariaScannerLocked;
        public event EventHandler EvrariaScannerUnLocked;
        /// <summary>
        /// Raised through OnScanPackError; PerformPollingThread raises it with the function name
        /// and return code when the list of sync domain names cannot be read, and then skips the
        /// rest of that pass.
        /// </summary>
        public event EventHandler ScanPackError;

        /// <summary>
        /// Called with the selected record, which may be null, from LocalizeText, from the
        /// SelectedRecord setter and, on the UI thread, when a record's IsDisabledByVersionTooLow
        /// changes. Because the constructor calls LocalizeText, a derived override also runs during
        /// base construction, before the derived constructor body has run.
        /// </summary>
        public abstract void SetInstructions(ViewModelFirmwareRecord record);

        /// <summary>
        /// Used by the polling pass, on the UI thread, to create a record for a sync domain name
        /// that neither list holds yet; the new record is then passed to
        /// SetVersionsAndAddToControllerCollection with a zero handle.
        /// </summary>
        public abstract ViewModelFirmwareRecord InstantiateRecord(ViewModelFirmwareUpgrade parent, string name);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="isUpgradeOrRPMBar"></param>
        /// <param name="isFilterRecordsBasedOnVersion"></param>
        /// <param name="startPollingThread"></param>
        public ViewModelFirmwareUpgrade(
            FirmwareUpgradeManager parent,
            bool isUpgradeOrRPMBar,
            bool isFilterRecordsBasedOnVersion,
            bool startPollingThread) : base(parent)
        {
            // Each outgoing interface address maps to one HttpClient; FetchOutgoingIPAddress adds
            // entries and FetchHttpClient reads them.
            clientDictionary = new ConcurrentDictionary<uint, HttpClient>();
            // Key 0 holds a client with default routing. FetchHttpClient falls back to it when an
            // address has no client of its own, and a failed FetchOutgoingIPAddress returns 0,
            // which selects it too.
            clientDictionary.TryAdd(0u, new HttpClient());

            // The flag is only stored here; the constructor does not start the polling loop, which
            // only StartPollingThread does.
            pollingThreadViewModelFirmwareUpgrade = startPollingThread;
            // The lock object comes from the manager and is also handed to the manager's
            // GetVersionInfo, so every ScanPack call in this class is serialized on that one
            // shared object.
            ScanPackLock = parent.ScanPackLock;
            RunTest();

            this.parent = parent;

            //Mimic some polling until such time as actual polling is strapped in.
            timer = new System.Timers.Timer(1000);
            // Timer_Elapsed then runs on a thread-pool thread once a second until Dispose disposes
            // the timer.
            timer.Elapsed += Timer_Elapsed;
            timer.Start();

            // Stays the generic sans-serif family when no installed family name contains the
            // searched text, or when listing installed fonts throws.
            FontFamily fontFamily = FontFamily.GenericSansSerif;

            try
            {
                InstalledFontCollection fontsCollection = new InstalledFontCollection();
                foreach (FontFamily fontFam in fontsCollection.Families)
                {
                    // A substring test rather than equality, so the first family whose name
                    // includes the text wins, in the order InstalledFontCollection lists the
                    // families.
                    if (fontFam.Name.Contains("Microsoft Sans Serif"))
                    {
                        fontFamily = fontFam;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            // The overall bar counts processed controllers; Record_PropertyChanged feeds it the
            // processed and total counts of visible non-emulator records through Update.
            viewModelProgressBar = new ViewModelProgressBar(
                100,
                1,
                0,
                0,
                ProgressBarStyle.Continuous,
                new ViewModelFontProperties(
                    fontFamily,
                    12.0F,
                    FontStyle.Regular),
                ResourceSharedControls.ProgressBarOverallDone,
                ResourceSharedControls.ProgressBarOverallStartingInitialization,
                ResourceSharedControls.FormatProgressBarOverallDuringProgress,
                null,
                new ViewModelColorGradient(
                    Color.DarkBlue,
                    Color.White,
                    new ViewModelColorGradientShapingFunctionThreshold(0.76),
                    false),
                new ViewModelColorGradient(
                    Color.Yellow,
                    Color.Green,
                    new ViewModelColorGradientShapingFunctionLinear(),
                    false),
                false,
                true);

            // The controller interface can be null, so both the call below and the matching call
            // in Dispose use the null-conditional operator.
            iScanControllers = parent?.GetIScanController();

            // Discovery monitoring is switched off with false while this view model exists;
            // Dispose switches it back on with true.
            iScanControllers?.StartStopEvrariaLaserDiscoveryMonitor(false);

            this.isUpgradeOrRPMBar = isUpgradeOrRPMBar;
            this.isFilterRecordsBasedOnVersion = isFilterRecordsBasedOnVersion;

            // The lists must exist before LocalizeText runs further down, because LocalizeText
            // walks ControllersAll, which concatenates both lists.
            versionsAvailable = new List<string>();
            controllers = new SortableBindingListCollectionFirmwareRecord();
            controllersFiltered = new List<ViewModelFirmwareRecord>();

            displayColumnEngineeringVersionSelected = false;

            // The current and upgrade version columns are shown only in the upgrade or RPM-bar
            // mode. The engineering column starts hidden until Record_PropertyChanged finds a
            // record that qualifies.
            displayColumnCurrentVersion = isUpgradeOrRPMBar;
            displayColumnUpgradeVersion = isUpgradeOrRPMBar;

            isButtonExitEnabled = true;
            // Upgrade All stays disabled until Record_PropertyChanged finds an available record
            // with a known version while the checkbox columns are enabled.
            isButtonUpgradeAllEnabled = false;

            // Fills every header and label text and calls the abstract SetInstructions, so a
            // derived override of either method runs here before its own constructor body.
            LocalizeText();

            // Each image is read from a resource embedded in this assembly; a failed load leaves
            // that array null instead of failing construction.
            imgAvail = ImageToByteArray(
                "AvailableToAnyApp.ico",
                ImageFormat.Icon);
            imgUnAvail = ImageToByteArray(
                "UnAvailable.ico",
                ImageFormat.Icon);
            imgBusy = ImageToByteArray(
                "LockedByAnotherApp.png",
                ImageFormat.Png);
            imgReadyToGo = ImageToByteArray(
                "LockedByThisApp.ico",
                ImageFormat.Icon);
        }

        /// <summary>
        /// Gives each record whose ProgressInformation says work is in progress one
        /// TimerTickOnUIThread call; when no record is in progress nothing is posted to the UI
        /// thread at all.
        /// </summary>
        private void Timer_Elapsed(
            object sender,
            ElapsedEventArgs e)
        {
            // The timer fires on a thread-pool thread. This first scan, of a snapshot as the UI
            // thread may add or move records meanwhile, only decides whether to post work at all;
            // the UI-thread lambda scans again because the collection may have changed in between.
            ViewModelFirmwareRecord result =
                Controllers.ToList().Where(
                    (x) =>
                    x.ProgressInformation.IsInProgress).FirstOrDefault();

            if (result != null)
            {
                BeginInvoke(() =>
                {
                    // Controllers may have become null or empty since the first scan; either case
                    // skips the loop.
                    if ((Controllers?.Count ?? 0) > 0)
                    {
                        foreach (ViewModelFirmwareRecord vm in
                            Controllers.Where(
                                (x) =>
                                x.ProgressInformation.IsInProgress))
                        {
                            vm.ProgressInformation.TimerTickOnUIThread();
                        }
                    }
                });
            }
        }

        public void UpdateGroupBoxText(ViewModelFirmwareRecord selectedRecord)
        {
            // With no selection the null-conditional chains cut off early, so every format
            // argument is null, and the none-selected format ignores them.
            string value = selectedRecord != null ?
                ResourceSharedControls.FormatGroupBoxStatusHeaderNamed :
                ResourceSharedControls.FormatGroupBoxStatusHeaderNoneSelected;

            // The named format shows the name, (address, path version), (current version) and
            // (status); the none-selected format has no placeholder.
            GroupBoxStatusHeader = string.Format(value, selectedRecord?.Name, selectedRecord?.ScannerInfo.m_LaserIpaddress,
                selectedRecord?.ScannerInfo.m_LaserPathVersion, selectedRecord?.CurrentVersion, selectedRecord?.DecodedStatsScanner);
        }

        /// <summary>
        /// Virtual so that a derived view model can localize its own texts. An override that skips
        /// this base call leaves the headers, the instructions and every record's texts
        /// unlocalized.
        /// </summary>
        public virtual void LocalizeText()
        {
            FirmwareUpgradeColumnHeaderName = ResourceSharedControls.FirmwareUpgradeColumnHeaderName;
            FirmwareUpgradeColumnHeaderCurrentVersion =
                ResourceSharedControls.FirmwareUpgradeColumnHeaderCurrentVersion;
            FirmwareUpgradeColumnHeaderAvailableVersions =
                ResourceSharedControls.FirmwareUpgradeColumnHeaderAvailableVersions;
            FirmwareUpgradeColumnHeaderUpgrade = ResourceSharedControls.FirmwareUpgradeColumnHeaderUpgrade;
            FirmwareUpgradeColumnHeaderStatus = ResourceSharedControls.FirmwareUpgradeColumnHeaderStatus;
            FirmwareUpgradeColumnHeaderProgress = ResourceSharedControls.FirmwareUpgradeColumnHeaderProgress;
            FirmwareUpgradeColumnHeaderEngineeringVersionSelected = ResourceSharedControls.FirmwareUpgradeColumnHeaderEngineeringVersionSelected;
            
            // The status header and the instructions depend on the selection, so they are rebuilt
            // here as well as in the SelectedRecord setter.
            UpdateGroupBoxText(SelectedRecord);
            SetInstructions(SelectedRecord);
            GroupBoxProgressHeader = ResourceSharedControls.GroupBoxProgressHeader;
            CheckBoxAllowDowngradingText = ResourceSharedControls.CheckBoxAllowDowngradingText;
            GroupBoxInstructionsHeader = ResourceSharedControls.GroupBoxInstructionsHeader;
            GroupBoxControllersHeader = ResourceSharedControls.GroupBoxControllersHeader;
            GroupBoxFilterByNameHeader = ResourceSharedControls.GroupBoxFilterByNameHeader;
            LabelFilterByName = ResourceSharedControls.LabelFilterByName;

            // SW-4014: All controllers both visible and otherwise as well as the SelectedRecord
            // are ViewModelFirmwareRecords; thus their Texts must be localized both at 
            // construction and when the Culture changes.
            foreach (ViewModelFirmwareRecord viewModelFirmwareRecord in ControllersAll)
            {
                viewModelFirmwareRecord.LocalizeText();
            }
        }

        /// <summary>
        /// A culture change reruns the whole localization, including the texts of every record in
        /// both lists.
        /// </summary>
        public override void OnCultureChanged(
            object sender,
            EventArgsCultureChanged e)
        {
            LocalizeText();
        }

        /// <summary>
        /// Gets the initial directory to use
        /// when searching for a controller upgrade file.
        /// </summary>
        protected string InitialDirectoryControllerUpgrades
        {
            get
            {
                // When SPK_DATA_DIR is not set, GetEnvironmentVariable returns null and the
                // concatenation treats it as empty, so the base becomes a lone backslash, the root
                // of the current drive.
                string dirSPKDATADIR = Environment.GetEnvironmentVariable("SPK_DATA_DIR") + @"\";
                string dirControllerUpgrades = dirSPKDATADIR + @"ControllerUpgrades";

                // Example: with SPK_DATA_DIR set to X:\data, the getter returns
                // X:\data\ControllerUpgrades when that folder exists and X:\data\ otherwise.
                return Directory.Exists(dirControllerUpgrades) ?
                    dirControllerUpgrades : dirSPKDATADIR;
            }
        }

        /// <summary>
        /// Upgrade all available controllers.
        /// </summary>
        public void UpgradeAll()
        {
            // Backups run one controller at a time. The first one that returns an exception stops
            // the loop, the controllers after it are not backed up, and no upgrade starts.
            bool backupOk = true;
            // The query is deferred, so each foreach below reads controllers again and re-tests
            // IsAvailable at that moment instead of using a fixed list; null entries are skipped.
            IEnumerable<ViewModelFirmwareRecord> availableFirmwareRecords = controllers.Where((x) => x != null && x.IsAvailable);

            foreach (ViewModelFirmwareRecord firmwareRecord in availableFirmwareRecords)
            {
                // Every available record is marked and its progress bar started before any backup
                // begins, so all of these rows show activity while the backups run in sequence.
                firmwareRecord.SetIsAvailableProxy();
                firmwareRecord.StartProgressBar();
            }

            foreach (ViewModelFirmwareRecord firmwareRecord in availableFirmwareRecords)
            {
                // The lock is taken per record, so polling calls can run between two backups, but
                // none of them can take the lock while a backup holds it.
                lock (ScanPackLock)
                {
                    Exception result = firmwareRecord.Backup();

                    if (result != null)
                    {
                        backupOk = false;
                        break;
                    }
                }
            }

            if (!backupOk)
            {
                // After a failed backup, the progress bar of every visible record is stopped, not
                // only the bars started above.
                foreach (ViewModelFirmwareRecord vm in  Controllers)
                {
                    vm.StopProgressBar(false);
                }
            }
            else
            {
                // After all backups succeed, every visible record receives ButtonClicked, and each
                // record decides what to do with it.
                foreach (ViewModelFirmwareRecord vm in Controllers)
                {
                    vm.ButtonClicked();
                }
            }
        }

        /// <summary>
        /// Property providing an iterable over controllers all.
        /// </summary>
        public IEnumerable<ViewModelFirmwareRecord> ControllersAll => controllersFiltered.Concat(controllers);

        /// <summary>
        /// Like the other bindable properties here, the setter raises PropertyChanged only when the
        /// value differs (by reference for objects), so assigning the same instance notifies
        /// nobody.
        /// </summary>
        public ViewModelProgressBar ViewModelProgressBar
        {
            get
            {
                return viewModelProgressBar;
            }
            set
            {
                if (viewModelProgressBar != value)
                {
                    viewModelProgressBar = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Holds the constructor's startPollingThread argument; setting it notifies listeners but
        /// does not start or stop the polling loop.
        /// </summary>
        public bool PollingThreadViewModelFirmwareUpgrade
        {
            get => pollingThreadViewModelFirmwareUpgrade;
            set
            {
                if (pollingThreadViewModelFirmwareUpgrade != value)
                {
                    pollingThreadViewModelFirmwareUpgrade = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Outside code can read the mode but cannot change it, since the setter is private; the
        /// constructor writes the field directly.
        /// </summary>
        public bool IsUpgradeOrRPMBar
        {
            get => isUpgradeOrRPMBar;
            private set
            {
                if (isUpgradeOrRPMBar != value)
                {
                    isUpgradeOrRPMBar = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Records hidden by the name filter or moved out as scanner emulators; together with
        /// Controllers they make up ControllersAll.
        /// </summary>
        protected List<ViewModelFirmwareRecord> ControllersFiltered
        {
            get => controllersFiltered;

            set
            {
                if (controllersFiltered != value)
                {
                    controllersFiltered = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// These constants are the names that AllowDowngrading and IsCheckBoxColumnsEnabled pass to
        /// OnPropertyChanged, and they match the property names.
        /// </summary>
        public const string AllowDowngradingFieldName = "AllowDowngrading";

        public const string IsCheckBoxColumnsEnabledFieldName = @"IsCheckBoxColumnsEnabled";

        private bool isCheckBoxColumnsEnabled;
        /// <summary>
        /// Record_PropertyChanged enables it only when no visible non-emulator record is in
        /// progress and every such record has been processed; Upgrade All also depends on it.
        /// </summary>
        public bool IsCheckBoxColumnsEnabled
        {
            get => isCheckBoxColumnsEnabled;
            set
            {
                if (isCheckBoxColumnsEnabled != value)
                {
                    isCheckBoxColumnsEnabled = value;
                    OnPropertyChanged(IsCheckBoxColumnsEnabledFieldName);
                }
            }
        }

        public const string IsAtLeastOneJobInProgressFieldName = @"IsAtLeastOneJobInProgress";

        private bool isAtLeastOneJobInProgress;
        /// <summary>
        /// True while any visible non-emulator record reports work in progress, as counted in
        /// Record_PropertyChanged.
        /// </summary>
        public bool IsAtLeastOneJobInProgress
        {
            get => isAtLeastOneJobInProgress;
            set
            {
                if (isAtLeastOneJobInProgress != value)
                {
                    isAtLeastOneJobInProgress = value;
                    OnPropertyChanged(IsAtLeastOneJobInProgressFieldName);
                }
            }
        }

        SortableBindingListCollection<ViewModelFirmwareRecord> controllers;
        /// <summary>
        /// The visible records. SetVersionsAndAddToControllerCollection adds and removes entries
        /// here inside Invoke, and the FilterByNameText setter moves records between this list and
        /// ControllersFiltered.
        /// </summary>
        public SortableBindingListCollection<ViewModelFirmwareRecord> Controllers
        {
            get => controllers;
            set
            {
                if (controllers != value)
                {
                    controllers = value;
                    OnPropertyChanged();
                }
            }
        }

        IList<string> versionsAvailable;
        public IList<string> VersionsAvailable
        {
            get => versionsAvailable;
            set
            {
                if (versionsAvailable != value)
                {
                    versionsAvailable = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool displayColumnEngineeringVersionSelected;
        /// <summary>
        /// Turned on once Record_PropertyChanged finds a valid record that
        /// GetDisplayColumnEngineeringVersionSelected accepts. With the base test, which accepts
        /// none, it is set back to false whenever at least one valid record exists.
        /// </summary>
        public bool DisplayColumnEngineeringVersionSelected
        {
            get => displayColumnEngineeringVersionSelected;
            set
            {
                if (displayColumnEngineeringVersionSelected != value)
                {
                    displayColumnEngineeringVersionSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool displayColumnCurrentVersion;
        public bool DisplayColumnCurrentVersion
        {
            get => displayColumnCurrentVersion;
            set
            {
                if (displayColumnCurrentVersion != value)
                {
                    displayColumnCurrentVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool displayColumnUpgradeVersion;
        public bool DisplayColumnUpgradeVersion
        {
            get => displayColumnUpgradeVersion;
            set
            {
                if (displayColumnUpgradeVersion != value)
                {
                    displayColumnUpgradeVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        private string dialogTitle;
        public string DialogTitle
        {
            get => dialogTitle;
            set
            {
                if (dialogTitle != value)
                {
                    dialogTitle = value;
                    OnPropertyChanged();
                }
            }
        }
        private string checkBoxAllowDowngradingText;
        private string groupBoxControllersHeader;
        private string groupBoxInstructionsHeader;
        private string labelFilterByName;
        private string groupBoxStatusHeader;
        private string groupBoxProgressHeader;
        private string groupBoxFilterByNameHeader;

        private string instructions;
        private bool isButtonExitEnabled;
        private bool isButtonUpgradeAllEnabled;
        private string buttonExitText;
        private string buttonUpgradeAllText;

        /// <summary>
        /// Record_PropertyChanged clears it while any visible non-emulator record is in progress
        /// and sets it again once none is.
        /// </summary>
        public bool IsButtonExitEnabled
        {
            get => isButtonExitEnabled;
            set
            {
                if (isButtonExitEnabled != value)
                {
                    isButtonExitEnabled = value;
                    OnPropertyChanged(nameof(IsButtonExitEnabled));
                }
            }
        }

        /// <summary>
        /// Record_PropertyChanged enables it only when some record is available with a known
        /// current version and the checkbox columns are enabled in the same recount.
        /// </summary>
        public bool IsButtonUpgradeAllEnabled
        {
            get => isButtonUpgradeAllEnabled;
            set
            {
                if (isButtonUpgradeAllEnabled != value)
                {
                    isButtonUpgradeAllEnabled = value;
                    OnPropertyChanged(nameof(IsButtonUpgradeAllEnabled));
                }
            }
        }

        public string ButtonExitText
        {
            get => buttonExitText;
            set
            {
                if (buttonExitText != value)
                {
                    buttonExitText = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ButtonUpgradeAllText
        {
            get => buttonUpgradeAllText;
            set
            {
                if (buttonUpgradeAllText != value)
                {
                    buttonUpgradeAllText = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderName
        {
            get => firmwareUpgradeColumnHeaderName;

            set
            {
                if (firmwareUpgradeColumnHeaderName != value)
                {
                    firmwareUpgradeColumnHeaderName = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GroupBoxInstructionsHeader
        {
            get => groupBoxInstructionsHeader;

            set
            {
                if (groupBoxInstructionsHeader != value)
                {
                    groupBoxInstructionsHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string CheckBoxAllowDowngradingText
        {
            get => checkBoxAllowDowngradingText;
            set
            {
                if (checkBoxAllowDowngradingText != value)
                {
                    checkBoxAllowDowngradingText = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GroupBoxControllersHeader
        {
            get => groupBoxControllersHeader;

            set
            {
                if (groupBoxControllersHeader != value)
                {
                    groupBoxControllersHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string LabelFilterByName
        {
            get => labelFilterByName;

            set
            {
                if (labelFilterByName != value)
                {
                    labelFilterByName = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GroupBoxFilterByNameHeader
        {
            get => groupBoxFilterByNameHeader;

            set
            {
                if (groupBoxFilterByNameHeader != value)
                {
                    groupBoxFilterByNameHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GroupBoxProgressHeader
        {
            get => groupBoxProgressHeader;

            set
            {
                if (groupBoxProgressHeader != value)
                {
                    groupBoxProgressHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string GroupBoxStatusHeader
        {
            get => groupBoxStatusHeader;
            set
            {
                if (groupBoxStatusHeader != value)
                {
                    groupBoxStatusHeader = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderCurrentVersion
        {
            get => firmwareUpgradeColumnHeaderCurrentVersion;
            set
            {
                if (firmwareUpgradeColumnHeaderCurrentVersion != value)
                {
                    firmwareUpgradeColumnHeaderCurrentVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderAvailableVersions
        {
            get => firmwareUpgradeColumnHeaderAvailableVersions;
            set
            {
                if (firmwareUpgradeColumnHeaderAvailableVersions != value)
                {
                    firmwareUpgradeColumnHeaderAvailableVersions = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderUpgrade
        {
            get => firmwareUpgradeColumnHeaderUpgrade;
            set
            {
                if (firmwareUpgradeColumnHeaderUpgrade != value)
                {
                    firmwareUpgradeColumnHeaderUpgrade = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderStatus
        {
            get => firmwareUpgradeColumnHeaderStatus;
            set
            {
                if (firmwareUpgradeColumnHeaderStatus != value)
                {
                    firmwareUpgradeColumnHeaderStatus = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderProgress
        {
            get => firmwareUpgradeColumnHeaderProgress;
            set
            {
                if (firmwareUpgradeColumnHeaderProgress != value)
                {
                    firmwareUpgradeColumnHeaderProgress = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FirmwareUpgradeColumnHeaderEngineeringVersionSelected
        {
            get => firmwareUpgradeColumnHeaderEngineeringVersionSelected;
            set
            {
                if (firmwareUpgradeColumnHeaderEngineeringVersionSelected != value)
                {
                    firmwareUpgradeColumnHeaderEngineeringVersionSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        string filterByNameText;
        public string FilterByNameText
        {
            get => filterByNameText;
            set
            {
                if (filterByNameText != value)
                {
                    // A new text need not contain the old one or be part of it (ctrl-a becomes
                    // ctrl-b), so it can hide records and bring others back: both lists are
                    // scanned.
                    filterByNameText = value;

                    OnPropertyChanged();

                    try
                    {
                        // Visibility is decided for every record in both lists before any record
                        // moves, so the two move passes below only read IsVisible.
                        foreach (ViewModelFirmwareRecord viewModelFirmwareRecord in ControllersAll)
                        {
                            viewModelFirmwareRecord.SetVisibility(
                                filterByNameText,
                                ResourceSharedControls.Culture);
                        }

                        // Records are collected first and moved afterwards, because changing a
                        // list while a foreach walks it throws.
                        var recordsToRemove = new List<ViewModelFirmwareRecord>();
                        bool atLeastOneRecordToMove = false;

                        // Records that no longer match are filtered out.

                        foreach (ViewModelFirmwareRecord firmwareRecord in controllers)
                        {
                            if (!firmwareRecord.IsVisible)
                            {
                                // This one should be "filtered" out.
                                recordsToRemove.Add(firmwareRecord);
                                atLeastOneRecordToMove = true;
                            }
                        }

                        if (atLeastOneRecordToMove)
                        {
                            foreach (ViewModelFirmwareRecord firmwareRecordSlated in recordsToRemove)
                            {
                                controllers.Remove(firmwareRecordSlated);
                                controllersFiltered.Add(firmwareRecordSlated);
                            }
                        }

                        // Records that match again are put back.
                        recordsToRemove.Clear();
                        atLeastOneRecordToMove = false;

                        foreach (ViewModelFirmwareRecord firmwareRecord in controllersFiltered)
                        {
                            if (firmwareRecord.IsVisible)
                            {
                                // This one should be put "back" in visible category.
                                recordsToRemove.Add(firmwareRecord);
                                atLeastOneRecordToMove = true;
                            }
                        }

                        if (atLeastOneRecordToMove)
                        {
                            foreach (ViewModelFirmwareRecord firmwareRecordSlated in recordsToRemove)
                            {
                                controllersFiltered.Remove(firmwareRecordSlated);
                                controllers.Add(firmwareRecordSlated);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure is only traced; records moved before it stay where they are
                        // until the next change of the filter text.
                        Trace.WriteLine(string.Format("Exception caught whilst filtering: {0}", exc));
                    }
                }
            }
        }

        public string Instructions
        {
            get => instructions;

            set
            {
                if (instructions != value)
                {
                    instructions = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mechanism to stop the polling thread.
        /// </summary>
        protected void StopPollingThread()
        {
            // The event stays signaled, so the loop ends at its next check, whether it is waiting
            // out the interval or stepping through records in PerformPollingThread. This call does
            // not wait for the loop to end.
            eventExitPollingThread.Set();
        }

        protected void StartPollingThread()
        {
            // The flag keeps a second loop from starting while one runs; the finally block clears
            // it when the loop exits, including when it throws.
            if (!pollingThreadIsRunning)
            {
				pollingThreadIsRunning = true;
				// Reset before the task starts; otherwise a stop signal left from an earlier run
				// would end the new loop at once.
				eventExitPollingThread.Reset();

				Task.Run(() =>
                {
                    // In case the thread function throws,
                    // then pollingThreadIsRunning must be false.
                    try
                    {
                        // Loop until StopPollingThread has been invoked.
                        while (!eventExitPollingThread.WaitOne(0))
                        {
                            try
                            {
                                // Exceptions from a pass are swallowed, so one failing pass does
                                // not end polling.
                                PerformPollingThread();
                            }
                            catch (Exception)
                            {
                            }

                            // Wait for the interval or until
                            // StopPollingThread has been invoked.
                            eventExitPollingThread.WaitOne(pollingInterval);
                        }
                    }
                    finally
                    {
						pollingThreadIsRunning = false;
					}
                });
            }
        }

        /// <summary>
        /// One polling pass: discover new names, then refresh the status, versions and lock state
        /// of every known record. It runs on the polling task, so record creation and list changes
        /// go to the UI thread through Invoke, while status properties are set on the records
        /// directly from this thread.
        /// </summary>
        protected virtual void PerformPollingThread()
        {
            try
            {
                SPK_RC rc;
                SyncDomainNamesBag syncDomainNames = new SyncDomainNamesBag();

                // At most 256 names are requested per pass; n_controllers_found receives how many
                // came back.
                const uint max_controllers_managed_harness = 256;
                uint n_controllers_found = 0;

                // The lock covers only the name query; each later ScanPack call takes it again, so
                // other holders of the lock can run between calls.
                lock (ScanPackLock)
                {
                    rc =
                        (SPK_RC)ScanPackLib.spk_get_sync_domain_names(
                            ref syncDomainNames,
                            max_controllers_managed_harness,
                            ref n_controllers_found);

                    if (rc != SPK_RC.SPK_RC_OK)
                    {
                        this.OnScanPackError(
                            new EvrariaScannerScanPackErrorEventArgs(
                                "spk_get_sync_domain_names",
                                (uint)rc));

                        // On failure the error event fires and the whole pass, including the
                        // status refresh of known records, is skipped until the next interval;
                        // leaving the lock block releases the lock.
                        return;
                    }
                }

                for (int i = 0; i < n_controllers_found; i++)
                {
                    // The exit event is checked before each name, so a stop takes effect within
                    // one step.
                    if (eventExitPollingThread.WaitOne(0))
                    {
                        break;
                    }

                    // A scanner has appeared.
                    string scannerName = syncDomainNames.sdn[i].name;

                    // Matching is by exact, case-sensitive name across both lists, so a record
                    // hidden by the filter is not created a second time.
                    ViewModelFirmwareRecord record =
                        ControllersAll.Where(
                            (x) => x.Name == scannerName)
                            .FirstOrDefault();

                    if (record == null)
                    {
                        // Creation and insertion happen on the UI thread. The zero handle skips
                        // the address and info queries, and the status loop below fills those in
                        // once the record is in a list.
                        Invoke(() =>
                        {
                            SetVersionsAndAddToControllerCollection(InstantiateRecord(this, scannerName), 0u, null);
                        });
                    }
                }

                // ToList takes a snapshot, because the UI thread may add or move records while
                // this loop runs.
                foreach (ViewModelFirmwareRecord record in ControllersAll.ToList<ViewModelFirmwareRecord>())
                {
                    if (eventExitPollingThread.WaitOne(0))
                    {
                        break;
                    }

                    UInt32 stat = 0;
                    lock (ScanPackLock)
                    {
                        // CheckScanner fills stat with a status word for the name; decode reads
                        // bits 16 and 17 of it, and the tests below read bits 0 and 3.
                        ScanPackLib.CheckScanner(record.Name, ref stat);
                    }

                    record.StatScanner = stat;
                    EvrariaLaserLANConnectionStatus decodedStatus = decode(stat);

                    // Example: stat 0x10009 has bits 0, 3 and 16 set, so decode gives AVAILABLE,
                    // bit 0 selects this branch, and bit 3 then overrides the status to READY.
                    // With stat 0x20000, bit 0 is clear, the else branch runs and BUSY from decode
                    // stays.
                    if ((stat & 1u) != 0u)
                    {
                        uint sdh = 0u;
                        bool syncDomainFound = false;

                        lock (ScanPackLock)
                        {
                            rc = (SPK_RC)ScanPackLib.spk_get_sync_domain(record.Name, ref sdh);
                        }

                        if (rc == SPK_RC.SPK_RC_OK)
                        {
                            syncDomainFound = true;

                            // GetVersionInfo receives the record, the handle and the lock. A null
                            // result flags the record but still lets the handle, outgoing address
                            // and sync domain info be stored.
                            List<ControllerVersionInfo> framework_and_master_version = parent.GetVersionInfo(record, sdh, ScanPackLock, true);
                            if (framework_and_master_version == null)
                            {
                                record.SyncDomainFoundButVersionInfoNotFound = true;
                            }

                            SetVersionsAndAddToControllerCollection(record, sdh, framework_and_master_version);
                        }
                        else
                        {
                            record.SyncDomainNotFound = true;
                        }

                        // With bit 3 set the lock owner is not queried and READY replaces whatever
                        // decode returned.
                        if ((stat & 8u) != 0u)
                        {
                            decodedStatus = EvrariaLaserLANConnectionStatus.READY;
                        }
                        else if (syncDomainFound)
                        {
                            MessageBag lockOwner = new MessageBag();

                            lock (ScanPackLock)
                            {
                                // Only the exact text "System Not Locked" counts as free, and any
                                // other owner text means BUSY. A failed call, or a sync domain
                                // that was not found, keeps the result from decode.
                                rc = (SPK_RC)ScanPackLib.spk_get_lock_owner(sdh, ref lockOwner, 1024u);
                            }

                            if (rc == SPK_RC.SPK_RC_OK)
                            {
                                decodedStatus = lockOwner.Message == "System Not Locked" ?
                                    EvrariaLaserLANConnectionStatus.AVAILABLE :
                                    EvrariaLaserLANConnectionStatus.BUSY;
                            }
                        }
                    }
                    else
                    {
                        // The same lookup as above for records whose bit 0 is clear, but the
                        // status stays as decode gave it and no lock owner is queried.
                        uint sdh = 0u;

                        lock (ScanPackLock)
                        {
                            rc = (SPK_RC)ScanPackLib.spk_get_sync_domain(record.Name, ref sdh);
                        }

                        if (rc == SPK_RC.SPK_RC_OK)
                        {
                            List<ControllerVersionInfo> framework_and_master_version = parent.GetVersionInfo(record, sdh, ScanPackLock, true);
                            if (framework_and_master_version == null)
                            {
                                record.SyncDomainFoundButVersionInfoNotFound = true;
                            }

                            SetVersionsAndAddToControllerCollection(record, sdh, framework_and_master_version);
                        }
                        else
                        {
                            record.SyncDomainNotFound = true;
                        }
                    }

                    // Set after any version info has been stored; Record_PropertyChanged treats a
                    // change of RecordProcessed as a reason to recount processed records for the
                    // progress bar.
                    record.RecordProcessed = true;
                    record.StatScanner = stat;
                    record.DecodedStatsScanner = decodedStatus;
                }
            }
            catch (ObjectDisposedException)
            { }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Values produced by decode and by the lock-owner check in the polling pass; each record
        /// keeps one as DecodedStatsScanner, and the status header shows it.
        /// </summary>
        public enum EvrariaLaserLANConnectionStatus
        {
            /// <summary>
            /// This LASER is unreachable via a LAN connection
            /// </summary>
            UNAVAILABLE = 0,

            /// <summary>
            /// This LASER is reachable via a LAN connection
            /// </summary>
            AVAILABLE = 1,

            /// <summary>
            /// Some other remote IP Host is locking this LASER
            /// </summary>
            BUSY = 2,

            /// <summary>
            /// IP Laser is ready to operate
            /// </summary>
            READY = 3
        }

        /// <summary>
        /// Each of these raisers invokes its event with this view model as sender; with no
        /// subscribers the event is null and nothing happens.
        /// </summary>
        protected virtual void OnEvrariaScannerLocked(EvrariaScannerLockedEventArgs e)
        {
            EvrariaScannerLocked?.Invoke(this, e);
        }

        protected virtual void OnEvrariaScannerUnLocked(EvrariaScannerUnLockedEventArgs e)
        {
            EvrariaScannerUnLocked?.Invoke(this, e);
        }

        protected virtual void OnEvrariaScannerSelected(EvrariaScannerSelectedEventArgs e)
        {
            EvrariaScannerSelected?.Invoke(this, e);
        }

        protected virtual void OnScanPackError(EvrariaScannerScanPackErrorEventArgs e)
        {
            ScanPackError?.Invoke(this, e);
        }

        string ScanPackFailedMessage(SPK_RC rc)
        {
            return string.Format("ScanPack failed with error code: {0}", rc);
        }

        /// <summary>
        /// The retry limit and delay are handed to ScanPackUtilities.RetryScanPack for the sync
        /// domain info and outgoing address queries; pollingInterval is the wait in milliseconds
        /// between polling passes.
        /// </summary>
        const int scanPackRetriesMax = 5;
        const int scanPackRetryDelayMs = 100;
        const int pollingInterval = 1000;

        private bool isDisposed;

        /// <summary>
        /// Every ScanPackLib call in this class, and each backup in UpgradeAll, runs inside a lock
        /// on this object.
        /// </summary>
        public object ScanPackLock { get; private set; }

        /// <summary>
        /// Returns whatever the manager supplied at construction, which may be null.
        /// </summary>
        public IScanControllers GetIScanControllers()
        {
            return iScanControllers;
        }

        /// <summary>
        /// The host's logging window; null when the logging form is none.
        /// </summary>
        public ILoggingWindow LoggingWindow => parent?.LoggingForm as ILoggingWindow;

        /// <summary>
        /// Manual reset: once StopPollingThread sets it, it stays set, so every WaitOne(0) check in
        /// the loop and in the pass sees it until StartPollingThread resets it.
        /// </summary>
        ManualResetEvent eventExitPollingThread = new ManualResetEvent(false);

        private string scannerNameSelected = string.Empty;
        public string ScannerNameSelected
        {
            get => scannerNameSelected;

            set
            {
                if (scannerNameSelected != value)
                {
                    scannerNameSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool scannerLocked = false;

        public bool ScannerLocked
		{
            get => scannerLocked;

            set
            {
                if (scannerLocked != value)
                {
                    scannerLocked = value;
                    OnPropertyChanged();
                }
            }
        }

        private string scannerNameLocked = string.Empty;

        public string ScannerNameLocked
        {
            get => scannerNameLocked;

            set
            {
                if (scannerNameLocked != value)
                {
                    scannerNameLocked = value;
                    OnPropertyChanged();
                }
            }
        }

        public enum DiscoverMsgType
        {
            Info,
            Warning,
            Fatal
        }

        bool allowDowngrading = false;

        public bool AllowDowngrading
        {
            get => allowDowngrading;
            set
            {
                if (allowDowngrading != value)
                {
                    allowDowngrading = value;
                    OnPropertyChanged(AllowDowngradingFieldName);
                }
            }
        }

        bool isControlBox = false;

        public bool IsControlBox
        {
            get => isControlBox;

            set
            {
                if (isControlBox != value)
                {
                    isControlBox = value;
                    OnPropertyChanged();
                }
            }
        }
        ViewModelFirmwareRecord selectedRecord;
        /// <summary>
        /// Unlike the other properties, this setter raises no PropertyChanged; it rebuilds the
        /// status header and instructions for the new record, which may be null.
        /// </summary>
        public ViewModelFirmwareRecord SelectedRecord
        {
            get => selectedRecord;

            set
            {
                if (selectedRecord != value)
                {
                    selectedRecord = value;

                    UpdateGroupBoxText(selectedRecord);
                    SetInstructions(selectedRecord);
                }
            }
        }

        /// <summary>
        /// Image bytes loaded at construction; each one is null if its resource could not be read.
        /// </summary>
        public byte[] ImgAvail => imgAvail;

        public byte[] ImgUnAvail => imgUnAvail;

        public byte[] ImgBusy => imgBusy;

        public byte[] ImgReadyToGo => imgReadyToGo;

        ViewModelProgressBar viewModelProgressBar;

        ConcurrentDictionary<uint, HttpClient> clientDictionary;
        List<ViewModelFirmwareRecord> controllersFiltered;

        public Dictionary<uint, string> Flags = new Dictionary<uint, string>
        {
            { 0u,  "SYNC_DOMAIN" },
            { 1u,  "MESSAGE_SOCKET" },
            { 2u,  "STATUS_SOCKET" },
            { 3u,  "COMMAND_SOCKET" },
            { 4u,  "STATUS_THREAD" },
            { 5u,  "COMMAND_THREAD" },
            { 6u,  "OUTPUT_PENDING" },
            { 7u,  "DYING/ZOMBIE" },
            { 8u,  "SPK_UNLOCKED" },
            { 9u,  "SPK_LOCKED" },
            { 12u, "LIB_REGISTERED" },
            { 13u, "LIB_INITIALIZED" },
            { 14u, "LIB_CAL_LOADED" },
            { 15u, "LIB_OFFLINE" },
            { 16u, "NET_UNLOCKED" },
            { 17u, "NET_LOCKED" },
        };

        bool isUpgradeOrRPMBar;
        private string firmwareUpgradeColumnHeaderName;
        private string firmwareUpgradeColumnHeaderCurrentVersion;
        private string firmwareUpgradeColumnHeaderAvailableVersions;
        private string firmwareUpgradeColumnHeaderUpgrade;
        private string firmwareUpgradeColumnHeaderStatus;
        private string firmwareUpgradeColumnHeaderProgress;
        private string firmwareUpgradeColumnHeaderEngineeringVersionSelected;

        FirmwareUpgradeManager parent;
        bool isFilterRecordsBasedOnVersion;
        IScanControllers iScanControllers;

        byte[] imgAvail = null;
        byte[] imgUnAvail = null;
        byte[] imgBusy = null;
        byte[] imgReadyToGo = null;

        private bool pollingThreadIsRunning = false;
        private bool pollingThreadViewModelFirmwareUpgrade = false;
        private System.Timers.Timer timer;

        /// <summary>
        /// Return false to prevent the record for a given controller
        /// from being always added to the Controllers collection.
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetDisplayColumnEngineeringVersionSelected(ViewModelFirmwareRecord record)
        {
            // The base test accepts no record, so only an override can turn
            // DisplayColumnEngineeringVersionSelected on.
            return false;
        }

        /// <summary>
        /// Stores the handle, outgoing address, version info and sync domain info on a record,
        /// places a new record in Controllers or ControllersFiltered on the UI thread, and keeps
        /// scanner emulators out of Controllers. It is called from the polling task and, for new
        /// names, from inside an Invoke.
        /// </summary>
        protected void SetVersionsAndAddToControllerCollection(
            ViewModelFirmwareRecord record,
            uint sdh,
            List<ControllerVersionInfo> versionInfo)
        {
            // A zero handle means no sync domain is known yet, so the outgoing address and info
            // queries are skipped and the record keeps its earlier values.
            if (sdh != 0u)
            {
                record.OutgoingIPAddress = FetchOutgoingIPAddress(sdh);
            }

            // Null version info leaves whatever the record already holds.
            if (versionInfo != null)
            {
                record.ControllerVersionInfo = versionInfo;
            }

            // The handle is stored even when it is zero.
            record.Sdh = sdh;

            if (sdh != 0u)
            {
                SyncDomainInformation scannerInfo = new SyncDomainInformation();
                // The lock is taken inside the lambda, so it is held only for each attempt's call.
                // If every attempt fails, ScannerInfo keeps its earlier value.
                SPK_RC rc =
                    ScanPackUtilities.RetryScanPack(
                        () =>
                        {
                            lock (ScanPackLock)
                            {
                                return (SPK_RC)ScanPackLib.spk_get_sync_domain_info(sdh, ref scannerInfo);
                            }
                        }, scanPackRetriesMax, scanPackRetryDelayMs);

                if (SPK_RC.SPK_RC_OK == rc)
                {
                    record.ScannerInfo = scannerInfo;
                }
            }

            // IsInControllersCollection keeps a record from being added, and its PropertyChanged
            // handler from being subscribed, more than once across polling passes.
            if (!record.IsInControllersCollection)
            {
                Invoke(() =>
                {
                    // SetVisibility applies the current filter text; a true result puts the record
                    // in Controllers, and a false result puts it in ControllersFiltered.
                    if (record.SetVisibility(FilterByNameText, ResourceSharedControls.Culture))
                    {
                        Controllers.Add(record);
                    }
                    else
                    {
                        ControllersFiltered.Add(record);
                    }

                    record.IsInControllersCollection = true;
                    record.PropertyChanged += Record_PropertyChanged;
                    // Raised after the record is in a list and subscribed, so handlers already
                    // find it in ControllersAll.
                    FireControllerRecordAdded(record);
                });
            }

            if (record.IsInControllersCollection)
            {
                // Runs on every call, not only for new records. Each emulator found in Controllers
                // is removed on the UI thread and added to ControllersFiltered, but only when no
                // record with the same name, compared ignoring case, is already there.
                List<ViewModelFirmwareRecord> emulators = Controllers.Where((x) => x.IsScannerEmulator).ToList();
                if (emulators.Count > 0)
                {
                    Invoke(() =>
                    {
                        foreach (ViewModelFirmwareRecord emulator in emulators)
                        {
                            Controllers.Remove(emulator);
                            if (ControllersFiltered.Where(
                                (x) => string.Compare(
                                    x.Name,
                                    emulator.Name,
                                    StringComparison.OrdinalIgnoreCase) == 0)
                                    .FirstOrDefault() == null)
                            {
                                ControllersFiltered.Add(emulator);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles PropertyChanged for every record that SetVersionsAndAddToControllerCollection
        /// has added. An IsScannerEmulator change is only forwarded. Changes to the listed
        /// properties trigger a recount over the visible records, done on the thread that raised
        /// the change, which sets the progress bar and the checkbox, Upgrade All and Exit states.
        /// </summary>
        private void Record_PropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            bool isAvailableVersionsFieldName =
                ViewModelFirmwareRecord.AvailableVersionsFieldName.Equals(e.PropertyName);

            bool isDisabledField =
                "IsDisabledByUnavailability".Equals(e.PropertyName);

            if ("IsScannerEmulator".Equals(e.PropertyName))
            {
                DataRecordIsScannerEmulatorValueChanged?.Invoke(
                    this,
                    new EventArgsDataRecordIsScannerEmulatorValueChanged(sender as ViewModelFirmwareRecord));

                return;
            }

            bool isDisabledByVersionTooLowFieldName =
                "IsDisabledByVersionTooLow".Equals(e.PropertyName);

            if ("IsControllerSelectedForUpgrade".Equals(e.PropertyName) ||
                "IsUpgradeCheckBoxEnabled".Equals(e.PropertyName) ||
                "CurrentVersion".Equals(e.PropertyName) ||
                "RecordProcessed".Equals(e.PropertyName) ||
                isAvailableVersionsFieldName ||
                isDisabledField ||
                isDisabledByVersionTooLowFieldName ||
                "SyncDomainNotFound".Equals(e.PropertyName) ||
                "SyncDomainFoundButVersionInfoNotFound".Equals(e.PropertyName) ||
                "ControllerVersionInfo".Equals(e.PropertyName) ||
                ViewModelFirmwareRecord.ScannerInfoFieldName.Equals(e.PropertyName) ||
                "ProgressInformationIsInProgress".Equals(e.PropertyName))
            {
                // Refreshes the instructions for the current selection on the UI thread, whichever
                // record raised the change.
                if (isDisabledByVersionTooLowFieldName)
                {
                    Invoke(() => { SetInstructions(SelectedRecord); });
                }

                if (isAvailableVersionsFieldName || isDisabledField)
                {
                    Invoke(() =>
                    {
                        // A record counts as valid only when it has version info, no disabling
                        // reason and is not an emulator; the loop stops at the first valid record
                        // the engineering test accepts.
                        int numValidAsAvailable = 0;
                        bool atLeastOneHasFoundMaster = false;

                        foreach (ViewModelFirmwareRecord record in Controllers)
                        {
                            if (record.ControllerVersionInfo != null && !record.IsDisabledByUnavailability && !record.IsDisabledByVersion && !record.IsDisabledByVersionTooLow && !record.IsScannerEmulator)
                            {
                                ++numValidAsAvailable;

                                if (GetDisplayColumnEngineeringVersionSelected(record))
                                {
                                    atLeastOneHasFoundMaster = true;
                                    break;
                                }
                            }
                        }

                        // With no valid record, the column setting keeps its previous value.
                        if (numValidAsAvailable > 0)
                        {
                            DisplayColumnEngineeringVersionSelected = atLeastOneHasFoundMaster;
                        }
                    });
                }

                bool isAtLeastOneAvailable = false;
                bool isAtLeastOneInProgress = false;

                int numNonEmulators = 0;
                int numProcessed = 0;

                // Only visible non-emulator records count; records in ControllersFiltered take no
                // part in the progress or button states.
                foreach (ViewModelFirmwareRecord record in Controllers)
                {
                    if (!record.IsScannerEmulator)
                    {
                        ++numNonEmulators;

                        bool isFirmwareVersionNonNull = !string.IsNullOrEmpty(record?.CurrentVersion);

                        // A row is disabled when its record upgrades firmware but has no current
                        // version or a version that is too low.
                        record.IsRowDisabled = (record.IsUpgradeFirmware &&
                            (string.IsNullOrEmpty(record.CurrentVersion)
                            || record.IsDisabledByVersionTooLow)
                            );

                        // A record counts as processed once it has a current version or the
                        // polling pass has marked it processed.
                        if (isFirmwareVersionNonNull || record.RecordProcessed)
                        {
                            ++numProcessed;
                        }

                        if (record.ProgressInformation.IsInProgress)
                        {
                            isAtLeastOneInProgress = true;
                        }

                        if (record.IsAvailable && isFirmwareVersionNonNull)
                        {
                            isAtLeastOneAvailable = true;
                        }
                    }
                }

                // Example: three non-emulator records, two with a version and none in progress,
                // give the bar 2 of 3 and keep the checkbox columns disabled, so Upgrade All stays
                // disabled even if one record is available. With no non-emulator records at all, 0
                // equals 0 and the columns are enabled.
                viewModelProgressBar.Update(numProcessed, numNonEmulators);
                IsCheckBoxColumnsEnabled = !isAtLeastOneInProgress && (numProcessed == numNonEmulators);
                // Reads the field set on the line above, so both values come from the same
                // recount.
                IsButtonUpgradeAllEnabled = isAtLeastOneAvailable && isCheckBoxColumnsEnabled;
                IsAtLeastOneJobInProgress = isAtLeastOneInProgress;
                IsButtonExitEnabled = !isAtLeastOneInProgress;
            }
        }

        /// <summary>
        /// Raises ControllerRecordAdded on the caller's thread; from
        /// SetVersionsAndAddToControllerCollection that is inside its Invoke.
        /// </summary>
        protected void FireControllerRecordAdded(ViewModelFirmwareRecord record)
        {
            ControllerRecordAdded?.Invoke(
                this,
                new EventArgsControllerRecordAdded(record));
        }

        /// <summary>
        /// Prefix for manifest resource names; ImageToByteArray appends the file name, giving for
        /// example FirmwareUpdate.Resources.UnAvailable.ico.
        /// </summary>
        public string GetEmbeddedResourcePath()
        {
            return "FirmwareUpdate.Resources.";
        }

        // Image handling methods
        protected virtual byte[] ImageToByteArray(
            string key,
            ImageFormat format)
        {
            byte[] imageBytes = null;

            try
            {
                string imageName = GetEmbeddedResourcePath() + key;

                // Icons go through the Icon class, whose Save writes icon format; every other
                // format is decoded as an Image and encoded again in the requested format.
                if (format.Equals(ImageFormat.Icon))
                {
                    // GetExecutingAssembly is the assembly that holds this method, so resources
                    // are read from it even for a derived class in another assembly, unless the
                    // method is overridden.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(imageName))
                    using (Icon icon = new Icon(stream))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        icon.Save(ms);
                        imageBytes = ms.ToArray();
                    }
                }
                else
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(imageName))
                    using (Image image = Image.FromStream(stream))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        image.Save(ms, format);
                        imageBytes = ms.ToArray();
                    }
                }

            }
            catch
            {
                // Any failure at any step, including a resource name with no match, yields null
                // instead of an exception.
                imageBytes = null;
            }
            return imageBytes;
        }

        /// <summary>
        /// Reads only bits 16 and 17 of stat: 1 gives AVAILABLE, 2 gives BUSY, and 0 or 3 give
        /// UNAVAILABLE. Example: 0x20005 shifted right by 16 is 2, masking with 3 keeps 2, so the
        /// result is BUSY; all other bits are ignored.
        /// </summary>
        ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus decode(UInt32 stat)
        {
            switch ((stat >> 16) & 3u)
            {
                case 0: // 0b00:
                    return ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.UNAVAILABLE;
                case 1:  // 0b01:
                    return ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.AVAILABLE;
                case 2:  // 0b10:
                    return ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.BUSY;
                case 3:  // 0b11:
                default:
                    return ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.UNAVAILABLE;
            }
        }

        public HttpClientHandler SetServicePointOptions(
            HttpClientHandler handler,
            BindIPEndPoint bindIPEndpointCallback)
        {
            // Replaces the handler's private "_startRequest" delegate with a wrapper that sets the
            // request's ServicePoint bind callback before the stored action runs. This depends on
            // private field names of the .NET Framework HttpClientHandler; where "_startRequest" is
            // absent (Mono), the handler is left as it is and requests leave by the default interface.
            FieldInfo fieldinfo = handler.GetType().GetField("_startRequest", BindingFlags.NonPublic | BindingFlags.Instance);
            if (fieldinfo == null)
            {
                return handler;
            }
            Action<object> startRequest = (Action<object>)fieldinfo.GetValue(handler);

            Action<object> bindingAction = new Action<object>((obj) =>
            {
                // The wrapper expects the request-state object to have a private webRequest field
                // holding an HttpWebRequest, and sets the callback on that request's ServicePoint,
                // which requests to the same endpoint share.
                var webRequestField = obj.GetType().GetField("webRequest", BindingFlags.NonPublic | BindingFlags.Instance);
                var webRequest = webRequestField.GetValue(obj) as HttpWebRequest;
                webRequest.ServicePoint.BindIPEndPointDelegate = bindIPEndpointCallback;
                startRequest(obj);
            });
            // Writing the wrapper back replaces the delegate for every request this handler starts
            // from now on.
            fieldinfo.SetValue(handler, bindingAction);

            // The same handler is returned, changed in place, so callers may ignore the return
            // value, as FetchOutgoingIPAddress does.
            return handler;
        }

        /// <summary>
        /// Asks ScanPack which local interface address reaches the sync domain and, on success,
        /// makes sure a client bound to that address exists. Returns 0 when the query fails, which
        /// FetchHttpClient maps to the default client.
        /// </summary>
        uint FetchOutgoingIPAddress(uint sdh)
        {
            uint result = 0u;
            UInt32 outgoingIPAddress = 0u;

            SPK_RC rc =
                ScanPackUtilities.RetryScanPack(
                    () =>
                    {
                        lock (ScanPackLock)
                        {
                            return (SPK_RC)ScanPackLib.spk_get_outgoing_interface_address(
                                       sdh,
                                       ref outgoingIPAddress);
                        }
                    },
                scanPackRetriesMax,
                scanPackRetryDelayMs);

            if (SPK_RC.SPK_RC_OK == rc)
            {
                result = outgoingIPAddress;

                if (!clientDictionary.ContainsKey(outgoingIPAddress))
                {
                    IPAddress ipAddress = new IPAddress(outgoingIPAddress.ToByteArray());

                    // The address pins outgoing connections to that interface, and port 0 lets the
                    // system pick any local port; the callback ignores the service point, the
                    // remote endpoint and the retry count.
                    BindIPEndPoint bindIPEndpoint = new BindIPEndPoint(
                        (sp, remoteEP, retryCount) =>
                        {
                            return new IPEndPoint(ipAddress, 0);
                        });

                    var handler = new HttpClientHandler();

                    SetServicePointOptions(handler, bindIPEndpoint);

                    // The single-argument constructor makes the client own the handler, so
                    // disposing the client in Dispose also disposes this handler.
                    HttpClient client = new HttpClient(handler);

                    clientDictionary.TryAdd(
                        outgoingIPAddress,
                        client);
                }
            }

            return result;
        }

        private void RunTest()
        {
        }

        /// <summary>
        /// Example: an address that has its own client gets that client; 0, or an address never
        /// seen, gets the key-0 client created in the constructor.
        /// </summary>
        public HttpClient FetchHttpClient(uint outgoingIPAddress)
        {
            HttpClient result = null;

            // First try and find an HttpClient corresponding to outgoingIPAddress.
            // If not found, use the HttpClient of the default outgoing interface.
            uint[] candidateAddresses = { outgoingIPAddress, 0u };

            foreach (uint address in candidateAddresses)
            {
                if (clientDictionary.TryGetValue(address, out result))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The first action signals the polling loop to stop, disposes the timer, turns the
        /// discovery monitor back on and disposes every HttpClient; the second calls the base
        /// Dispose. Stopping only signals, so a polling step already under way may finish after
        /// this returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UtilityMethods.DisposeImplementation(
                disposing,
                ref isDisposed,
                () =>
                {
                    StopPollingThread();
                    timer.Dispose();

                    parent?.GetIScanController()?.StartStopEvrariaLaserDiscoveryMonitor(true);

                    foreach (HttpClient httpClient in clientDictionary.Values)
                    {
                        httpClient?.Dispose();
                    }
                },
                () =>
                {
                    base.Dispose(disposing);
                });
        }

        /// <summary>
        /// The base has no map of versions to files and returns null; a derived class supplies one
        /// by overriding.
        /// </summary>
        public virtual SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetMapVersionsFiles()
        {
            return null;
        }
    }
}
