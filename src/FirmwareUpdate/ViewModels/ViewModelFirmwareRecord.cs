using FirmwareUpdate.Exceptions;
using FirmwareUpdate.Extensions;
using FirmwareUpdate.Resources;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Exceptions;
using FirmwareUpdateUtilities.Extensions;
using FirmwareUpdateUtilities.Interfaces;
using Utilities;
using ScanPackHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    public abstract class ViewModelFirmwareRecord : ViewModelBase, ILoggingWindow, ILoggingWindowsConfigurationSet
    {
        /// <summary>
        /// Shared by all records. Interlocked.Increment in the constructor turns it into ids 0, 1,
        /// 2 and so on, so each instance gets a distinct recordId even when rows are built on
        /// several threads.
        /// </summary>
        private static int recordSeed = -1;

        #region Thread-unsafe per instance count
        /// <summary>
        /// Remembers a failed or timed-out rpm.sh request so that FetchInstalledRPMs logs a
        /// recovery warning once, on the next good response, and then clears the flag.
        /// </summary>
        private bool webResponseUnsuccessfulLastTime = false;
        private bool webResponseTimedOutLastTime = false;
        private int recordId = -1;
        /// <summary>
        /// Number of FetchInstalledRPMs calls in flight, changed only through Interlocked. A value
        /// above 1 after incrementing means a fetch is already running, and the new call backs out.
        /// </summary>
        private int fetchCount = 0;

        /// <summary>
        /// Sort key for the progress column, recomputed by SetProgressBarSortField whenever the
        /// progress cell raises a change.
        /// </summary>
        private ViewModelFirmwareRecord.SortOrderProgressCell progressColumnSortOrder;
        #endregion

        private bool recordProcessed = false;
        /// <summary>
        /// Snapshot of the abstract IsAvailable, taken by SetIsAvailableProxy. ButtonClicked only
        /// starts a job when it is true.
        /// </summary>
        private bool isAvailableProxy = false;

        /// <summary>
        /// Created anew by ProcessJob for each job. UpgradeScanController and
        /// ReEstablishSyncDomainIfNecessary route their cancellation checks and timeout aborts
        /// through it, so ProcessJob must run before either of them.
        /// </summary>
        private ViewModelAbortContext abortContext = null;

        /// <summary>
        /// Cleared by the Sdh setter as soon as a non-zero handle is assigned through it.
        /// </summary>
        private bool syncDomainNotFound = false;

        /// <summary>
        /// Used to prevent reporting SyncDomainNotFound errors when ScannerDiscovery has yet to discover a sync domain for this ViewModelFirmwareRecord
        /// </summary>
        private bool syncDomainFoundButVersionInfoNotFound = false;

        /// <summary>
        /// Fixed pause after the copy and before the first file-list poll in UpgradeScanController.
        /// </summary>
        private const int WaitForRebootTimeSeconds = 60;
        /// <summary>
        /// A full EVRARIA install is verified by polling every 15 seconds for up to 25 minutes; an
        /// RPM install is polled every 5 seconds for up to 15 minutes.
        /// </summary>
        private const int EVRARIAFileCheckTimeSeconds = 15;
        private const int EVRARIAFileUpgradeTimeMinutes = 25;

        private const int RPMFileCheckTimeSeconds = 5;
        private const int RPMFileUpgradeTimeMinutes = 15;

        /// <summary>
        /// ReEstablishSyncDomainIfNecessary retries spk_get_sync_domain every 5 seconds for up to
        /// 15 minutes.
        /// </summary>
        private const int SyncDomainFileCheckTimeSeconds = 5;
        private const int SyncDomainFileUpgradeTimeMinutes = 15;

        /// <summary>
        /// The full-upgrade estimate feeds the duration and expected finish time logged in
        /// UpgradeScanController.
        /// </summary>
        public const int EstimatedTimeMinutesUpgradeFirmware = 20;
        public const int EstimatedTimeMinutesApplyRPM = 5;

        public static string AvailableVersionsFieldName = "AvailableVersions";

        public const string SyncDomainFoundButVersionInfoNotFoundFieldName = "SyncDomainFoundButVersionInfoNotFound";

        /// <summary>
        /// Installed RPMs parsed from the scanner's rpm.sh output. FetchInstalledRPMs refills it
        /// and the RPM checks read it, each under a lock on this list object.
        /// </summary>
        private List<ViewModelFileDescriptorRPM> installedRPMs = new List<ViewModelFileDescriptorRPM>();

        #region Backing variables
        /// <summary>
        /// ScanPack sync-domain handle. 0 means no open domain, which makes
        /// ReEstablishSyncDomainIfNecessary reconnect.
        /// </summary>
        private UInt32 sdh = 0;
        #endregion

        private bool isScannerEmulator;
        public const string IsScannerEmulatorFieldName = "IsScannerEmulator";

        /// <summary>
        /// Struct from ScanPackLib. Its laser IP address drives FetchInstalledRPMs, and its laser
        /// path version names the scanner-side upload directory.
        /// </summary>
        private ScanPackLib.SyncDomainInformation scannerInfo = default(ScanPackLib.SyncDomainInformation);
        /// <summary>
        /// Versions below this are flagged IsDisabledByVersionTooLow in SetCurrentVersion and are
        /// not offered as downgrade targets in AdjustAvailableVersions.
        /// </summary>
        public static ControllerVersionInfo MinimumUpgradableVersion = new ControllerVersionInfo(string.Empty, string.Empty, "3.7", false);

        /// <summary>
        /// Created by StartProgressBar and read by JobStart for its token, so StartProgressBar must
        /// run before a job starts. JobStop cancels it.
        /// </summary>
        private CancellationTokenSource tokenSourceJob = null;

        /// <summary>
        /// The same object as the parent's ScanPackLock, so ScanPackLib calls from every record and
        /// from the parent are serialized.
        /// </summary>
        private object scanPackLock = null;

        /// <summary>
        /// Used for logging
        /// </summary>
        private ILoggingWindow loggingWindow = null;

        private string statusLog = null;

        public const string TotalUpgradeProgressFileName = "total-upgrade-progress";
        public const string PathRemoteDbVar = "/var/db/";
        private bool isDowngrade = false;

        /// <summary>
        /// Rows sort by the underlying values, which follow declaration order: Idle first,
        /// Unassigned last.
        /// </summary>
        public enum SortOrderProgressCell
        {
            Idle,
            Failed,
            Cancelled,
            InProgress,
            Complete,
            Unassigned,
        }

        /// <summary>
        /// Firmware records should log errors that help describe the cause of an update failure.
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message)
        {
            // Logging goes to this record's own ViewModelLogControl rather than straight to the
            // parent's window.
            ViewModelLogControl.Error(message);
        }

        /// <summary>
        /// Firmware records should log errors that help describe the cause of an update failure.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Error(string format, params object[] args)
        {
            ViewModelLogControl.Error(format, args);
        }

        /// <summary>
        /// Controls loggging functionality
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="msgType"></param>
        public void LogMsg(string msg, EventsMsgType msgType)
        {
            ViewModelLogControl.LogMsg(msg, msgType);
        }

        /// <summary>
        /// Controls loggging functionality
        /// </summary>
        /// <param name="logEntry"></param>
        public void LogMsg(ViewModelLogEntry logEntry)
        {
            ViewModelLogControl.LogMsg(logEntry);
        }

        /// <summary>
        /// Converts ScanPackLib error into string
        /// </summary>
        /// <param name="rc"></param>
        /// <returns></returns>
        public string ScanPackFailedMessage(SPK_RC rc)
        {
            // Unlike the logging methods above, the error text comes from the parent's logging
            // window.
            return parent.LoggingWindow.ScanPackFailedMessage(rc);
        }

        protected ViewModelFirmwareUpgrade Parent { get { return parent; } }

        /// <summary>
        /// Captured by UpgradeScanController before copying. UnlockAndCloseSyncDomain only
        /// disconnects when the scanner was READY at that point.
        /// </summary>
        public void SetIsConnectedAtStartFlag()
        {
            this.isConnectedAtStart = (DecodedStatsScanner == ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.READY);
        }

        public LoggingWindowsConfigurationSet LoggingWindowsConfigurationSet
        {
            get
            {
                // Returns null when the logging window does not implement
                // ILoggingWindowsConfigurationSet.
                ILoggingWindowsConfigurationSet configurationSet = loggingWindow as ILoggingWindowsConfigurationSet;
                return configurationSet?.LoggingWindowsConfigurationSet;
            }
        }

        /// <summary>
        /// Base records never disable by version. SetIsDisabledDeselectForUpgrade reads this when
        /// the available-version list comes out empty.
        /// </summary>
        public virtual bool IsDisableableByVersion
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Read only through SetIsAvailableProxy, which snapshots it for ButtonClicked.
        /// </summary>
        public abstract bool IsAvailable { get; }

        /// <summary>
        /// E.g. "Full Upgrade" or "Apply RPM update"
        /// </summary>
        protected abstract string OperationTypeDescription { get; }

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body has set any derived fields.
        /// </summary>
        public abstract ViewModelDisableButtonCell InstantiateDisableButtonCell();

        /// <summary>
        /// The order matters. The parent's lock, logger and controllers are taken before anything
        /// can log, and the progress and button cells exist before the first property
        /// notifications. InstantiateDisableButtonCell and UpdateIsUpgradeCheckBoxEnabled, which is
        /// reached through Parent_PropertyChanged and IsDisabledByVersion, read abstract members,
        /// so derived overrides run before the derived constructor body.
        /// </summary>
        public ViewModelFirmwareRecord(ViewModelFirmwareUpgrade parent, string name)
        {
            // transfer polling thread flag from parent
            this.pollingThreadRecord = parent.PollingThreadViewModelFirmwareUpgrade;

            // The first record gets 0, because the seed starts at -1.
            this.recordId = Interlocked.Increment(ref recordSeed);

            this.installedRPMs = new List<ViewModelFileDescriptorRPM>();
            this.parent = parent;
            // Subscribing lets changes to downgrading and job-in-progress on the parent rebuild
            // the version list and recompute the checkbox enables.
            this.parent.PropertyChanged += Parent_PropertyChanged;

            this.scanPackLock = parent.ScanPackLock;

            this.loggingWindow = parent.LoggingWindow;

            this.iScanControllers = parent.GetIScanControllers();
            // Starts with the unavailable image, matching isDisabledByUnavailability = true below.
            this.decodedStatsImage = parent.ImgUnAvail;

            this.viewModelLogControl = new ViewModelLogControl(this);

            this.isVisible = true;
            this.isDisabledByUnavailability = true;

            this.progressInformation = new ViewModelProgressCell();
            this.progressInformation.PropertyChanged += ProgressInformation_PropertyChanged;
            // Gives the fresh, idle cell its first sort key.
            SetProgressBarSortField(progressInformation);

            this.buttonStateInformation = InstantiateDisableButtonCell();
            this.buttonName = "Upgrade!";

            this.name = name;
            this.currentVersion = string.Empty;

            this.mapVersionsFiles = parent.GetMapVersionsFiles();

            this.availableVersions = new BindingList<string>();
            this.availableVersionsOriginal = new List<string>();

            // With no version map, both lists stay empty and no version is selected.
            if ((mapVersionsFiles?.Keys?.Count ?? 0) > 0)
            {
                // SortedDictionary keys come out in ascending order, so both lists are in that
                // order too.
                foreach (string item in mapVersionsFiles.Keys.Select(x => x.VersionCanonical)){
                    this.availableVersionsOriginal.Add(item);
                    this.availableVersions.Add(item);
                }

                // The first, lowest entry is selected. selectedVersion is written to the field, so
                // SelectedCanonicalVersionTruncated and IsDowngrade are not computed here.
                this.selectedMapRecord = mapVersionsFiles.FirstOrDefault();

                this.selectedVersion = selectedMapRecord.Key.VersionCanonical;
                SetIsEngineeringVersionEnabled(selectedMapRecord);

                // Called directly, with a null sender, to compute the initial enable state of the
                // upgrade checkbox.
                Parent_PropertyChanged(null, new PropertyChangedEventArgs(ViewModelFirmwareUpgrade.IsAtLeastOneJobInProgressFieldName));
            }

            // The field starts false, so this setter fires and recomputes the enables.
            // AdjustAvailableVersions clears the flag once a current version yields a non-empty
            // list.
            this.IsDisabledByVersion = true;
        }

        /// <summary>
        /// The sender is never read, which lets the constructor call this with null.
        /// </summary>
        private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, ViewModelFirmwareUpgrade.AllowDowngradingFieldName, StringComparison.Ordinal) == 0)
            {
                // Rebuilds the list from the stored current version but keeps the user's selection
                // where it is still valid. The string overload ignores an empty version.
                AdjustAvailableVersions(this.currentVersion, false);
            }
            else if (string.Compare(e.PropertyName, ViewModelFirmwareUpgrade.IsAtLeastOneJobInProgressFieldName, StringComparison.Ordinal) == 0
                || string.Compare(e.PropertyName, ViewModelFirmwareUpgrade.IsCheckBoxColumnsEnabledFieldName, StringComparison.Ordinal) == 0)
            {
                UpdateIsUpgradeCheckBoxEnabled();
            }
        }

        /// <summary>
        /// Used to test configurations of Scanners for the ability to upgrade (or rollback) firmware versions.
        /// </summary>
        private void ExecuteTestSuite()
        {
            // Diagnostic loop on a background task. Each pass makes one ScanPackLib call under the
            // shared lock, cycling through the three tests, then pauses 2 seconds. Non-OK codes
            // only go to trace output.
            Task.Run(() =>
            {
                bool terminate = false;
                int testNumber = 0;
                SPK_RC rc = SPK_RC.SPK_RC_OK;

                while (!terminate)
                {
                    lock (scanPackLock)
                    {
                        switch (testNumber)
                        {
                            case 0:
                                rc = testFuncGetSyncDomain();
                                break;
                            case 1:
                                rc = testFuncCopyFile();
                                break;
                            case 2:
                                rc = testFuncCheckFiles();
                                break;
                        }
                    }
                    // Cycles 0, 1, 2, 0, so each test runs every third pass.
                    testNumber = (testNumber + 1) % 3;

                    if (rc != SPK_RC.SPK_RC_OK)
                    {
                        Trace.WriteLine(string.Format("Fault: {0}!", rc));
                    }

                    if (!terminate)
                    {
                        Thread.Sleep(2000);
                    }
                }
            }
);
        }

        private SPK_RC testFuncCopyFile()
        {
            string fileName = "1e3067628b59819c8ec375f159fdab18df9814e0d7d382f6df2e6932acd78664.jpg";
            string sourcePath = @"C:\temp\Images2\";
            string path_version = ScannerInfo.m_LaserPathVersion;

            return (SPK_RC)
                ScanPackLib.spk_copy_file(sdh,
                                      fileName,
                                      sourcePath,
                                      path_version,
                                      CopyDirection.INTO_TARGET);
        }

        private SPK_RC testFuncCheckFiles()
        {
            ScanPackLib.ScannerFileBag scannerFiles = new ScanPackLib.ScannerFileBag();
            // At most 75 entries are requested.
            UInt32 numEntriesRequested = 75;
            UInt32 numEntriesReturned = 0;
            string path = "/home/laser/";

            return (SPK_RC)ScanPackLib.spk_scanner_file_list_with_path(sdh,
                                                                                   path,
                                                                                   ref scannerFiles,
                                                                                   numEntriesRequested,
                                 ref numEntriesReturned);
        }

        private SPK_RC testFuncGetSyncDomain()
        {
            // The handle is kept in a local, not in the record's sdh field.
            UInt32 sdh = 0;
            return (SPK_RC)ScanPackLib.spk_get_sync_domain(this.Name, ref sdh);
        }

        #region IsEngineeringVersionSelected support methods

        private void SetIsEngineeringVersionEnabled(KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> kvp)
        {
            // A null files value leaves IsEngineeringVersionEnabled unchanged.
            if (kvp.Value != null) { IsEngineeringVersionEnabled = kvp.Value.IsEngineeringPresent; }
        }

        private void SetSelectedMapRecord(string value)
        {
            // No matching entry yields a default pair with a null Value, which leaves the
            // engineering flag as it was. Without a map, the flag is cleared.
            if (mapVersionsFiles != null)
            {
                // replace selectedMapRecord
                selectedMapRecord = (from x in mapVersionsFiles where x.Key.VersionCanonical == value select x).FirstOrDefault();
                SetIsEngineeringVersionEnabled(selectedMapRecord);
            }
            else
            {
                IsEngineeringVersionEnabled = false;
            }
        }

        #endregion

        #region Progress column sort key

        private void SetProgressBarSortField(ViewModelProgressCell progressCell)
        {
            // In progress beats failed text, and failed text beats done. Example: a cell that is
            // not in progress, has FailedText set and has IsCancelled true sorts as Cancelled; the
            // same cell with empty FailedText and IsDone sorts as Complete. A null cell gives
            // Unassigned.
            SortOrderProgressCell sortOrder = SortOrderProgressCell.Unassigned;
            if (progressCell != null)
            {
                if (progressCell.IsInProgress)
                {
                    sortOrder = SortOrderProgressCell.InProgress;
                }
                else if (!string.IsNullOrEmpty(progressCell.FailedText))
                {
                    sortOrder = (progressCell.IsCancelled ? SortOrderProgressCell.Cancelled : SortOrderProgressCell.Failed);
                }
                else if (progressCell.IsDone)
                {
                    sortOrder = SortOrderProgressCell.Complete;
                }
                else
                {
                    sortOrder = SortOrderProgressCell.Idle;
                }
            }
            ProgressColumnSortOrder = sortOrder;
        }

        private void ProgressInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the cell's change under a prefixed name, so IsInProgress becomes
            // ProgressInformationIsInProgress and bindings on the record see it. The sort key is
            // then recomputed.
            OnPropertyChanged(ProgressInformationFieldName + e.PropertyName);
            SetProgressBarSortField(sender as ViewModelProgressCell);
        }

        #endregion

        #region IsAvailableProxy support methods

        public void SetIsAvailableProxy()
        {
            // IsAvailableProxy only changes when this is called, not when IsAvailable does.
            this.IsAvailableProxy = IsAvailable;
        }

        #endregion

        public bool RecordProcessed
        {
            get
            {
                return recordProcessed;
            }
            set
            {
                if (recordProcessed != value)
                {
                    recordProcessed = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.RecordProcessedFieldName);
                }
            }
        }

        public const string RecordProcessedFieldName = "RecordProcessed";

        public bool IsAvailableProxy
        {
            get
            {
                return isAvailableProxy;
            }

            set
            {
                if (isAvailableProxy != value)
                {
                    isAvailableProxy = value;
                    OnPropertyChanged("IsAvailableProxy");
                }
            }
        }

        public virtual void ButtonClicked()
        {
            // Only acts while the progress cell reports in progress. A job starts only when
            // IsAvailableProxy is also true; the other branches only read IsUpgradeFirmware.
            if (ProgressInformation.IsInProgress)
            {
                if (IsAvailableProxy)
                {
                    if (!(IsControllerSelectedForUpgrade && !IsDisabledByVersion && !IsDisabledByVersionTooLow && !IsDisabledByUnavailability))
                    {
                        var isUpgradeFirmware = IsUpgradeFirmware;
                    }
                    JobStart();
                }
                else
                {
                    var isUpgradeFirmware = IsUpgradeFirmware;
                }
            }
        }

        private void PrepareJob(SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> filesToProcess)
        {
            // Only the last entry, the highest version in the sorted map, gets the user's
            // engineering selection; all earlier ones get false. One comma-joined enqueue line is
            // logged. Example: with 4.1, 4.2 and 4.3 queued and engineering selected, only 4.3
            // gets IsEngineeringSelected = true.
            var infoFmt = GetFormatJobEnqueueInfo();
            bool first = true;
            var count = 0;
            var max = filesToProcess.Count;
            var sb = new StringBuilder();
            if (filesToProcess != null && filesToProcess.Count > 0)
            {
                foreach (var kvp in filesToProcess)
                {
                    bool isEngineeringSelected = count == (max - 1) ? IsEngineeringVersionSelected : false;
                    if (!first) { sb.Append(", "); }
                    first = false;
                    kvp.Value.IsEngineeringSelected = isEngineeringSelected;
                    sb.Append(string.Format(infoFmt, kvp.Key.VersionCanonical, ViewModelFirmwareUpgrade.ControllerFamilyName, Name));
                    count++;
                }
                LogMsg(sb.ToString(), EventsMsgType.Info);

            }
            else
            {
                // Null and empty maps get separate fatal messages. With an empty map, ProcessJob
                // then has no versions to install and goes straight to Restore.
                LogMsg(new ViewModelLogEntryFatal(this, filesToProcess == null ? ResourceSharedControls.FilesToProcessIsNull : ResourceSharedControls.FilesToProcessIsZero));
            }
        }
        public abstract string GetFormatJobEnqueueInfo();
        protected abstract string GenerateOperationCancelledMessageFormat { get; }

        private IScanControllers iScanControllers;

        /// <summary>
        /// Called to restore the backed-up files on the Scan Controller
        /// </summary>
        public void Restore()
        {
            // The maintenance interface is optional. When the controllers object does not
            // implement it, the restore runs without its progress messages being forwarded.
            FirmwareUpdateUtilities.Interfaces.IScannerMaintenance scannerMaintenance = this.iScanControllers as FirmwareUpdateUtilities.Interfaces.IScannerMaintenance;
            try
            {
                LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatRestoreStarting, Name));
                // Holding the ScanPack lock keeps other records' ScanPackLib calls out while the
                // restore runs.
                lock (scanPackLock)
                {
                    if (scannerMaintenance != null)
                    {
                        // Attached only for the duration of the restore and detached in finally,
                        // even when the restore throws.
                        scannerMaintenance.ScannerMaintenanceMessageEvent += ScannerMaintenance_ScannerMaintenanceMessageEvent;
                    }
                    if (iScanControllers.RestoreAllScannerFiles(Name, this))
                    {
                        LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatRestoreFinished, Name));
                    }
                    else
                    {
                        // A false result becomes an exception, so the catch below logs it as fatal
                        // and rethrows. Within a job, that reaches JobStart's general catch.
                        throw new Exception(string.Format(ResourceSharedControls.FormatRestoreCouldntLockScanner, Name));
                    }
                }
            }
            catch (Exception ex)
            {
                LogMsg(new ViewModelLogEntryFatal(this, ResourceSharedControls.FormatRestoreFinishedExceptionCaught, Name, ex.Message));
                throw;
            }
            finally
            {
                if (scannerMaintenance != null)
                {
                    scannerMaintenance.ScannerMaintenanceMessageEvent -= ScannerMaintenance_ScannerMaintenanceMessageEvent;
                }
            }
        }

        /// <summary>
        /// Method helps log events surfaced by the Scan Controllers "IScannerMaintenance"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScannerMaintenance_ScannerMaintenanceMessageEvent(object sender, ThreeDScanning.EventArgsScannerMaintenanceMessage e)
        {
            // Every record listens to the same event source, so only messages naming this scanner
            // are logged.
            if (string.CompareOrdinal(e.ScannerName, Name) == 0)
            {
                this.LogMsg(new ViewModelLogEntry(this, e.GetLogText(), e.GetMessageType()));
            }
        }

        /// <summary>
        /// Backup files prior to an upgrade
        /// Called to backup appropriate files on Scanner prior to an update or rollback.
        /// </summary>
        /// <returns></returns>
        public Exception Backup()
        {
            // Errors are returned instead of thrown; a null result means the backup finished.
            Exception exception = null; // presume success
            try
            {
                LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatBackupStarting));
                // Unlike Restore, this runs without taking the ScanPack lock.
                iScanControllers.BackupAllScannerFiles(Name, this);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                if (exception != null)
                {
                    LogMsg(new ViewModelLogEntryFatal(this, ResourceSharedControls.FormatBackupFinishedExceptionCaught, exception.Message));
                }
                else
                {
                    LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatBackupFinished, Name));
                }
            }
            return exception;
        }

        public void StartProgressBar()
        {
            // A new source for each job, so cancelling an earlier job cannot cancel the next one.
            this.tokenSourceJob = new System.Threading.CancellationTokenSource();
            progressInformation.SetEnabled(true, false);
        }

        public void StopProgressBar(bool setToFullWidth = false)
        {
            progressInformation.SetEnabled(false, setToFullWidth);
        }

        void DebuggingMessage(string message)
        {
        }
        void JobStart()
        {
            // Reads tokenSourceJob, which StartProgressBar creates.
            var cancellationToken = tokenSourceJob.Token;
            bool isCancelled = false;
            bool isFailed = false;

            ButtonStateInformation.IsEnabled = false;

            // The token is also passed to Task.Run, so a source already cancelled before the task
            // starts keeps the body from running.
            Task.Run(() =>
            {
                SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> filesToProcess = null;
                try
                {
                    // disable upgrade button for the duration of the job
                    ButtonStateInformation.IsEnabled = false;

                    // Derived classes decide which versions and files make up the job.
                    filesToProcess = GetFilesToProcess();
                    // The last entry is the highest version; finally uses it for the success
                    // message.
                    this.capturedSelectedMapRecord = filesToProcess.LastOrDefault();
                    if (capturedSelectedMapRecord.Key == null)
                    {
                        DebuggingMessage("No Last file to process...");
                    }

                    // PrepareJob must run first, because it sets IsEngineeringSelected on the
                    // entries that ProcessJob then installs.
                    PrepareJob(filesToProcess);
                    ProcessJob(scanPackLock, cancellationToken, filesToProcess);
                }
                catch (ExceptionOperationCancelled ex)
                {
                    // IsCancelled chooses between the cancelled and the aborted wording, and the
                    // same flag picks the progress-bar label below.
                    var message = ex.IsCancelled ? ResourceSharedControls.FormatOperationCancelled : ResourceSharedControls.FormatOperationAborted;
                    LogMsg(new ViewModelLogEntryFatal(this, message, this.OperationTypeDescription, GenerateOperationCancelledMessage(filesToProcess)));
                    if (!String.IsNullOrEmpty(ex.Message))
                    {
                        LogMsg(new ViewModelLogEntryFatal(this, ex.Message));
                    }

                    string label = ex.IsCancelled ? ResourceSharedControls.ProgressBarCancelledText : ResourceSharedControls.ProgressBarFailedText;
                    ProgressInformation.SetFailed(label, true);

                    // Marks the job as handled, so finally neither overwrites the cancelled label
                    // nor logs success.
                    isCancelled = true;
                }
                catch (ExceptionHingeVersionNotPresent)
                {
                    // Logged with the current and selected versions; finally then sets the
                    // progress bar to failed.
                    string logMsg = string.Format(ResourceSharedControls.FormatExceptionHingeVersionNotPresent, Name, CurrentVersion, SelectedVersion);
                    LogMsg(logMsg, EventsMsgType.Error);
                    isFailed = true;
                }
                catch (Exception ex)
                {
                    isFailed = true;
                    string logMsg = string.Format(ResourceSharedControls.FormatExceptionCaughtProcessingJob, ex.Message);
                    LogMsg(logMsg, EventsMsgType.Error);
                }
                finally
                {
                    // The button is re-enabled and the row deselected in every outcome of the task
                    // body.
                    ButtonStateInformation.IsEnabled = true;
                    if (isFailed)
                    {
                        ProgressInformation.SetFailed(ResourceSharedControls.ProgressBarFailedText, false);
                    }
                    else if (!isCancelled)
                    {
                        // DefaultConstructed on the last key picks the applied-by-RPM success
                        // text. With no last key, the version text is empty.
                        bool isAppliedByRPM = capturedSelectedMapRecord.Key != null ? capturedSelectedMapRecord.Key.DefaultConstructed : false;
                        string selectedVersion = capturedSelectedMapRecord.Key != null ? capturedSelectedMapRecord.Key.VersionNumberCanonical.Truncated.ToString() : string.Empty;
                        string fmt = isAppliedByRPM ? ResourceSharedControls.ControllerSuccessfullyUpgradedByApplyingRPM : ResourceSharedControls.ControllerSuccessfullyUpgraded;
                        LogMsg(new ViewModelLogEntryInfo(this, fmt, selectedVersion));
                        ProgressInformation.SetEnabled(false, true);
                    }
                    IsControllerSelectedForUpgrade = false;
                }

            }, cancellationToken);
        }

        /// <summary>
        /// Close connection with the Scan Controller if it was connected at the start of the upgrade
        /// </summary>
        private void UnlockAndCloseSyncDomain()
        {
            // Only a controller that was READY when the upgrade began is disconnected and
            // unlocked; otherwise the handle is left as it is.
            if (isConnectedAtStart)
            {
                lock (scanPackLock)
                {
                    try
                    {
                        // Errors from disconnecting are swallowed, so the job goes on to
                        // verification.
                        this.iScanControllers?.DisconnectAndClose(Name);
                    }
                    catch (Exception)
                    {
                    }
                }
                // ScannerHasBeenUnlocked runs through Invoke, outside the ScanPack lock.
                Invoke(new System.Action(() =>
                {
                    try
                    {
                        this.iScanControllers?.ScannerHasBeenUnlocked();
                    }
                    catch (Exception)
                    {
                    }
                }));
                // Zeroing the handle makes ReEstablishSyncDomainIfNecessary reopen the domain
                // before the next file subset.
                Sdh = default(UInt32);
            }
        }

        /// <summary>
        /// If needed, reopen connection to the scan controller.
        /// </summary>
        /// <returns></returns>
        private bool ReEstablishSyncDomainIfNecessary()
        {
            // Only acts when sdh is 0. It then retries spk_get_sync_domain every 5 seconds for up
            // to 15 minutes, keeps the first good handle, and hands each failed try's timeout
            // result and message to the abort context.
            bool result = false;
            DateTime startTime = DateTime.Now;
            var upgradeTime = new TimeSpan(0, SyncDomainFileUpgradeTimeMinutes, 0);

            if (sdh == 0)
            {
                while (true)
                {
                    // This local shadows the field. The field is written directly after a
                    // successful call, so the Sdh setter's SyncDomainNotFound reset and
                    // notification do not run.
                    UInt32 sdh = 0;
                    SPK_RC rc = SPK_RC.SPK_RC_OK;
                    lock (scanPackLock)
                    {
                        rc = (SPK_RC)ScanPackLib.spk_get_sync_domain(Name, ref sdh);
                    }

                    if (rc == SPK_RC.SPK_RC_OK) // it's working!
                    {
                        this.sdh = sdh;
                        break;
                    }
                    abortContext.Abort(WaitFileCheckIntervalAndCheckForTimeout(startTime, upgradeTime, SyncDomainFileCheckTimeSeconds), ResourceSharedControls.ReestablishSyncDomainHandleTimeout);

                }
            }
            return result;
        }

        /// <summary>
        /// Installs one subset of files for one version: copies them into the scanner's laser
        /// directory, waits for the scanner to consume them, closes the domain, then polls until
        /// the expected version and RPMs are reported. Every loop checks cancellation through the
        /// abort context.
        /// </summary>
        public void UpgradeScanController(KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> kvpMap, CancellationToken cancellationToken, ViewModelFilesToProcess filesToProcess, IList<ViewModelFileDescriptor> fileDescriptors, bool isFullDowngradeSameEVRARIAFileVersion)
        {
            string scratchpad = string.Empty;
            bool isEVRARIAFile = false;
            try
            {
                // Draws random directory names under the SPK data directory until one does not
                // exist. Path.Combine throws if SPK_DATA_DIR is not set.
                do
                {
                    abortContext.CheckCancellation();
                    string syncDomainName = !string.IsNullOrEmpty(Name) ? Name : "NameNotSet";
                    scratchpad = System.IO.Path.Combine(Environment.GetEnvironmentVariable("SPK_DATA_DIR"), syncDomainName, "TempFiles", System.IO.Path.GetRandomFileName());
                } while (System.IO.Directory.Exists(scratchpad));

                System.IO.Directory.CreateDirectory(scratchpad);
                string path_version = ScannerInfo.m_LaserPathVersion;
                // The scanner-side directory the files land in, which the ingestion loop below
                // lists.
                string destinationPath = "/home/laser/" + path_version;

                // Must run before the copy, so that UnlockAndCloseSyncDomain later knows whether
                // to disconnect.
                SetIsConnectedAtStartFlag();

                // An earlier subset or version of this job may have closed the handle.
                ReEstablishSyncDomainIfNecessary();

                // copy the files to the Scanner

                int numCopiedSuccessfully = 0;

                // Files are copied in order. The first failing copy throws, so later files are not
                // sent, and the scratch directory is still removed in finally.
                foreach (ViewModelFileDescriptor fileDescriptor in fileDescriptors)
                {
                    abortContext.CheckCancellation();

                    // The file name and its local directory are passed to spk_copy_file
                    // separately.
                    var fileName = fileDescriptor.FileName;
                    var sourcePath = System.IO.Path.GetDirectoryName(fileDescriptor.FilePath);
                    SPK_RC rc = SPK_RC.SPK_RC_OK;

                    lock (scanPackLock)
                    {
                        rc = (SPK_RC)ScanPackLib.spk_copy_file(sdh, fileName, sourcePath, path_version, CopyDirection.INTO_TARGET);

                    }

                    if (rc == SPK_RC.SPK_RC_OK)
                    {
                        LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.TransferFileSuccess, fileName));
                    }
                    else
                    {
                        var reason = loggingWindow.ScanPackFailedMessage(rc);
                        // The ScanPack code is turned into readable text for the exception
                        // message.
                        throw new ExceptionFileTransferFailed(string.Format(ResourceSharedControls.TransferFileFailedWithCode, fileName, reason));
                    }
                    ++numCopiedSuccessfully;
                }

                // A single copied file that is an EVRARIA image means a full firmware install; any
                // other combination is treated as an RPM install, which selects the shorter
                // timeouts and the RPM checks below.
                isEVRARIAFile = numCopiedSuccessfully == 1 && fileDescriptors[0].IsEVRARIA; //  #item=1 & the file just included is an EVRARIA file. This is tell-tale sign of a fully ingested EVRARIA file to follow.

                if (isEVRARIAFile)
                {
                    LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.PerformingFullUpgrade));
                    int estimatedTimeMinutesFullUpgrade = EstimatedTimeMinutesUpgradeFirmware;
                    
                    LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FullUpgradeEstimatedDuration, estimatedTimeMinutesFullUpgrade, (DateTime.Now).AddMinutes(estimatedTimeMinutesFullUpgrade).ToShortTimeString()));

                }
                else
                {
                    // The RPM path logs the version of the job entry being applied.
                    LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatPerformingRPMUpgrade, kvpMap.Key.VersionCanonical));
                }
                LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.WaitingforInstall));

                // Gives the scanner a fixed minute to start installing before the first listing.
                Thread.Sleep(1000 * WaitForRebootTimeSeconds);

                // The counter rises on every pass that does not exit, not only on failed calls.
                // The loop therefore gives up on the 31st pass, after 30 waits of 2 seconds, about
                // a minute after the initial minute.
                int CommFailureCountMax = 30;      //  The number of allowed communication failures during the status polling operation.
                int CommFailureCount = 0;          //  The number of communication failues during the status querry operaiton.
                int millisecondWaitTime = 2000;    //  The number of millieconds to wait during the query fo status loop

                //  Loop until none of the copied files is found.  The files are deleted after the firmware is installed.
                //  Log an error message and exit the loop when the poll for status times out.
                while (true)
                {
                    abortContext.CheckCancellation();
                    ScanPackLib.ScannerFileBag scannerFiles = new ScanPackLib.ScannerFileBag();
                    UInt32 numEntriesRequested = 75;
                    UInt32 numEntriesReturned = 0;
                    SPK_RC rc;

                    lock (scanPackLock)
                    {
                        // Lists up to 75 entries of the destination directory under the lock.
                        rc = (SPK_RC)ScanPackLib.spk_scanner_file_list_with_path(sdh, destinationPath, ref scannerFiles, numEntriesRequested, ref numEntriesReturned);
                    }
                    if (rc == SPK_RC.SPK_RC_OK) //  Check files loop.
                    {
                        int foundCount = 0;
                        for (int i = 0; i < numEntriesReturned; ++i)
                        {
                            string foundFileName = scannerFiles.scanner_file[i].name;
                            // A name containing -failed means the scanner rejected a file, and the
                            // abort context gets a message naming it.
                            if (foundFileName.Contains("-failed"))
                            {
                                abortContext.Abort(string.Format(ResourceSharedControls.FormatFileIngestedFailed, OperationTypeDescription, foundFileName));
                                break;
                            }

                            // Counts listed names that equal one of the copied file names, using
                            // an invariant-culture comparison.
                            foreach (ViewModelFileDescriptor fileDescriptor in fileDescriptors)
                            {
                                if (string.Compare(foundFileName, fileDescriptor.FileName, StringComparison.InvariantCulture) == 0)
                                {
                                    // found a file that we created.... 
                                    ++foundCount;
                                    break;
                                }
                            }
                        }
                        // None of the copied files is left, so ingestion counts as complete.
                        if (foundCount == 0)
                        {
                            break; // Exit the polling loop
                        }
                    }
                    else if (rc == SPK_RC.SPK_RC_INVALID_DIRECTION
                          || rc == SPK_RC.SPK_RC_UNABLE_TO_REMOVE_LOCK
                          || rc == SPK_RC.SPK_RC_LOCKED_ALREADY)       //  SPK_RC_LOCKED_ALREADY= 0x0073
                    {
                        // These codes are taken as a controller reboot, which also ends the wait.
                        LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.ControllerRebootDetected));
                        break;
                    }
                    else
                    {
                        loggingWindow.ScanPackFailedMessage(rc);
                        // Any other code is also logged as a likely reboot, and polling continues.
                        LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.ControllerRebootDetectedDueToFileListFailure));
                    }


                    ++CommFailureCount;
                    if (CommFailureCount > CommFailureCountMax)  //  Exit the polling loop.
                    {
                        Error(ResourceSharedControls.FormatTimedOutWaitingForFileIngestion);
                        abortContext.Abort();
                        break;
                    }

                    Thread.Sleep(millisecondWaitTime);
                }
                LogMsg(new ViewModelLogEntryInfo(this, ResourceSharedControls.FormatFileIngestionComplete, string.Join(", ", fileDescriptors.Select(x => x.FileName)), kvpMap.Key.VersionCanonical));

                // The domain is closed before verification. The checks below read CurrentVersion
                // and installedRPMs, which FetchInstalledRPMs refreshes whenever ScannerInfo or
                // ControllerVersionInfo is assigned, rather than calling ScanPackLib.
                UnlockAndCloseSyncDomain();

                #region Modified firmware checking and timeout process

                // RPMs to verify afterwards: on a same-EVRARIA full downgrade the RPM files of the
                // whole job are checked, on an RPM-only install the files just copied are checked,
                // and on a plain EVRARIA install no RPM check is made (null counts as passed).
                IList<ViewModelFileDescriptor> rpmsToCheck = !isEVRARIAFile || isFullDowngradeSameEVRARIAFileVersion ? (isFullDowngradeSameEVRARIAFileVersion ? filesToProcess.GetRPMFiles() : fileDescriptors) : null;

                // Example: an EVRARIA install checks every 15 seconds and gets a timed-out result
                // once more than 25 minutes have passed since this point; an RPM install checks
                // every 5 seconds for 15 minutes.
                TimeSpan upgradeTime = isEVRARIAFile ? new TimeSpan(0, EVRARIAFileUpgradeTimeMinutes, 0) : new TimeSpan(0, RPMFileUpgradeTimeMinutes, 0);
                DateTime overallUpgradeStartTime = DateTime.Now;
                var sleepTime = isEVRARIAFile ? EVRARIAFileCheckTimeSeconds : RPMFileCheckTimeSeconds;
                var timeoutMessage = isEVRARIAFile ? ResourceSharedControls.EVRARIAFileUpgradeTimeout : ResourceSharedControls.RPMFileUpgradeTimeout;

                while (true)
                {
                    bool couldntParseVersion = false;
                    // Records that are not firmware records, installing only RPMs, skip the
                    // version comparison entirely.
                    bool lookForEVRARIAVersion = isEVRARIAFile || IsUpgradeFirmware;

                    CanonicalVersionNumber currentVersion = null;
                    try
                    {
                        // A CurrentVersion that does not parse skips this pass's checks, and the
                        // loop waits for the next interval.
                        currentVersion = lookForEVRARIAVersion ? new CanonicalVersionNumber(false, CurrentVersion, 2).Truncated : null;
                    }
                    catch (ExceptionInvalidVersionNumber)
                    {
                        couldntParseVersion = true;
                    }

                    if (!couldntParseVersion)
                    {
                        // The target is the EVRARIA version of the job entry when an EVRARIA was copied or
                        // on a same-EVRARIA downgrade, otherwise the job's own truncated version; a
                        // null on either side counts as a match so that the RPM check alone
                        // decides.
                        var targetVersion = lookForEVRARIAVersion ? (isEVRARIAFile || isFullDowngradeSameEVRARIAFileVersion ? kvpMap.Value.EVRARIACanonicalVersionNumberTruncated : kvpMap.Key.VersionNumberCanonical.Truncated) : null;
                        // Example: after a full install targeting 4.3, a current version still
                        // reading 4.2 keeps the loop going; once it reads 4.3, the version part
                        // passes.
                        var upgradedVersionCheckSucceeded = currentVersion == null || targetVersion == null || currentVersion == targetVersion;

                        //RPM-based upgrade: all requisite RPMs application name and version numbers found?
                        bool allRPMsWereInstalled = rpmsToCheck == null || CheckRPMs(rpmsToCheck, isFullDowngradeSameEVRARIAFileVersion);

                        // we've successfully upgraded!
                        if (upgradedVersionCheckSucceeded && allRPMsWereInstalled)
                        {
                            break;
                        }
                    }

                    // Sleeps for the interval and hands false to the abort context, or hands true
                    // at once when the overall time has passed.
                    abortContext.Abort(WaitFileCheckIntervalAndCheckForTimeout(overallUpgradeStartTime, upgradeTime, sleepTime), timeoutMessage);
                }
                #endregion

            }

            finally
            {
                try
                {
                    // Cleanup failures are ignored, so they cannot replace an exception from the
                    // job.
                    if (!string.IsNullOrEmpty(scratchpad))
                    {
                        System.IO.Directory.Delete(scratchpad, true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// With invertedSense (a downgrade that keeps the same EVRARIA) success means that no installed
        /// RPM is at or above any of the given versions; otherwise every given RPM needs an
        /// installed match at or above its version.
        /// </summary>
        private bool CheckRPMs(IList<ViewModelFileDescriptor> rpmsToCheck, bool invertedSense)
        {
            if (!invertedSense) { return CheckRPMsAtLeastOneGreaterThanOrEqualToThosePassedIn(rpmsToCheck); }
            return CheckRPMsAreAllLessThanThosePassedIn(rpmsToCheck);
        }

        private bool CheckRPMsAreAllLessThanThosePassedIn(IList<ViewModelFileDescriptor> rpmsToCheck)
        {
            // Returns true for a null or empty list. For each given RPM it looks at installed RPMs
            // of the same version-number construction and returns false as soon as one is at or
            // above the given version. Example: given app 2.0, an installed app 1.9 keeps true,
            // while an installed app 2.0 or 2.1 gives false.
            bool result = true; // assume success
            if (rpmsToCheck != null && rpmsToCheck.Count > 0)
            {
                lock (installedRPMs)
                {
                    result = true; //assume success
                    foreach (var rpm in rpmsToCheck)
                    {
                        bool found = false;
                        foreach (var installedRPM in installedRPMs.Where(x => x.IsVersionNumberConstructionEqual(rpm)).ToList())
                        {
                            if (installedRPM.VersionNumberCanonical >= rpm.VersionNumberCanonical)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            Trace.WriteLine(string.Format("CheckRPMs are all less than passed in?: {0}", result));
            return result;
        }

        private bool CheckRPMsAtLeastOneGreaterThanOrEqualToThosePassedIn(IList<ViewModelFileDescriptor> rpmsToCheck)
        {
            // Returns false for a null or empty list, so an empty list never passes, whereas a
            // null rpmsToCheck at the caller skips the check. Otherwise every given RPM needs an
            // installed RPM of the same construction at or above its version. Example: given app
            // 2.0 and lib 1.1, with app 2.1 and lib 1.0 installed, lib fails and the result is
            // false.
            bool result = false; // assume failure
            if (rpmsToCheck != null && rpmsToCheck.Count > 0)
            {
                lock (installedRPMs)
                {
                    result = true; //assume success
                    foreach (var rpm in rpmsToCheck)
                    {
                        bool found = false;
                        foreach (var installedRPM in installedRPMs.Where(x => x.IsVersionNumberConstructionEqual(rpm)).ToList())
                        {
                            if (installedRPM.VersionNumberCanonical >= rpm.VersionNumberCanonical)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sleeps for the check interval unless the overall time has elapsed.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="upgradeTime"></param>
        /// <param name="sleepTimeSeconds"></param>
        /// <returns>True if the overall time has elapsed</returns>
        private bool WaitFileCheckIntervalAndCheckForTimeout(DateTime startTime, TimeSpan upgradeTime, int sleepTimeSeconds)
        {
            // Example: with a 15-minute limit started at 10:00, a call at 10:14:58 sleeps the
            // interval and returns false; a call at 10:15:03 returns true without sleeping.
            var timedOut = DateTime.Now - startTime > upgradeTime;
            if (!timedOut)
            {
                System.Threading.Thread.Sleep(1000 * sleepTimeSeconds);
            }
            return timedOut;
        }

        /// <summary>
        /// Allow viewmodel to avoid version-y downgrades if not permitted
        /// </summary>
        /// <param name="version"></param>
        /// <param name="isDowngrade">Is a downgrade</param>
        /// <returns></returns>
        protected virtual ViewModelFilesToProcess SquelchUpgrades(KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> version, out bool isDowngrade)
        {
            // The base version installs the entry as given and never reports a same-EVRARIA
            // downgrade; overrides can filter the files and set the flag.
            isDowngrade = false;
            return version.Value;
        }

        protected void ProcessJob(object scanPackLock, CancellationToken cancellationToken, SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> filesToProcess)
        {
            // A new abort context per job ties it to this job's cancellation token.
            this.abortContext = new ViewModelAbortContext(this, cancellationToken);

            foreach (KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> version in filesToProcess)
            {
                bool isFullDowngradeSameEVRARIAFileVersion = false;
                // The flag comes back from SquelchUpgrades and is used for the first subset only.
                ViewModelFilesToProcess fileDescriptors = SquelchUpgrades(version, out isFullDowngradeSameEVRARIAFileVersion);
                    
                // Each subset is installed and verified in turn, in the order given by IPGsRPMs;
                // the same-EVRARIA downgrade flag is cleared after the first subset so that only the
                // first install uses the inverted RPM check.
                foreach (IEnumerable<ViewModelFileDescriptor> fileDescriptorsSubset in fileDescriptors.IPGsRPMs)
                {
                    // fileDescriptors is the whole entry, whose RPM list is used on a same-EVRARIA
                    // downgrade; the subset is what gets copied.
                    UpgradeScanController(version, cancellationToken, fileDescriptors, fileDescriptorsSubset.ToList(), isFullDowngradeSameEVRARIAFileVersion);

                    // only applies to the first one to install....
                    isFullDowngradeSameEVRARIAFileVersion = false; // only applies to the first time through the loop...
                }
            }
            // Runs only after every version and subset has finished without an exception; an
            // exception from any upgrade skips it.
            Restore();
        }

        public abstract SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetFilesToProcess();

        private string GenerateOperationCancelledMessage(SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> filesToProcess)
        {
            // One formatted item per queued version, joined with commas, using the derived class's
            // format with the files' text and the version.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool first = true;
            foreach (var kvp in filesToProcess)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append(String.Format(GenerateOperationCancelledMessageFormat, kvp.Value.ToString(), kvp.Key.VersionCanonical));
            }
            return sb.ToString();
        }

        void JobStop()
        {
            // Cancels at most once per source. The warning is logged only when the progress cell
            // shows a job running.
            if (this.tokenSourceJob != null && !this.tokenSourceJob.IsCancellationRequested)
            {
                if (ProgressInformation.IsInProgress)
                {
                    LogMsg(new ViewModelLogEntryWarning(this, ResourceSharedControls.JobCancellationRequested));
                }
                this.tokenSourceJob.Cancel();
            }
        }

        public bool IsDowngrade
        {
            get
            {
                return this.isDowngrade;
            }
            set
            {
                if (this.isDowngrade != value)
                {
                    this.isDowngrade = value;
                    OnPropertyChanged("IsDowngrade");
                }
            }
        }

        public void Upgrade()
        {
        }

        #region NonObservable support for Sorting on ViewModel (most sort keys are observable in the View but not all)

        public ViewModelFirmwareRecord.SortOrderProgressCell ProgressColumnSortOrder
        {
            get
            {
                return progressColumnSortOrder;
            }
            set
            {
                if (progressColumnSortOrder!= value)
                {
                    progressColumnSortOrder = value;
                    OnPropertyChanged("ProgressColumnSortOrder");
                }
            }
        }
        #endregion

        #region Backing variables

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public bool SyncDomainNotFound
        {
            get { return syncDomainNotFound; }
            set
            {
                if (syncDomainNotFound != value)
                {
                    this.syncDomainNotFound = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.SyncDomainNotFoundFieldName);
                }
            }
        }

        public const string SyncDomainNotFoundFieldName = "SyncDomainNotFound";

        private bool currentVersionSetUsingFetchedRPMs = false;
        protected bool CurrentVersionSetUsingFetchedRPMs
        {
            get { return currentVersionSetUsingFetchedRPMs; }
            set
            {
                if (currentVersionSetUsingFetchedRPMs != value)
                {
                    currentVersionSetUsingFetchedRPMs = value;
                    OnPropertyChanged("CurrentVersionSetUsingFetchedRPMs");
                }
            }
        }

        public List<ViewModelFileDescriptorRPM> InstalledRPMs
        {
            // Returns the live list, not a copy; FetchInstalledRPMs clears and refills it under a
            // lock on the list.
            get { return installedRPMs; }
            private set
            {
                if (installedRPMs != value)
                {
                    installedRPMs = value;
                    OnPropertyChanged("InstalledRPMs");
                }
            }
        }

        /// <summary>
        /// Truncated version reported by the scanner's system-infrastructure entry, set in
        /// SetCurrentVersion.
        /// </summary>
        private CanonicalVersionNumber scannerReportedVersionNumberCanonical;
        public CanonicalVersionNumber ScannerReportedVersionNumberCanonical 
        {
            get { return scannerReportedVersionNumberCanonical; }
            private set
            {
                if (scannerReportedVersionNumberCanonical != value)
                {
                    scannerReportedVersionNumberCanonical = value;
                    OnPropertyChanged("ScannerReportedVersionNumberCanonical");
                }
            }
        }


        private CanonicalVersionNumber currentVersionNumberCanonical;
        public CanonicalVersionNumber CurrentVersionNumberCanonical
        {
            get
            {
                return currentVersionNumberCanonical;
            }
            protected set
            {
                if (currentVersionNumberCanonical != value)
                {
                    currentVersionNumberCanonical = value;
                    OnPropertyChanged("CurrentVersionNumberCanonical");
                }
            }
        }
        
        private string currentVersion;
        public string CurrentVersion
        {
            get
            {
                return currentVersion;
            }
            set
            {
                if (currentVersion != value)
                {
                    currentVersion = value;
                    OnPropertyChanged(CurrentVersionFieldName);
                    // A new current version can turn the selection into a downgrade and changes
                    // whether the checkboxes are enabled.
                    SetIsDowngrade();
                    UpdateIsUpgradeCheckBoxEnabled(); // takes parent.IsAtLeastOneJobInProgress into account as well
                }
            }
        }
        public const string CurrentVersionFieldName = "CurrentVersion";

        private bool upgrading = false;
        public bool Upgrading
        {
            get
            {
                return upgrading;
            }
            set
            {
                if (upgrading != value)
                {
                    upgrading = value;
                    OnPropertyChanged("Upgrading");
                }
            }
        }

        private bool finished = false;
        public bool Finished
        {
            get
            {
                return finished;
            }
            set
            {
                if (finished != value)
                {
                    finished = value;
                    OnPropertyChanged("Finished");
                }
            }
        }

        private string buttonName = null;
        public string ButtonName
        {
            get
            {
                return buttonName;
            }
            set
            {
                if (buttonName != value)
                {
                    buttonName = value;
                    OnPropertyChanged("ButtonName");
                }
            }
        }

        /// <summary>
        /// The bound list shown to the user, and the full list from the version map;
        /// AdjustAvailableVersions rebuilds the shown list from the full one.
        /// </summary>
        public System.ComponentModel.BindingList<string> availableVersions;
        public List<string> availableVersionsOriginal;

        private string selectedVersion;

        public string SelectedVersion
        {
            get
            {
                return selectedVersion;
            }

            set
            {
                if (selectedVersion != value)
                {
                    selectedVersion = value;
                    try
                    {
                        // Text that does not parse leaves the truncated selection null, which
                        // makes IsDowngrade false.
                        SelectedCanonicalVersionTruncated = new CanonicalVersionNumber(false, value, 2);
                    }
                    catch (Exception)
                    {
                        SelectedCanonicalVersionTruncated = null;
                    }
                    finally
                    {
                        // Runs even when parsing failed, so IsDowngrade is recomputed for every
                        // new selection.
                        SetIsDowngrade();
                    }
                    // Looks up the map entry for the new text to refresh the engineering-version
                    // enable.
                    SetSelectedMapRecord(value);

                    OnPropertyChanged("SelectedVersion");
                }
            }
        }


        private void SetIsDowngrade()
        {
            // Example: a selected 4.1 against a current version whose truncated form is 4.2 is a
            // downgrade. When either side is missing, it is not a downgrade.
            IsDowngrade = SelectedCanonicalVersionTruncated != null && currentVersionNumberCanonical != null && SelectedCanonicalVersionTruncated < currentVersionNumberCanonical.Truncated;
        }

        private CanonicalVersionNumber selectedCanonicalVersionTruncated;
        public CanonicalVersionNumber SelectedCanonicalVersionTruncated
        {
            get
            {
                return selectedCanonicalVersionTruncated;
            }

            set
            {
                if (selectedCanonicalVersionTruncated != value)
                {
                    selectedCanonicalVersionTruncated = value;
                    OnPropertyChanged("SelectedCanonicalVersionTruncated");
                }
            }
        }


        public ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus ConnectionStatus
        {
            get
            {
                return connectionStatus;
            }
            set
            {
                if (connectionStatus != value)
                {
                    connectionStatus = value;
                    OnPropertyChanged("ConnectionStatus");
                }
            }
        }


        public ViewModelProgressCell ProgressInformation
        {
            get
            {
                return progressInformation;
            }
            set
            {
                if (progressInformation != value)
                {
                    progressInformation = value;
                    OnPropertyChanged(ProgressInformationFieldName);
                }
            }
        }

        public const string ProgressInformationFieldName = "ProgressInformation";

        public bool IsEngineeringVersionSelected
        {
            get
            {
                return isEngineeringVersionSelected;
            }
            set
            {
                if (isEngineeringVersionSelected != value)
                {
                    isEngineeringVersionSelected = value;
                    OnPropertyChanged("IsEngineeringVersionSelected");
                }
            }
        }

        public bool IsEngineeringVersionEnabled
        {
            get
            {
                return isEngineeringVersionEnabled;
            }
            set
            {
                if (isEngineeringVersionEnabled != value)
                {
                    isEngineeringVersionEnabled = value;
                    // Updated before the notification, so the dependent checkbox state is already
                    // set when listeners run.
                    UpdateIsEngineeringVersionSelectedCheckBoxEnabled();
                    OnPropertyChanged("IsEngineeringVersionEnabled");
                }
            }
        }

        public ViewModelDisableButtonCell ButtonStateInformation
        {
            get
            {
                return buttonStateInformation;
            }
            set
            {
                if (buttonStateInformation != value)
                {
                    buttonStateInformation = value;
                    OnPropertyChanged("ButtonStateInformation");
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public void LocalizeText()
        {
            // Only the button cell holds localized text here.
            ButtonStateInformation.LocalizeText();
        }

        #endregion

        public bool SetVisibility(string visibilityFilterText, System.Globalization.CultureInfo culture)
        {

            // An empty filter or an unnamed record matches; otherwise a case-insensitive substring
            // test under the given culture decides. Example: the filter lab matches Lab-Scanner-2.
            // Emulators stay hidden whatever the filter.
            bool isNameMatched = (!string.IsNullOrEmpty(visibilityFilterText)) && (!string.IsNullOrEmpty(name)) ? name.Contains(visibilityFilterText, culture, System.Globalization.CompareOptions.IgnoreCase) : true;
            IsVisible = isNameMatched && !IsScannerEmulator;
            return IsVisible;
        }

        public UInt32 StatScanner
        {
            get
            {
                return statScanner;
            }
            set
            {
                if (statScanner != value)
                {
                    statScanner = value;
                    OnPropertyChanged("StatScanner");
                }
            }
        }

        public ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus DecodedStatsScanner
        {
            get
            {
                return decodedStatsScanner;
            }
            set
            {
                if (decodedStatsScanner != value)
                {
                    decodedStatsScanner = value;
                    OnPropertyChanged("DecodedStatsScanner");
                    DecodedStatsImage = GetStatusImage(value);
                    // BUSY disables the row as well as UNAVAILABLE, and the setter cascades into
                    // the checkbox enables.
                    IsDisabledByUnavailability = (decodedStatsScanner == ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.UNAVAILABLE) || (decodedStatsScanner == ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.BUSY);
                }
            }
        }

        private List<ControllerVersionInfo> controllerVersionInfo;
        [Browsable(false)]
        public List<ControllerVersionInfo> ControllerVersionInfo
        {
            get
            {
                return controllerVersionInfo;
            }
            set
            {
                if (controllerVersionInfo != value)
                {
                    controllerVersionInfo = value;
                    OnPropertyChanged(ControllerVersionInfoFieldName);
                    // Any entry flagged as an emulator marks the whole record as one.
                    ControllerVersionInfo emulatorVersionInfo = controllerVersionInfo?.Where(x => x.IsScannerEmulator == true).FirstOrDefault();
                    this.IsScannerEmulator = emulatorVersionInfo != null;
                    // Hidden directly, without going through SetVisibility.
                    if (IsScannerEmulator) { this.IsVisible = false; }
                    if (controllerVersionInfo != null)
                    {
                        // Arriving version info clears the found-but-no-info flag and starts a
                        // fresh RPM fetch, which ends in SetCurrentVersion.
                        this.SyncDomainFoundButVersionInfoNotFound = false;
                        FetchInstalledRPMs();
                    }
                }
            }
        }

        /// <summary>
        /// Update   ScannerReportedVersionNumberCanonical , CurrentVersionNumberCanonical  and CurrentVersion
        /// Invoke AdjustAvalableVersions
        /// </summary>
        /// <param name="useRPMInformation"></param>
        private void SetCurrentVersion(bool useRPMInformation)
        {
            // The Linux system-infrastructure entry supplies the reported version.
            // ControllerVersionInfo must be non-null here, because the query reads it.
            var controllerSoftwareComponentInformation = ControllerVersionInfo.Where(x => x.IsLinuxSystemInfrastructure == true).FirstOrDefault();

            // The old text is kept to decide at the end whether the list needs rebuilding.
            string currentVersion = this.CurrentVersion;
            // Written to the field, so no change notification is raised for this property.
            this.scannerReportedVersionNumberCanonical = controllerSoftwareComponentInformation?.VersionNumberCanonical.Truncated;
            string truncatedCurrentVersionFromSPK = controllerSoftwareComponentInformation != null ? controllerSoftwareComponentInformation.VersionNumberCanonical.UserDisplayInGridAsCurrentVersion : string.Empty;

            ControllerVersionInfo finalCurrentVersion = null;
            bool oneIsSet = false;

            if (useRPMInformation && !String.IsNullOrEmpty(truncatedCurrentVersionFromSPK))
            {
                // iterate through RPMs on Scanner..., see if there are any RPMs that identify the version of the available versions, and also the RPMs are present
                SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles = new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess>();
                // Copies the parent's map into a local sorted one, so the walk below runs in
                // ascending version order.
                foreach (var kvp in Parent.GetMapVersionsFiles())
                {
                    mapVersionsFiles.Add(kvp.Key, kvp.Value);
                }

                if (mapVersionsFiles != null)
                {
                    // Among the versions whose EVRARIA equals the reported one, the last whose RPMs
                    // are all installed wins, walking in ascending order and stopping at the first
                    // miss after a match. Example: 4.1 and 4.2 both match but the RPMs of 4.3 are
                    // missing, so 4.2 is chosen.
                    foreach (var kvp in mapVersionsFiles)
                    {
                        if (kvp.Value.EVRARIACanonicalVersionNumberTruncated == this.scannerReportedVersionNumberCanonical)
                        {
                            // ContainsRPMs checks this entry's RPMs against the installed list.
                            var rpmsContained = kvp.Value.ContainsRPMs(this.InstalledRPMs);
                            if (rpmsContained)
                            {
                                finalCurrentVersion = kvp.Key;
                            }
                            else if ((finalCurrentVersion != null) && !rpmsContained)
                            {
                                break;
                            }
                        }
                    }
                }
                oneIsSet = true;
            }

            // Without a matching version entry, the scanner-reported truncated version and its
            // display text are used.
            this.CurrentVersionNumberCanonical = finalCurrentVersion != null ? finalCurrentVersion.VersionNumberCanonical : this.scannerReportedVersionNumberCanonical;
            this.CurrentVersion = finalCurrentVersion != null ? finalCurrentVersion.VersionNumberCanonical.UserDisplayInGridAsCurrentVersion : truncatedCurrentVersionFromSPK;

            // Compared with the 3.7 minimum.
            IsDisabledByVersionTooLow = (this.CurrentVersionNumberCanonical < MinimumUpgradableVersion.VersionNumberCanonical);
            // Set whenever fetched RPMs were consulted, even if no version matched; IsUpgradable
            // waits for this flag.
            if (oneIsSet) { CurrentVersionSetUsingFetchedRPMs = true; }

            // The list is rebuilt only when the shown version text changed, and then the first
            // entry is selected.
            if (currentVersion != this.CurrentVersion)
            {
                AdjustAvailableVersions(finalCurrentVersion != null ? finalCurrentVersion : controllerSoftwareComponentInformation, true);
            }
        }

        private void AdjustAvailableVersions(string version, bool setSelectedVersionToTopOfListOfAvailableVersions)
        {
            try
            {
                // An empty version leaves the list alone, and any parse error is swallowed.
                if (!string.IsNullOrEmpty(version))
                {
                    ControllerVersionInfo versionInfo = new ControllerVersionInfo(string.Empty, string.Empty, version, false);
                    AdjustAvailableVersions(versionInfo, setSelectedVersionToTopOfListOfAvailableVersions);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SetIsDisabledDeselectForUpgrade()
        {
            // Disables version selection and deselects the row when any of the three conditions
            // holds.
            IsDisabledByVersion = IsDisableableByVersion || IsScannerEmulator || IsDisabledByVersionTooLow;
            if (IsDisableableByVersion || IsScannerEmulator || IsDisabledByVersionTooLow)
            {
                this.IsControllerSelectedForUpgrade = false;
            }
        }


        /// <summary>
        /// If current version is known, adjust the list of available versions to show the higher versions (and the lower ones down to the minimum when downgrading is allowed).
        /// Finally, select the top of the list if the current selection is no longer valid.
        /// </summary>
        private void AdjustAvailableVersions(ControllerVersionInfo currentControllerVersion, bool setSelectedVersionToTopOfListOfAvailableVersions)
        {
            BindingList<string> newAvailableVersions;
            // Example: a current version of 4.2 with originals 3.5, 4.1, 4.2 and 4.3 gives 4.3
            // alone, or 4.1 then 4.3 with downgrading allowed. 3.5 is below the 3.7 minimum and
            // 4.2 is the current version. A null current version changes nothing.
            if (currentControllerVersion != null)
            {
                newAvailableVersions = new BindingList<string>();
                
                foreach (string strVersion in availableVersionsOriginal)
                {
                    ControllerVersionInfo availableVersion = new ControllerVersionInfo(string.Empty, string.Empty, strVersion, false);
                    if (availableVersion.VersionNumberCanonical != currentControllerVersion.VersionNumberCanonical.Truncated) //  The current version, in its full canonical format, is compared truncated.
                    {
                        if (availableVersion > currentControllerVersion)
                        {
                            newAvailableVersions.Add(availableVersion.VersionCanonical);
                        }
                        else if (availableVersion < currentControllerVersion && parent.AllowDowngrading && (availableVersion >= MinimumUpgradableVersion))
                        {
                            newAvailableVersions.Add(availableVersion.VersionCanonical);
                        }
                    }
                }

                if (newAvailableVersions.Count == 0)
                {
                    SetIsDisabledDeselectForUpgrade();
                    // A placeholder entry keeps the list non-empty, so the first entry can still
                    // be selected.
                    newAvailableVersions.Add("--");
                }
                else
                {
                    IsDisabledByVersion = false;
                }

                // The list and selection are replaced through Invoke, since this can run from the
                // RPM fetch task.
                Invoke(new System.Action(() => {
                    this.AvailableVersions = newAvailableVersions;
                        // Read after the list swap, so it reflects the latest user choice.
                        string currentValidSelectedVersion = SelectedVersion;
                        if (!string.IsNullOrEmpty(currentValidSelectedVersion))
                        {
                            try
                            {
                                CanonicalVersionNumber selectedVersionNumber = new CanonicalVersionNumber(false, currentValidSelectedVersion, 2);
                                // With downgrading off, a selection below the current version is
                                // dropped in favour of the first entry.
                                if (!parent.AllowDowngrading)
                                {
                                    if (selectedVersionNumber.Truncated < currentControllerVersion.VersionNumberCanonical.Truncated)
                                    {
                                        setSelectedVersionToTopOfListOfAvailableVersions = true;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                setSelectedVersionToTopOfListOfAvailableVersions = true;
                            }
                        }
                        else
                        {
                            setSelectedVersionToTopOfListOfAvailableVersions = true;
                        }
                        // The first entry is taken when the selection is empty, does not parse, or
                        // is below the current version while downgrading is off.
                        this.SelectedVersion =  setSelectedVersionToTopOfListOfAvailableVersions ? AvailableVersions[0] : currentValidSelectedVersion;
                    }
                ));
            }
        }

        public BindingList<string> AvailableVersions
        {
            get
            {
                return availableVersions;
            }

            set
            {
                if (availableVersions != value)
                {
                    availableVersions = value;
                    OnPropertyChanged("AvailableVersions");
                }
            }
        }

        public bool IsInControllersCollection
        {
            get
            {
                return isInControllersCollection;
            }
            set
            {
                if (isInControllersCollection != value)
                {
                    isInControllersCollection = value;
                    OnPropertyChanged("IsInControllersCollection");
                }
            }
        }

        public bool IsDisabledByVersion
        {
            get
            {
                return isDisabledByVersion;
            }

            set
            {
                if (isDisabledByVersion != value)
                {
                    isDisabledByVersion = value;
                    OnPropertyChanged("IsDisabledByVersion");
                    // Recomputes the dependent enables after each change.
                    UpdateIsUpgradeCheckBoxEnabled();
                }
            }
        }

        /// <summary>
        /// Image associated with connection status
        /// </summary>
        public byte[] DecodedStatsImage
        {
            get
            {
                return decodedStatsImage;
            }

            set
            {
                if (decodedStatsImage != value)
                {
                    decodedStatsImage = value;
                    OnPropertyChanged("DecodedStatsImage");
                }
            }
        }

        protected SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> MapVersionsFiles { get { return mapVersionsFiles; } }

        protected KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> SelectedMapRecord { get { return selectedMapRecord; } }
 
        /// <summary>
        /// Returns one of the four images
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private byte[] GetStatusImage(ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus status)
        {
            // Maps each of the four connection statuses to the parent's image; any other value
            // yields null.
            switch (status)
            {
                case ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.UNAVAILABLE: return this.parent.ImgUnAvail;
                case ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.AVAILABLE:   return this.parent.ImgAvail;
                case ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.BUSY:        return this.parent.ImgBusy;
                case ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.READY:       return this.parent.ImgReadyToGo;
            }
            return null;
        }
        #region Backing variables

        public string StatusLog
        {
            get
            {
                return statusLog;
            }
            set
            {
                if (statusLog != value)
                {
                    statusLog = value;
                    OnPropertyChanged("StatusLog");
                }
            }
        }

        public ViewModelLogControl ViewModelLogControl
        {
            get
            {
                return viewModelLogControl;
            }

            set
            {
                if (viewModelLogControl != value)
                {
                    viewModelLogControl = value;
                    OnPropertyChanged("ViewModelLogControl");
                }
            }
        }


        public const string IsDisabledByUnavailabilityFieldName = "IsDisabledByUnavailability";

        private bool isDisabledByUnavailability = false;
        public bool IsDisabledByUnavailability
        {
            get
            {
                return isDisabledByUnavailability;
            }

            set
            {
                if (isDisabledByUnavailability != value)
                {
                    isDisabledByUnavailability = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsDisabledByUnavailabilityFieldName);
                    UpdateIsUpgradeCheckBoxEnabled(); // takes parent.IsAtLeastOneJobInProgress into account as well
                }
            }
        }

        public ILoggingWindow LoggingWindow
        {
            get
            {
                return loggingWindow;
            }
            set
            {
                if (loggingWindow != value)
                {
                    loggingWindow = value;
                    OnPropertyChanged("LoggingWindow");
                }
            }
        }

        public bool IsEngineeringVersionSelectedCheckBoxEnabled
        {
            get
            {
                return isEngineeringVersionSelectedCheckBoxEnabled;
            }

            set
            {
                if (isEngineeringVersionSelectedCheckBoxEnabled != value)
                {
                    isEngineeringVersionSelectedCheckBoxEnabled = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsEngineeringVersionSelectedCheckBoxEnabledFieldName);
                }
            }
        }
        public const string IsEngineeringVersionSelectedCheckBoxEnabledFieldName = "IsEngineeringVersionSelectedCheckBoxEnabled";

        public bool IsUpgradeCheckBoxEnabled
        {
            get
            {
                return isUpgradeCheckBoxEnabled;
            }

            set
            {
                if (isUpgradeCheckBoxEnabled != value)
                {
                    isUpgradeCheckBoxEnabled = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsUpgradeCheckBoxEnabledFieldName);
                }
            }
        }
        public const string IsUpgradeCheckBoxEnabledFieldName = "IsUpgradeCheckBoxEnabled";
        public bool IsAvailableVersionsComboBoxEnabled
        {
            get
            {
                return isAvailableVersionsComboBoxEnabled;
            }

            set
            {
                if (isAvailableVersionsComboBoxEnabled != value)
                {
                    isAvailableVersionsComboBoxEnabled = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsAvailableVersionsComboBoxEnabledFieldName);
                }
            }
        }
        public const string IsAvailableVersionsComboBoxEnabledFieldName = "IsAvailableVersionsComboBoxEnabled";
        #endregion
        public UInt32 Sdh
        {
            get
            {
                return sdh;
            }
            set
            {
                if (sdh != value)
                {
                    sdh = value;
                    // A real handle means the sync domain was found, so the not-found flag is
                    // cleared.
                    if (sdh != 0)
                    {
                        SyncDomainNotFound = false;
                    }
                    OnPropertyChanged("Sdh");
                }
            }
        }

        public bool IsScannerEmulator
        {
            get
            {
                return isScannerEmulator;
            }
            set
            {
                if (this.isScannerEmulator != value)
                {
                    this.isScannerEmulator = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsScannerEmulatorFieldName);
                }
            }
        }

        public bool IsVersionSelectionComboBoxEnabled
        {
            get
            {
                return isVersionSelectionComboBoxEnabled;
            }

            set
            {
                if (isVersionSelectionComboBoxEnabled != value)
                {
                    isVersionSelectionComboBoxEnabled = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsVersionSelectionComboBoxEnabledFieldName);
                }
            }
        }

        public bool IsControllerSelectedForUpgrade
        {
            get
            {
                return isControllerSelectedForUpgrade;
            }
            set
            {
                if (isControllerSelectedForUpgrade != value)
                {
                    isControllerSelectedForUpgrade = value;
                    // Deselecting also clears the engineering choice, so it cannot carry over to a
                    // later job.
                    if (!isControllerSelectedForUpgrade)
                    {
                        this.IsEngineeringVersionSelected = false;
                    }
                    OnPropertyChanged(ViewModelFirmwareRecord.IsControllerSelectedForUpgradeFieldName);
                }
            }
        }

        public ScanPackLib.SyncDomainInformation ScannerInfo
        {
            get
            {
                return scannerInfo;
            }
            set
            {
                // Compared with Equals on the struct, so any changed field counts. A non-empty
                // laser IP address triggers an RPM fetch.
                if (!this.scannerInfo.Equals(value))
                {
                    scannerInfo = value;
                    if (!String.IsNullOrEmpty(scannerInfo.m_LaserIpaddress))
                    {
                        FetchInstalledRPMs();
                    }
                    OnPropertyChanged(ScannerInfoFieldName);
                }
            }
        }

        /// <summary>
        /// Pure virtual method answers whether or not the scanner described by this record is an EVRARIA or an RPM discoveredScannerRecord.
        /// </summary>
        public abstract bool IsUpgradeFirmware { get; }

        private void UpdateIsEngineeringVersionSelectedCheckBoxEnabled()
        {
            // Needs both an engineering build for the selected version and an enabled upgrade
            // checkbox.
            IsEngineeringVersionSelectedCheckBoxEnabled = IsEngineeringVersionEnabled && IsUpgradeCheckBoxEnabled;
        }

        private void UpdateIsUpgradeCheckBoxEnabled()
        {
            // Full firmware records also need a known current version and no version-based
            // disable. RPM records only need the parent to allow selection and the scanner to be
            // available. The engineering checkbox and the version combo box are refreshed
            // afterwards.
            if (IsUpgradeFirmware)
            {
                IsUpgradeCheckBoxEnabled = !IsDisabledByVersion && !IsDisabledByUnavailability && !IsDisabledByVersionTooLow && !parent.IsAtLeastOneJobInProgress && parent.IsCheckBoxColumnsEnabled && !string.IsNullOrEmpty(currentVersion);
            }
            else
            {
                IsUpgradeCheckBoxEnabled = !parent.IsAtLeastOneJobInProgress && parent.IsCheckBoxColumnsEnabled && !IsDisabledByUnavailability;
            }
            UpdateIsEngineeringVersionSelectedCheckBoxEnabled();
            UpdateIsAvailableVersionsComboBoxEnabled();
        }

        private void UpdateIsAvailableVersionsComboBoxEnabled()
        {
            // The same conditions as a firmware record's upgrade checkbox, but without
            // IsDisabledByVersion, so the combo box stays usable when only the version list
            // disables the row.
            IsAvailableVersionsComboBoxEnabled = !IsDisabledByUnavailability && !IsDisabledByVersionTooLow && !parent.IsAtLeastOneJobInProgress && parent.IsCheckBoxColumnsEnabled && !string.IsNullOrEmpty(currentVersion);
        }
        
        #region Backing variables

        private SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles;
        private KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> selectedMapRecord;
        /// <summary>
        /// Highest-version entry of the running job, captured by JobStart for the success message.
        /// </summary>
        private KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> capturedSelectedMapRecord;
        private ViewModelFirmwareUpgrade parent;
        private UInt32 outgoingIPAddress;
        private UInt32 statScanner;
        private ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus decodedStatsScanner;
        private byte[] decodedStatsImage;
        private ViewModelLogControl viewModelLogControl = null;
        private bool isRowDisabled;

        /// <summary>
        /// Set by SetIsConnectedAtStartFlag during an upgrade and read by UnlockAndCloseSyncDomain.
        /// </summary>
        private bool isConnectedAtStart = false;

        #endregion

        public bool IsRowDisabled
        {
            get
            {
                return this.isRowDisabled;
            }
            set
            {
                if (isRowDisabled != value)
                {
                    isRowDisabled = value;
                    OnPropertyChanged("IsRowDisabled");
                }
            }
        }

        public bool PollingThreadRecord
        {
            get
            {
                return pollingThreadRecord;
            }
            set
            {
                if (pollingThreadRecord != value)
                {
                    pollingThreadRecord = value;
                    OnPropertyChanged("PollingThreadRecord");
                }
            }
        }
        private bool pollingThreadRecord = false;

        public UInt32 OutgoingIPAddress
        {
            get
            {
                return outgoingIPAddress;
            }

            set
            {
                if (outgoingIPAddress != value)
                {
                    outgoingIPAddress = value;
                    OnPropertyChanged("OutgoingIPAddress");
                }
            }
        }

        /// <summary>
        /// Fetch "rpm.sh" from the scanner in another thread.
        /// </summary>
        protected void FetchInstalledRPMs()
        {
            // Does nothing without a laser IP address. Only one fetch per record runs at a time,
            // and the counter is decremented once, either in a catch below when setup fails or in
            // the task's finally.
            string iPAddressAsString = scannerInfo.m_LaserIpaddress;
            if (!String.IsNullOrEmpty(iPAddressAsString))
            {
                if (Interlocked.Increment(ref fetchCount) > 1)
                {
                    Interlocked.Decrement(ref fetchCount);
                    return;
                }

                try
                {
                    bool atLeastOneInstalledRPM = false;

                    // Parse failures land in the FormatException or ArgumentNullException handlers
                    // below, before any task starts.
                    IPAddress ipAddress = IPAddress.Parse(iPAddressAsString);



                    // Builds the request for the scanner's rpm.sh CGI script over plain HTTP on
                    // the default port.
                    UriBuilder uriBuilder = new UriBuilder("http", ipAddress.ToString(), -1, "/cgi-bin/rpm.sh");
                    Task.Run(() =>
                    {
                        try
                        {


                            // Uses the parent's HTTP client for this record's outgoing address and
                            // waits at most 5 seconds for the response.
                            Task<HttpResponseMessage> httpResponse = parent.FetchHttpClient(OutgoingIPAddress).GetAsync(uriBuilder.Uri);
                            if (httpResponse.Wait(5000))
                            {
                                // Recovery after a timeout is logged once.
                                if (webResponseTimedOutLastTime)
                                {
                                    webResponseTimedOutLastTime = false;
                                    LogMsg(string.Format(ResourceSharedControls.FormatWebRequestWasSubsequentlyOnTime, iPAddressAsString), EventsMsgType.Warning);
                                }

                                var httpResponseMessage = httpResponse.Result;
                                if (httpResponseMessage.IsSuccessStatusCode)
                                {

                                    // Recovery after an unsuccessful status is logged once.
                                    if (webResponseUnsuccessfulLastTime)
                                    {
                                        webResponseUnsuccessfulLastTime = false;
                                        LogMsg(string.Format(ResourceSharedControls.FormatWebRequestWasSubsequentlySuccessful, iPAddressAsString), EventsMsgType.Warning);
                                    }

                                    Stream webPageContent = httpResponseMessage.Content.ReadAsStreamAsync().Result;

                                    // The list is cleared and refilled under its own lock, so the
                                    // RPM checks never see it half-built.
                                    lock (installedRPMs)
                                    {
                                        installedRPMs.Clear();

                                        using (StreamReader reader = new StreamReader(webPageContent))
                                        {
                                            while (!reader.EndOfStream)
                                            {
                                                var line = reader.ReadLine().Trim();
                                                // Blank lines and the Done. terminator are skipped.
                                                // Lines that do not parse as an RPM descriptor are
                                                // dropped without a message.
                                                if (!string.IsNullOrEmpty(line) && !line.Equals("Done."))
                                                {
                                                    try
                                                    {
                                                        ViewModelFileDescriptorRPM version = new ViewModelFileDescriptorRPM(loggingWindow, line);
                                                        installedRPMs.Add(version);
                                                        atLeastOneInstalledRPM = true;
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Makes the next successful fetch log a recovery warning.
                                    webResponseUnsuccessfulLastTime = true;
                                    LogMsg(string.Format(ResourceSharedControls.FormatWebRequestWasNotSuccessful, iPAddressAsString, httpResponseMessage.ReasonPhrase), EventsMsgType.Warning);
                                }
                            }
                            else
                            {
                                webResponseTimedOutLastTime = true;
                                LogMsg(string.Format(ResourceSharedControls.FormatWebRequestTimedOut, iPAddressAsString), EventsMsgType.Warning);
                            }
                        }
                        catch (AggregateException)
                        {
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            Interlocked.Decrement(ref fetchCount);
                            // Runs after every fetch, whether it failed or not. Installed-RPM
                            // matching is used only for firmware records that got at least one
                            // RPM; otherwise the reported version alone is used.
                            SetCurrentVersion(this.IsUpgradeFirmware && atLeastOneInstalledRPM);   // sideeffect
                        }
                    });
                }
                catch (UriFormatException ex)
                {
                    // Undoes the increment, since no task will reach the finally that would do it.
                    Interlocked.Decrement(ref fetchCount);
                    LogMsg(FormatFetchInstalledRPMsExceptionMessage(ResourceSharedControls.FormatFetchInstalledRPMsExceptionCaughtUriFormatException, iPAddressAsString, ex), EventsMsgType.Error);
                }
                catch (ArgumentNullException ex)
                {
                    Interlocked.Decrement(ref fetchCount);
                    LogMsg(FormatFetchInstalledRPMsExceptionMessage(ResourceSharedControls.FormatFetchInstalledRPMsExceptionCaughtArgumentNullException, iPAddressAsString, ex), EventsMsgType.Error);
                }
                catch (FormatException ex)
                {
                    Interlocked.Decrement(ref fetchCount);
                    LogMsg(FormatFetchInstalledRPMsExceptionMessage(ResourceSharedControls.FormatFetchInstalledRPMsExceptionCaughtFormatException, iPAddressAsString, ex), EventsMsgType.Error);
                }
                catch (Exception ex)
                {
                    Interlocked.Decrement(ref fetchCount);
                    LogMsg(FormatFetchInstalledRPMsExceptionMessage(ResourceSharedControls.FormatFetchInstalledRPMsExceptionCaught, iPAddressAsString, ex), EventsMsgType.Error);
                }
            }
        }

        protected string FormatFetchInstalledRPMsExceptionMessage(string format, string iPAddressAsString, Exception exception)
        {
            return string.Format(format, iPAddressAsString, exception.Message);
        }

        public bool IsUpgradable(CanonicalVersionNumber maximumUpgradableVersionNumberCanonical)
        {
            // Waits up to 30 seconds, checking once a second after each pause, for a version set
            // from fetched RPMs; an emulator stops the wait at once. On success, the current and
            // maximum versions go to InformUpgradableVersionNumber. Otherwise a warning says
            // whether the current version was missing or the RPM fetch did not finish in time.
            bool isUpgradable = false;
            DateTime startTime = DateTime.Now;
            var ignoreAfterTime = new TimeSpan(0, 0, 30);
            while (!WaitFileCheckIntervalAndCheckForTimeout(startTime, ignoreAfterTime, 1))
            {
                if (this.IsScannerEmulator) { break; }
                if (currentVersionSetUsingFetchedRPMs)
                {
                    isUpgradable = true;
                    break;
                }
            }
            if (!isUpgradable)
            {
                if (CurrentVersionNumberCanonical == null)
                {
                    LogMsg(new ViewModelLogEntryWarning(this, ResourceSharedControls.FormatCouldntCheckUpgradabilityDueToCurrentVersionNotBeingSet, Name, ResourceSharedControls.FirmwareUpgradeColumnHeaderCurrentVersion));
                }
                else
                {
                    LogMsg(new ViewModelLogEntryWarning(this, ResourceSharedControls.FormatCouldntCheckUpgradabilityDueToRPMFetchProblemTimeout, ViewModelFirmwareUpgrade.ControllerFamilyName, Name, ScannerInfo.m_LaserIpaddress));
                }
            }
            else
            {
                iScanControllers.InformUpgradableVersionNumber(CurrentVersionNumberCanonical, maximumUpgradableVersionNumberCanonical, Name);
            }
            return false;
        }

        public bool IsDisabledByVersionTooLow
        {
            get
            {
                return isDisabledByVersionTooLow;
            }
            set
            {
                if (isDisabledByVersionTooLow != value)
                {
                    isDisabledByVersionTooLow = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.IsDisabledByVersionTooLowFieldName);
                }
            }
        }
        public const string IsDisabledByVersionTooLowFieldName = "IsDisabledByVersionTooLow";

        public bool SyncDomainFoundButVersionInfoNotFound
        {
            get { return syncDomainFoundButVersionInfoNotFound; }
            set
            {
                if (syncDomainFoundButVersionInfoNotFound != value)
                {
                    syncDomainFoundButVersionInfoNotFound = value;
                    OnPropertyChanged(ViewModelFirmwareRecord.SyncDomainFoundButVersionInfoNotFoundFieldName);
                }
            }
        }

        #region Backing variables

        private ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus connectionStatus;

        private bool isDisabledByVersionTooLow;
        private bool isDisabledByVersion;
        private bool isEngineeringVersionSelectedCheckBoxEnabled;
        private bool isUpgradeCheckBoxEnabled;
        private bool isAvailableVersionsComboBoxEnabled;

        private bool isInControllersCollection;

        private bool isVisible;

        /// <summary>
        /// Statistical information about progress bar status and progress.
        /// </summary>
        private ViewModelProgressCell progressInformation;

        /// <summary>
        /// Encapsulates enable/disalbe and text label info (binding to the upgrade button itself).
        /// </summary>
        private ViewModelDisableButtonCell buttonStateInformation;

        private bool isVersionSelectionComboBoxEnabled;

        private bool isControllerSelectedForUpgrade;

        private bool isEngineeringVersionSelected;
        public const string IsControllerSelectedForUpgradeFieldName = "IsControllerSelectedForUpgrade";

        private bool isEngineeringVersionEnabled;

        #endregion

        public const string IsVersionSelectionComboBoxEnabledFieldName = "IsVersionSelectionComboBoxEnabled";
        /// <summary>
        /// Matches the name ProgressInformation_PropertyChanged raises when the cell's IsInProgress
        /// changes.
        /// </summary>
        public const string ProgressInformationIsInProgressFieldName = "ProgressInformationIsInProgress";
        public const string ControllerVersionInfoFieldName = "ControllerVersionInfo";
        public const string ScannerInfoFieldName = "ScannerInfo";
    }
}
