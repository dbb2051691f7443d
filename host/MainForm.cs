// The start: a plain host for the firmware screens in place of the scanner program (not in this
// repository) that hosts them. It implements the host interfaces by logging what it is asked, hands
// itself to the firmware manager and opens the screen that its command-line argument names.
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using FirmwareUpdate.ViewModels;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Interfaces;
using ScanPackHelper;
using ThreeDScanning;
using Utilities;

namespace Host
{
    /// <summary>
    /// The three host interfaces are met by logging what is asked and, where a result is expected,
    /// returning a fixed one, so no controller work is done here.
    /// </summary>
    public class MainForm : Form, ILoggingWindow, ILoggingWindowsConfigurationSet, IScanControllers
    {
        /// <summary>
        /// Each log line is one item; the horizontal scrollbar keeps long lines readable rather
        /// than cut off.
        /// </summary>
        private ListBox log = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so every 50 ms the dispatcher is pumped on the
        /// same thread whose dispatcher the view models hold.
        /// </summary>
        private Timer dispatcherPump = new Timer { Interval = 50 };
        /// <summary>
        /// Kept until OpenScreen, which runs only after the form is shown.
        /// </summary>
        private string[] args;

        public MainForm(string[] args)
        {
            this.args = args;
            Text = "Scanner program (host)";
            ClientSize = new System.Drawing.Size(800, 300);
            Controls.Add(log);

            // The view models reach this (the UI) thread through its dispatcher, which a WinForms
            // loop does not run under Mono: the timer runs the work queued so far.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            // The instance is not kept; it is built only for what its constructor does with this
            // thread's dispatcher.
            new ViewModelBase(dispatcher);
            dispatcherPump.Tick += (s, e) =>
            {
                // The queued item clears Continue, so PushFrame runs the dispatcher's queue up to
                // that item and then returns to the WinForms loop; items queued earlier at Normal
                // or higher priority run within this tick.
                var frame = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
            };
            dispatcherPump.Start();
            // Disposing the timer on close stops further ticks.
            FormClosed += (s, e) => dispatcherPump.Dispose();

            // Set before any screen opens, so the manager's messages reach this form's log.
            FirmwareUpgradeManager.Instance.SetLoggingForm(this);
            // BeginInvoke defers OpenScreen until the Shown handler has returned, so the modal
            // screens open over a visible owner.
            Shown += (s, e) => BeginInvoke(new Action(OpenScreen));
        }

        private void OpenScreen()
        {
            FirmwareUpgradeManager manager = FirmwareUpgradeManager.Instance;
            // With no argument the empty string matches no case and the usage warning is logged.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "upgrade":
                    manager.ShowDialogUpgradeScannerFirmware(this);
                    break;
                case "applyrpm":
                    // The engineering hotkey grants the Apply RPM screen for a while.
                    manager.ProcessHotkey();
                    // If the hotkey did not enable the button, no screen opens and nothing is
                    // logged.
                    if (manager.ApplyRPMButtonStateEnabled)
                    {
                        manager.ShowDialogApplyRPM(this);
                    }
                    break;
                case "password":
                    LogMsg("Password dialog: " + manager.ShowDialogPassword(), EventsMsgType.Info);
                    break;
                case "check":
                    // "check" without a controller name goes on with an empty name.
                    string scannerName = args.Length > 1 ? args[1] : string.Empty;
                    uint sdh = 0;
                    // sdh starts at 0 and is filled through ref from the scanner name, then handed
                    // to CheckForUpgrade.
                    ScanPackLib.spk_get_sync_domain(scannerName, ref sdh);
                    LogMsg("Checking " + scannerName + " for an upgrade", EventsMsgType.Info);
                    manager.CheckForUpgrade(this, scannerName, sdh);
                    break;
                case "alignment":
                    AlignmentStart.OpenEditor(this);
                    break;
                default:
                    LogMsg("Usage: Host.exe upgrade | applyrpm | password | check <controller> | alignment", EventsMsgType.Warning);
                    break;
            }
        }

        public void LogMsg(string msg, EventsMsgType msgType)
        {
            // For example "14:03:22 Info: Camera connected"; the console copy is written on the
            // calling thread.
            string line = DateTime.Now.ToString("HH:mm:ss ") + msgType + ": " + msg;
            Console.WriteLine(line);
            // Callers on other threads post the list update to the UI thread instead of touching
            // the control.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => log.Items.Add(line)));
            }
            else
            {
                log.Items.Add(line);
            }
        }

        public void Error(string message)
        {
            LogMsg(message, EventsMsgType.Error);
        }

        public string ScanPackFailedMessage(SPK_RC rc)
        {
            // The code is shown as its unsigned number, not its enum name.
            return "ScanPack call failed with code " + (uint)rc;
        }

        /// <summary>
        /// Three fixed configurations, built once with the form and never changed.
        /// </summary>
        public LoggingWindowsConfigurationSet LoggingWindowsConfigurationSet { get; } = new LoggingWindowsConfigurationSet(
            new LoggingWindowConfiguration(true, true), new LoggingWindowConfiguration(true, false), new LoggingWindowConfiguration(false, true));

        public void StartStopEvrariaLaserDiscoveryMonitor(bool start)
        {
            LogMsg("Controller discovery " + (start ? "started" : "stopped"), EventsMsgType.Info);
        }

        public bool RestoreAllScannerFiles(string scannerName, ILoggingWindow loggingWindow)
        {
            LogMsg("Restored the files of " + scannerName, EventsMsgType.Info);
            // Always reports success without restoring anything.
            return true;
        }

        public virtual void BackupAllScannerFiles(string scannerName, ILoggingWindow loggingWindow)
        {
            LogMsg("Backed up the files of " + scannerName, EventsMsgType.Info);
        }

        public void DisconnectAndClose(string scannerName)
        {
            LogMsg("Disconnected from " + scannerName, EventsMsgType.Info);
        }

        public void ScannerHasBeenUnlocked()
        {
            LogMsg("Scanner unlocked", EventsMsgType.Info);
        }

        public void InformUpgradableVersionNumber(CanonicalVersionNumber currentVersion, CanonicalVersionNumber maximumUpgradableVersion, string scannerName)
        {
            LogMsg(scannerName + " runs " + currentVersion + "; the newest version on disk is " + maximumUpgradableVersion, EventsMsgType.Info);
        }
    }
}
