/*
 * Tests of the firmware view models and manager without their forms. The constructor writes dummy
 * upgrade files into version folders under a temporary SPK_DATA_DIR, points the simulator at empty
 * settings, and gives the manager a Host form that records every logged line. Simulate writes a
 * fresh settings file and repoints SPK_SIMULATOR_SETTINGS at it. Record and StartJob build
 * controller records by hand and start a job on them. The tests then check the version folders,
 * RPM names, log entries, the progress bar, how versions are read, localisation, the hotkey timer,
 * and a job that fails or runs through both of its steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using FirmwareUpdate.ViewModels;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Interfaces;
using ScanPackHelper;
using ThreeDScanning;
using Utilities;
using Xunit;
using static ScanPackHelper.ScanPackLib;

namespace Robotics.Tests
{
    /// <summary>
    /// The model under the firmware screens, on a folder of upgrade files (SPK_DATA_DIR) and the
    /// stand-in's simulated controllers (SPK_SIMULATOR_SETTINGS). Polling runs, but records are made
    /// by hand, as the polling thread's hand-over to the UI thread is the start's part.
    /// </summary>
    [Collection(SpkEnvironment.Name)]
    public class FirmwareUpdateModelTests : IDisposable
    {
        /// <summary>
        /// Records every log call as text. Warnings start with their numeric message type, and
        /// failed calls are reported as "code " and the return code's number, so tests can match
        /// both.
        /// </summary>
        class Host : Form, ILoggingWindow
        {
            public List<string> Lines = new List<string>();
            public void LogMsg(string msg, EventsMsgType msgType) => Lines.Add((int)msgType + ": " + msg);
            public void Error(string message) => Lines.Add("error: " + message);
            public string ScanPackFailedMessage(SPK_RC rc) => "code " + (uint)rc;
        }

        readonly string root = Path.Combine(Path.GetTempPath(), "fwtests-" + Guid.NewGuid().ToString("N"));
        readonly Host host = new Host();
        /// <summary>
        /// A new manager for every test instance, so event handlers added by one test never fire in
        /// another.
        /// </summary>
        readonly FirmwareUpgradeManager manager = new FirmwareUpgradeManager();

        public FirmwareUpdateModelTests()
        {
            // Two folders are treated specially: one named "notaversion" and, in 4.1, a second
            // image with "+eng" in its name, which the tests expect as the engineering choice.
            foreach (string file in new[] { "3.4/evraria-3.4.0.0.EVRARIA", "4.1/evraria-4.1.0.0.EVRARIA", "4.1/evraria-4.1.0.0+eng.EVRARIA",
                "4.1.2/evraria-4.1.0.0.EVRARIA", "4.1.2/marking-app-4.1.2-r3.armv7.RPM", "notaversion/evraria-9.9.0.0.EVRARIA" })
            {
                string path = Path.Combine(root, "ControllerUpgrades", file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "image");
            }
            Environment.SetEnvironmentVariable("SPK_DATA_DIR", root);
            // An empty settings file means the simulator has no controllers until a test calls
            // Simulate with some.
            Simulate(string.Empty);
            manager.SetLoggingForm(host);
        }

        public void Dispose()
        {
            host.Dispose();
            Directory.Delete(root, true);
        }

        void Simulate(string controllerSettings)
        {
            // Each call writes a file under a new name, so changing the settings never touches a
            // file written earlier.
            string settings = Path.Combine(root, Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(settings, controllerSettings);
            Environment.SetEnvironmentVariable("SPK_SIMULATOR_SETTINGS", settings);
        }

        const string ControllerA = "[ctrl-a]\naddress = 127.0.0.2\ndisk = ctrl-a\nstatus = 0x10001\npath_version = 4.1\n" +
            "version = Linux system infrastructure | P-100 | 3.8.0.0\nversion = Linux kernel | P-101 | 4.14.0\n";

        static ViewModelFirmwareRecord Record(ViewModelFirmwareUpgrade screen, string name, string systemVersion)
        {
            // The record is given one system-infrastructure version, and its CurrentVersion is set
            // to that version's canonical string.
            ViewModelFirmwareRecord record = screen.InstantiateRecord(screen, name);
            record.ControllerVersionInfo = new List<ControllerVersionInfo> { new ControllerVersionInfo("Linux system infrastructure", "P-100", systemVersion, false) };
            record.CurrentVersion = new CanonicalVersionNumber(false, systemVersion).ToString();
            return record;
        }

        /// <summary>Ticks ctrl-a (at 3.8, with its handle and in the given state) for 4.1.2.0 and starts its job.</summary>
        static ViewModelFirmwareRecord StartJob(ViewModelFirmwareUpgrade screen, ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus status)
        {
            ViewModelFirmwareRecord record = Record(screen, "ctrl-a", "3.8.0.0");
            uint sdh = 0;
            // Spk_get_sync_domain fills the handle through ref, and StartJob passes it to the job
            // as Sdh.
            spk_get_sync_domain("ctrl-a", ref sdh);
            record.Sdh = sdh;
            record.ScannerInfo = new SyncDomainInformation { m_LaserPathVersion = "4.1" };
            record.DecodedStatsScanner = status;
            record.IsDisabledByVersion = false;
            record.SelectedVersion = "4.1.2.0";
            record.IsControllerSelectedForUpgrade = true;

            // Once the record's fields are set, these three calls start its job, and tests then
            // wait on ProgressInformation.IsInProgress.
            record.SetIsAvailableProxy();
            record.StartProgressBar();
            record.ButtonClicked();
            return record;
        }

        [Fact]
        public void UpgradeFilesAreReadFromTheVersionFoldersWithTheHingeRuleAndTheEngineeringChoice()
        {
            using (var screen = new ViewModelFirmwareUpgradeUpgrade(manager, true))
            {
                // A folder whose name is no version is passed over.
                Assert.Equal(new[] { "4.1.2.0", "4.1.0.0", "3.4.0.0" }, screen.VersionsAvailable);
                // The 4.1 folder holds a "+eng" image, so its files report that an engineering
                // version is present.
                Assert.True(screen.GetMapVersionsFiles().Single(x => x.Key.VersionCanonical == "4.1.0.0").Value.IsEngineeringPresent);

                // Below 3.4 to above 3.4 goes through 3.4; the EVRARIA image installs before the RPMs.
                ViewModelFirmwareRecord old = Record(screen, "ctrl-old", "3.2.0.0");
                old.SelectedVersion = "4.1.2.0";
                var steps = old.GetFilesToProcess();
                Assert.Equal(new[] { "3.4.0.0", "4.1.2.0" }, steps.Keys.Select(x => x.VersionCanonical));
                // Each step's IPGsRPMs is a sequence of groups of files. Here every group has one
                // file, the image before the RPM.
                Assert.Equal(new[] { "evraria-4.1.0.0.EVRARIA", "marking-app-4.1.2-r3.armv7.RPM" },
                    steps.Last().Value.IPGsRPMs.Select(x => x.Single().FileName));

                ViewModelFirmwareRecord recent = Record(screen, "ctrl-recent", "3.8.0.0");
                recent.SelectedVersion = "4.1.0.0";
                ViewModelFilesToProcess files = recent.GetFilesToProcess().Single().Value;
                Assert.Equal("evraria-4.1.0.0.EVRARIA", files.IPGsRPMs.Single().Single().FileName);
                // Turning the engineering choice on swaps the step's image for the "+eng" file.
                files.IsEngineeringSelected = true;
                Assert.Equal("evraria-4.1.0.0+eng.EVRARIA", files.IPGsRPMs.Single().Single().FileName);
            }
        }

        [Fact]
        public void AnRpmLineGivesItsVersionAndMatchesTheFileOfItsPackage()
        {
            // The installed package "marking-app-4.1.2-r3.armv7" gives version numbers 4, 1, 2 and
            // revision 3.
            var installed = new ViewModelFileDescriptorRPM(null, "marking-app-4.1.2-r3.armv7");
            Assert.Equal(new List<int> { 4, 1, 2 }, installed.VersionNumberCanonical.VersionNumbers);
            Assert.Equal(new List<int> { 3 }, installed.VersionNumberCanonical.RevisionNumbers);
            // The package name decides the match, so an older file of the same package matches and
            // a file of another package does not.
            Assert.True(installed.IsVersionNumberConstructionEqual(new ViewModelFileDescriptor(null, "/u/marking-app-4.0.9-r1.armv7.RPM", true)));
            Assert.False(installed.IsVersionNumberConstructionEqual(new ViewModelFileDescriptor(null, "/u/other-app-4.1.2-r3.armv7.RPM", true)));
            // A line with no package form, such as "Done", is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new ViewModelFileDescriptorRPM(null, "Done"));
        }

        [Fact]
        public void ALogEntryShowsTimeAndControllerAndTheLogIsSavedToTheControllersFolder()
        {
            using (var screen = new ViewModelFirmwareUpgradeUpgrade(manager, true))
            {
                ViewModelFirmwareRecord record = screen.InstantiateRecord(screen, "ctrl-a");
                var entry = new ViewModelLogEntryInfo(record, "Backup finished: {0}", "ctrl-a");
                // With the configuration (true, true), the text starts with the time as HH:mm:ss
                // and the controller's name. With null, only the formatted message is shown.
                Assert.Matches(@"^\d\d:\d\d:\d\d ctrl-a: Backup finished: ctrl-a$", entry.DisplayString(new LoggingWindowConfiguration(true, true)));
                Assert.Equal("Backup finished: ctrl-a", entry.DisplayString(null));
                // A warning made without arguments keeps its "{0}" as written.
                Assert.Equal("{0} kept", new ViewModelLogEntryWarning(record, "{0} kept").Text);

                record.LogMsg(entry);
                record.ViewModelLogControl.SaveToFile();
                // Saving writes one .log file into a folder named after the controller under
                // SPK_DATA_DIR, then adds an entry naming that folder.
                string saved = Directory.GetFiles(Path.Combine(root, "ctrl-a"), "*.log").Single();
                Assert.EndsWith("ctrl-a: Backup finished: ctrl-a", File.ReadAllLines(saved).Single());
                Assert.StartsWith("Firmware update logs saved to folder: ", record.ViewModelLogControl.LogEntries.Last().Text);
            }
        }

        [Fact]
        public void TheOverallProgressBarCountsProcessedControllers()
        {
            using (var screen = new ViewModelFirmwareUpgradeUpgrade(manager, true))
            {
                ViewModelProgressBar bar = screen.ViewModelProgressBar;
                Assert.Equal("Starting Initialization", bar.Text);
                // 3 of 4 gives "Done With 3 Of 4" and a fraction of 0.75.
                bar.Update(3, 4);
                Assert.Equal("Done With 3 Of 4", bar.Text);
                Assert.Equal(0.75, bar.Fraction);
                // Colours are compared by ARGB because Color equality also compares how the colour
                // was named.
                Assert.Equal(Color.DarkBlue.ToArgb(), bar.TextColor.ToArgb());
                bar.Update(4, 4);
                Assert.Equal("Done", bar.Text);
                Assert.Equal(Color.White.ToArgb(), bar.TextColor.ToArgb());
                Assert.Equal(Color.Green.ToArgb(), bar.BarColor.ToArgb());
            }
        }

        [Fact]
        public void VersionsAreHarvestedFromTheSimulatedControllerAfterABusyFirstTry()
        {
            // With busy = 1 the simulated controller's first answer fails, and the harvest tries
            // again.
            Simulate(ControllerA + "busy = 1\n");
            uint sdh = 0;
            // A return of 0 means the handle was found and filled in.
            Assert.Equal(0u, spk_get_sync_domain("ctrl-a", ref sdh));

            List<ControllerVersionInfo> versions = manager.GetVersionInfo(null, sdh, manager.ScanPackLock, false);
            Assert.Equal("3.8.0.0", versions.Single(x => x.IsLinuxSystemInfrastructure).VersionCanonical);
            Assert.Equal("4.14.0", versions.Single(x => x.IsLinuxKernel).Version);
            // Exactly one warning with a "code" message is logged, for the busy first try.
            Assert.Single(host.Lines, x => x.StartsWith((int)EventsMsgType.Warning + ": code "));

            // The next handle number, sdh + 1, gives null instead of a list.
            Assert.Null(manager.GetVersionInfo(null, sdh + 1, manager.ScanPackLock, true));
        }

        [Fact]
        public void LocalizeTextRaisesCultureChangedAndViewModelsReadTheirTextsAgain()
        {
            var password = new ViewModelPassword(manager);
            bool raised = false;
            manager.CultureChanged += (s, e) => raised = true;
            password.DialogTitle = "stale";
            manager.LocalizeText(CultureInfo.InvariantCulture);
            Assert.True(raised);
            Assert.Equal("Enter Engineering Password", password.DialogTitle);

            // Once disposed, the view model no longer reacts to CultureChanged, so its title stays
            // "stale".
            password.Dispose();
            password.DialogTitle = "stale";
            manager.LocalizeText(CultureInfo.InvariantCulture);
            Assert.Equal("stale", password.DialogTitle);
        }

        [Fact]
        public void TheHotkeyEnablesApplyRpmUntilTheTimerClearsIt()
        {
            var cleared = new ManualResetEventSlim();
            // The handler sets the event only on the change that turns Apply RPM off again.
            manager.ApplyRPMButtonStateChanged += (s, e) => { if (!manager.ApplyRPMButtonStateEnabled) cleared.Set(); };
            Stopwatch watch = Stopwatch.StartNew();
            manager.ProcessHotkey();
            Assert.True(manager.ApplyRPMButtonStateEnabled);
            Assert.True(cleared.Wait(TimeSpan.FromSeconds(20)));
            // Enabling must last between 14 and 20 seconds after the hotkey, measured by the
            // stopwatch.
            Assert.InRange(watch.Elapsed.TotalSeconds, 14, 20);
        }

        [Fact]
        public void AFailedCopyFailsTheJobAndIsLogged()
        {
            Simulate(ControllerA);
            using (var screen = new ViewModelFirmwareUpgradeUpgrade(manager, true))
            {
                // The image goes missing after the screen has listed it.
                File.Delete(Path.Combine(root, "ControllerUpgrades", "4.1.2", "evraria-4.1.0.0.EVRARIA"));
                // The job starts with its image already gone, so its first copy fails.
                ViewModelFirmwareRecord record = StartJob(screen, ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.AVAILABLE);

                // SpinUntil returns false on timeout without failing, so a job still running
                // leaves the assertions below to report it.
                SpinWait.SpinUntil(() => !record.ProgressInformation.IsInProgress, TimeSpan.FromSeconds(10));
                Assert.Equal("Your prior request has failed", record.ProgressInformation.FailedText);
                Assert.Contains(record.ViewModelLogControl.LogEntries, x => x.Text.Contains("Transfer Failed: evraria-4.1.0.0.EVRARIA"));
                // The failed job also unticks the controller.
                Assert.False(record.IsControllerSelectedForUpgrade);
            }
        }

        [Fact]
        public void TheSecondCopyOfAJobOnAControllerConnectedAtStartOpensItsHandleAgain()
        {
            Simulate(ControllerA);
            // The record tells the host through the UI thread's dispatcher that the controller is unlocked.
            var pumping = new ManualResetEventSlim();
            // The ViewModelBase is built on this thread with its dispatcher, and Dispatcher.Run
            // keeps that dispatcher working. The thread is a background one so it does not keep
            // the test process alive.
            new Thread(() => { new ViewModelBase(Dispatcher.CurrentDispatcher); pumping.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            pumping.Wait();
            using (var screen = new ViewModelFirmwareUpgradeUpgrade(manager, true))
            {
                // Connected at start (READY), so each step ends by closing the controller's handle.
                ViewModelFirmwareRecord record = StartJob(screen, ViewModelFirmwareUpgrade.EvrariaLaserLANConnectionStatus.READY);
                uint sdh = record.Sdh;
                // The job adds log entries from its own thread, so the list is locked while it is
                // read.
                Func<string> log = () => { lock (record.ViewModelLogControl.LogEntries) return string.Join("\n", record.ViewModelLogControl.LogEntries.Select(x => x.Text)); };
                // As the screen's polling does after each step, the versions and the web page's RPMs are read again.
                Action poll = () =>
                {
                    // The versions are read again with the record's handle, and the laser address
                    // is set in ScannerInfo.
                    record.ControllerVersionInfo = manager.GetVersionInfo(record, sdh, manager.ScanPackLock, true);
                    record.ScannerInfo = new SyncDomainInformation { m_LaserPathVersion = "4.1", m_LaserIpaddress = "127.0.0.2" };
                };

                // The EVRARIA image first, then the RPM.
                SpinWait.SpinUntil(() => log().Contains("Transfer of file evraria-4.1.0.0.EVRARIA Successful"), TimeSpan.FromSeconds(10));
                poll();
                // Waits up to 120 s for the RPM step to appear in the log, or for the job to stop
                // before reaching it.
                SpinWait.SpinUntil(() => log().Contains("marking-app-4.1.2-r3.armv7.RPM") || !record.ProgressInformation.IsInProgress, TimeSpan.FromSeconds(120));
                poll();
                SpinWait.SpinUntil(() => !record.ProgressInformation.IsInProgress, TimeSpan.FromSeconds(120));
                // The second step copied the RPM, so the controller's handle was opened again
                // after the first step closed it.
                Assert.Contains("Transfer of file marking-app-4.1.2-r3.armv7.RPM Successful", log());
                // Both steps were verified: the job went on to restore the files.
                Assert.Contains("Restore starting.", log());
            }
        }
    }
}
