/*
 * Opens the firmware dialogs (password, apply-RPM and scanner upgrade) for the host application
 * and runs two one-shot timers around them. A hotkey enables the apply-RPM button for 15 seconds.
 * A requested upgrade check runs on a timer thread 5 seconds after the last request. The form
 * given to SetLoggingForm is shared by all of it: it owns the password dialog and message boxes,
 * receives error text when it implements ILoggingWindow, and is cast to IScanControllers for
 * callers. ScanPackLock and the ignored version number are the other shared state, read by the
 * dialogs' view models and by the timed check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using FirmwareUpdate.EventArguments;
using FirmwareUpdate.Exceptions;
using FirmwareUpdate.Interfaces;
using FirmwareUpdate.Properties;
using FirmwareUpdate.Resources;
using FirmwareUpdate.Views;
using FirmwareUpdateUtilities;
using Utilities;
using Settings = FirmwareUpdate.Properties.Settings;
using System.Timers;
using FirmwareUpdateUtilities.Interfaces;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    public class FirmwareUpgradeManager : ViewModelBase, ICultureChanged
    {
        /// <summary>
        /// Returns one shared manager, created under syncObject on first access so two threads
        /// cannot each build one.
        /// </summary>
        public static FirmwareUpgradeManager Instance
        {
            get
            {
                // ReSharper disable once InconsistentlySynchronizedField
                lock (syncObject)
                {
                    if (instance == null)
                    {
                        instance = new FirmwareUpgradeManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// One-shot timer that turns the apply-RPM button state off again 15 seconds after the last
        /// hotkey.
        /// </summary>
        private System.Timers.Timer timerApplyRPMButtonStateEnabledClear;
        /// <summary>
        /// One-shot timer that delays PerformCheckForUpgrade by 5 seconds after CheckForUpgrade.
        /// </summary>
        private System.Timers.Timer timerUpgradeCheck;

        /// <summary>
        /// Builds a stopped timer that fires once per Start: 15 seconds becomes 15000 ms, and
        /// AutoReset false keeps it from repeating. Elapsed is raised on a thread-pool thread
        /// because no SynchronizingObject is set.
        /// </summary>
        private System.Timers.Timer TimerConstructDisabledOneShot(uint delaySeconds, ElapsedEventHandler eventHandler)
        {
            System.Timers.Timer timerObject = new System.Timers.Timer(delaySeconds * 1000d);
            timerObject.Elapsed += eventHandler;
            timerObject.Enabled = false;
            timerObject.AutoReset = false;
            return timerObject;
        }

        private uint ApplyRPMButtonStateEnabledClearPeriodSeconds = 15;
        private uint TimerUpgradeCheckPeriodSeconds = 5;
        public FirmwareUpgradeManager()
            : base()
        {
            scanPackLock = new object();
            timerApplyRPMButtonStateEnabledClear = TimerConstructDisabledOneShot(ApplyRPMButtonStateEnabledClearPeriodSeconds, TimerApplyRPMButtonStateEnabledClear_Elapsed);
            timerUpgradeCheck = TimerConstructDisabledOneShot(TimerUpgradeCheckPeriodSeconds, TimerUpgradeCheck_Elapsed);
        }

        /// <summary>
        /// Runs on a timer thread, so the whole upgrade check runs off the UI thread.
        /// </summary>
        void TimerUpgradeCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            PerformCheckForUpgrade();
        }

        /// <summary>
        /// Also runs on a timer thread, so ApplyRPMButtonStateChanged handlers raised from here
        /// cannot assume the UI thread.
        /// </summary>
        void TimerApplyRPMButtonStateEnabledClear_Elapsed(object sender, ElapsedEventArgs e)
        {
            ApplyRPMButtonStateEnabled = false;
        }
        
        public event EventHandler<EventArgsCultureChanged> CultureChanged;
        public event EventHandler<EventArgs> ApplyRPMButtonStateChanged;

        /// <summary>
        /// Returns the dialog's result; the dialog is owned by the logging form, which is null
        /// until SetLoggingForm is called.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public DialogResult ShowDialogPassword()
        {
            DialogResult dialogResult = DialogResult.Cancel;

            DialogPassword passwordDialog = new DialogPassword(loggingForm, new ViewModelPassword(this));
            // Closes and disposes the dialog when the using block ends, whether ShowDialog returns
            // or throws.
            using (new DisposeActionCaller(() => { passwordDialog.Close(); passwordDialog.Dispose(); }))
            {
                dialogResult = passwordDialog.ShowDialog();
            }
            return dialogResult;
        }

        /// <summary>
        /// NOTE : FirmwareUpgradeManager interfaces may be invoked from different threads.
        ///  
        ///  This implementation is therefore blocking.
        /// </summary>
        public DialogResult ShowDialogApplyRPM(Form invokingForm)
        {
            ILoggingWindow logMsgWindow = loggingForm as ILoggingWindow;

            DialogResult dialogResult = DialogResult.Cancel;
            // Opening the dialog uses up the hotkey grant: the button is disabled and the pending
            // clear is cancelled, since nothing is left for it to clear.
            ApplyRPMButtonStateEnabled = false;
            timerApplyRPMButtonStateEnabledClear.Stop();
            try
            {
                DialogFirmwareUpgrade upgradeScannerFirmwareDialog = new DialogFirmwareUpgrade(invokingForm, new ViewModelFirmwareUpgradeApplyRPM(this, true));
                if (upgradeScannerFirmwareDialog != null)
                {
                    using (new DisposeActionCaller(() =>
                    {
                        upgradeScannerFirmwareDialog.Close();
                        upgradeScannerFirmwareDialog.Dispose();
                    }))
                    {
                        dialogResult = upgradeScannerFirmwareDialog.ShowDialog();
                    }
                }
            }
            catch (ExceptionUserCancelledOperation)
            {
            }
            catch (ExceptionValidationFailedTooManyIPGsSelected)
            {
                // Selecting too many IPGs is both logged and shown in a message box. A user cancel
                // returns Cancel with no message, and any other failure is only logged.
                string messageText = ResourceSharedControls.ValidationFailedTooManyIPGsSelectedMessageBoxText;
                if (logMsgWindow != null)
                {
                    logMsgWindow.LogMsg(messageText, EventsMsgType.ERROR);
                }

                MessageBox.Show(loggingForm, messageText, ResourceSharedControls.ValidationFailedTooManyIPGsSelectedMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                if (logMsgWindow != null)
                {
                    logMsgWindow.LogMsg(string.Format(ResourceSharedControls.ExceptionCaughtDisplayingApplyRPMDialog, ex.Message), EventsMsgType.ERROR);
                }
            }

            // Stays Cancel when any of the exceptions above was caught.
            return dialogResult;
        }

        public void AbortCheckForUpgrade()
        {
            // Keeps a pending delayed check from firing; a check that is already running is not
            // stopped.
            timerUpgradeCheck.Stop();
        }

        private Form ownerCheckForUpgrade;

        private string scannerNameCheckForUpgrade;
        private uint sdhCheckForUpgrade;
        /// <summary>
        /// Each call overwrites the stored arguments and restarts the 5-second delay. Calls made 2
        /// seconds apart therefore keep postponing the check, and only the last call's arguments
        /// are used.
        /// </summary>
        public void CheckForUpgrade(Form owner, string scannerName, uint sdh)
        {
            ownerCheckForUpgrade = owner;
            scannerNameCheckForUpgrade = scannerName;
            sdhCheckForUpgrade = sdh;
            timerUpgradeCheck.Stop();
            timerUpgradeCheck.Start();
        }

        /// <summary>
        /// Reads the controller's versions in scan-pack mode (one record, no polling) and has its
        /// record tell the host the newest version on disk, unless the host chose to ignore it.
        /// </summary>
        private void PerformCheckForUpgrade()
        {
            // The view model is disposed when the check ends, whether or not a record was found.
            using (var upgrade = new ViewModelFirmwareUpgradeUpgrade(this, false, scannerNameCheckForUpgrade, sdhCheckForUpgrade))
            {
                ViewModelFirmwareRecord record = upgrade.ControllersAll.FirstOrDefault();
                // The upgrade hint is skipped in three cases: no controller was read, no
                // upgradable version is known, or that version equals the one set through
                // SetIgnoreControllerUpgradeRequestsVersionNumber. The string comparison is exact
                // and case-sensitive.
                if (record != null && upgrade.MaximumUpgradableVersionNumberCanonical != null &&
                    upgrade.MaximumUpgradableVersion != ignoreControllerUpgradeRequestsVersionNumber)
                {
                    record.IsUpgradable(upgrade.MaximumUpgradableVersionNumberCanonical);
                }
            }
        }

        public DialogResult ShowDialogUpgradeScannerFirmware(Form invokingForm)
        {
            DialogResult dialogResult = DialogResult.Cancel;
            // Unlike ShowDialogApplyRPM, the dialog and its view model are built outside the try,
            // so an exception from their constructors reaches the caller instead of being logged.
            DialogFirmwareUpgrade upgradeScannerFirmwareDialog = new DialogFirmwareUpgrade(invokingForm, new ViewModelFirmwareUpgradeUpgrade(this, true));
            try
            {
                using (new DisposeActionCaller(() => 
                {
                    upgradeScannerFirmwareDialog.Close();
                    upgradeScannerFirmwareDialog.Dispose();
                }))
                {
                    dialogResult = upgradeScannerFirmwareDialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ILoggingWindow logMsgWindow = loggingForm as ILoggingWindow;
                if (logMsgWindow != null)
                {
                    logMsgWindow.LogMsg(string.Format(ResourceSharedControls.ExceptionCaughtDisplayingUpgradeScannerFirmware, ex.Message), EventsMsgType.ERROR);
                }
            }
            return dialogResult;
        }

        public void LocalizeText(System.Globalization.CultureInfo cultureInfo)
        {
            // The culture is set before the event is raised, so handlers that reread
            // ResourceSharedControls strings get the new language.
            ResourceSharedControls.Culture = cultureInfo;
            if (CultureChanged != null)
            {
                CultureChanged(this, new EventArgsCultureChanged());
            }
        }

        public void ProcessHotkey()
        {
            // Each hotkey restarts the 15-second window, so presses 10 seconds apart keep the
            // button enabled until 15 seconds after the last one.
            this.timerApplyRPMButtonStateEnabledClear.Stop();
            this.timerApplyRPMButtonStateEnabledClear.Start();
            ApplyRPMButtonStateEnabled = true;
        }

        private bool applyRPMButtonStateEnabled;

        public bool ApplyRPMButtonStateEnabled
        {
            get
            {
                return applyRPMButtonStateEnabled;
            }
            set
            {
                // The event fires only on an actual change, so repeated hotkeys raise it once
                // until the timer or the dialog clears the state.
                if (applyRPMButtonStateEnabled != value)
                {
                    applyRPMButtonStateEnabled = value;
                    if (ApplyRPMButtonStateChanged != null)
                    {
                        ApplyRPMButtonStateChanged(this, new EventArgs());
                    }
                }
            }
        }

        private Form loggingForm;
        public void SetLoggingForm(Form form)
        {
            loggingForm = form;
        }

        /// <summary>
        /// Lock object handed to scan-pack calls so that version reads made through GetVersionInfo
        /// with it do not run at the same time.
        /// </summary>
        private Object scanPackLock;
        public Object ScanPackLock
        {
            get
            {
                return scanPackLock;
            }
        }

        public Form LoggingForm
        {
            get
            {
                return loggingForm;
            }
        }

        /// <summary>
        /// Returns null when no logging form is set or it does not implement IScanControllers.
        /// </summary>
        public IScanControllers GetIScanController()
        {
            return loggingForm as IScanControllers;
        }

        /// <summary>
        /// Builds a new harvester on each call, with the logging form as its message sink; the
        /// harvester reports to the record when one is given and to that form otherwise.
        /// </summary>
        public List<ControllerVersionInfo> GetVersionInfo(ViewModelFirmwareRecord record, uint scannerHandle, object scanPackLock, bool quiet)
        {
            return new VersionInfoHarvester(loggingForm as ILoggingWindow).GetVersionInfo(record, scannerHandle, scanPackLock, quiet);
        }

        /// <summary>
        /// Version string for which the timed check suppresses its upgrade hint; null until it is
        /// set.
        /// </summary>
        private string ignoreControllerUpgradeRequestsVersionNumber;

        public void SetIgnoreControllerUpgradeRequestsVersionNumber(string ignoreControllerUpgradeRequestsVersionNumber)
        {
            this.ignoreControllerUpgradeRequestsVersionNumber = ignoreControllerUpgradeRequestsVersionNumber;
        }

        static private object syncObject = new object();

        static private FirmwareUpgradeManager instance;
    }
}
