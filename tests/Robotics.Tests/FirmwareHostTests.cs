/*
 * End-to-end tests of the firmware host application, driven through its forms. The constructor
 * copies the stubs/sim tree into a new temporary root and points SPK_DATA_DIR and
 * SPK_SIMULATOR_SETTINGS at that copy. Start runs a MainForm with command-line arguments on an STA
 * thread of its own. OnUi marshals every read and click onto that thread, and Until polls for the
 * effects of work done in the background. Dispose closes the forms on the UI thread, waits for the
 * thread to end, and removes the copy. The shared collection keeps these tests from running
 * alongside the model tests that set the same variables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using FirmwareUpdate;
using FirmwareUpdate.ViewModels;
using FirmwareUpdate.Views;
using FirmwareUpdateUtilities.Interfaces;
using Host;
using Xunit;

namespace Robotics.Tests
{
    /// <summary>
    /// The firmware jobs as the start runs them: the host form on its own UI thread, the firmware
    /// manager, and the stand-in's two example controllers (a copy of stubs/sim).
    /// </summary>
    [Collection(SpkEnvironment.Name)]
    public class FirmwareHostTests : IDisposable
    {
        /// <summary>
        /// A host whose backup always throws, used to check that no upgrade starts after a failed
        /// backup.
        /// </summary>
        class HostWithFailingBackup : MainForm
        {
            public HostWithFailingBackup(string[] args) : base(args) { }
            public override void BackupAllScannerFiles(string scannerName, ILoggingWindow loggingWindow) => throw new IOException("backup disk full");
        }

        /// <summary>
        /// Every test instance gets its own folder, so copies and logs from different tests never
        /// mix.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "fwhost-" + Guid.NewGuid().ToString("N"));
        MainForm host;
        Thread ui;

        public FirmwareHostTests()
        {
            // The tree is found relative to the build output directory, five levels up.
            string sim = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/sim");
            foreach (string file in Directory.GetFiles(sim, "*", SearchOption.AllDirectories))
            {
                // Cutting off sim and the separator leaves the file's path relative to the tree.
                // This relies on GetFiles returning paths that begin with sim exactly as it was
                // passed.
                string copy = Path.Combine(root, file.Substring(sim.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable("SPK_DATA_DIR", root);
            Environment.SetEnvironmentVariable("SPK_SIMULATOR_SETTINGS", Path.Combine(root, "controllers.ini"));
        }

        public void Dispose()
        {
            // Host is null when a test never called Start, and then there is no UI thread to stop.
            if (host != null)
            {
                // Forms are closed on the UI thread, newest first, so dialogs close before the
                // host. Closing the host ends Application.Run and lets the thread finish.
                host.Invoke(new Action(() => Application.OpenForms.Cast<Form>().Reverse().ToList().ForEach(x => x.Close())));
                ui.Join(10000);
            }
            Environment.SetEnvironmentVariable("SPK_SIMULATOR_SETTINGS", null);
            // Files in the copy may still be held when the test ends. Only IOException is
            // swallowed, so other errors still surface.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>Runs the host as Program.Main does, on a UI thread of its own.</summary>
        void Start(Func<MainForm> create)
        {
            var created = new ManualResetEventSlim();
            // Host is assigned on the UI thread, and the created event makes the test thread wait
            // until it is set.
            ui = new Thread(() =>
            {
                host = create();
                created.Set();
                Application.Run(host);
            });
            // Windows Forms needs a single-threaded apartment, set before the thread starts.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            created.Wait();
            // Invoke needs a window handle, so nothing may be marshalled until the handle exists.
            Until(() => host.IsHandleCreated, 10);
        }

        /// <summary>
        /// Invoke runs the Func on the UI thread, blocks until it returns, and gives back its
        /// result as an object, which is cast to T.
        /// </summary>
        T OnUi<T>(Func<T> func) => (T)host.Invoke(func);

        /// <summary>
        /// Checks the condition every 100 ms and fails the test with "timed out" once the given
        /// number of seconds has passed.
        /// </summary>
        static void Until(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }

        T Open<T>() where T : Form
        {
            T form = null;
            // The host is excluded, so Open<Form>() finds the first dialog rather than the main
            // form. The open forms are read on the UI thread.
            Until(() => (form = OnUi(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x != host))) != null, 20);
            return form;
        }

        /// <summary>
        /// Single requires exactly one ListBox directly on the host and throws if there are none or
        /// several.
        /// </summary>
        string HostLog => OnUi(() => string.Join("\n", host.Controls.OfType<ListBox>().Single().Items.Cast<string>()));

        /// <summary>
        /// Depth first, yields every descendant of the control but not the control itself.
        /// </summary>
        static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        /// <summary>
        /// Single throws unless exactly one button anywhere in the form carries this text.
        /// </summary>
        static Button ButtonOf(Form form, string text) => All(form).OfType<Button>().Single(x => x.Text == text);

        /// <summary>Waits for the screen to list both controllers with the versions they report.</summary>
        ViewModelFirmwareUpgrade Controllers(DialogFirmwareUpgrade screen)
        {
            ViewModelFirmwareUpgrade model = screen.DataContext;
            // Polling stops only when both controllers are listed, none is disabled as
            // unavailable, and each shows a non-empty current version.
            Until(() => OnUi(() => model.Controllers.Count == 2 && model.Controllers.All(x => !x.IsDisabledByUnavailability && x.CurrentVersion != string.Empty)), 30);
            return model;
        }

        static string Log(ViewModelFirmwareRecord record) => string.Join("\n", record.ViewModelLogControl.LogEntries.Select(x => x.Text));

        [Fact]
        public void UpgradeAllUpgradesATickedControllerAndFailsOneThatLeavesItsFileFailed()
        {
            // The added setting makes one controller's file end up failed, which the ctrl-b
            // assertions below expect.
            File.AppendAllText(Path.Combine(root, "controllers.ini"), "failing = yes\n");
            Start(() => new MainForm(new[] { "upgrade" }));
            var screen = Open<DialogFirmwareUpgrade>();
            ViewModelFirmwareUpgrade model = Controllers(screen);
            ViewModelFirmwareRecord a = model.Controllers.Single(x => x.Name == "ctrl-a"), b = model.Controllers.Single(x => x.Name == "ctrl-b");
            Assert.Equal(new[] { "4.1.2.0", "4.1.0.0" }, model.VersionsAvailable);
            Assert.Equal("3.8.0.0", a.CurrentVersion);
            Assert.Equal(new[] { "4.1.2.0", "4.1.0.0" }, a.AvailableVersions);

            OnUi(() =>
            {
                a.SelectedVersion = "4.1.0.0";
                a.IsControllerSelectedForUpgrade = true;
                b.IsControllerSelectedForUpgrade = true;
                return 0;
            });
            Button upgradeAll = ButtonOf(screen, model.ButtonUpgradeAllText);
            // The button is enabled only after the ticks above have been handled, so the click
            // waits for it.
            Until(() => OnUi(() => upgradeAll.Enabled), 10);
            OnUi(() => { upgradeAll.PerformClick(); return 0; });

            // Both jobs may take up to 150 s in the simulated controllers. Each record's progress
            // is polled until it ends.
            Until(() => !a.ProgressInformation.IsInProgress && !b.ProgressInformation.IsInProgress, 150);
            Until(() => OnUi(() => a.CurrentVersion) == "4.1.0.0", 10);
            Assert.Contains("Controller Successfully Upgraded", Log(a));
            Assert.Contains("Sync Service Failed To Ingest File: marking-app-4.1.2-r3.armv7.RPM-failed", Log(b));
            Assert.NotNull(b.ProgressInformation.FailedText);
            // The host log shows that ctrl-a's files were backed up before its upgrade and
            // restored after it, and that ctrl-b, whose job failed, was not restored.
            Assert.Contains("Backed up the files of ctrl-a", HostLog);
            Assert.Contains("Restored the files of ctrl-a", HostLog);
            Assert.DoesNotContain("Restored the files of ctrl-b", HostLog);

            // Filtered to one controller, its row is the selected record and its log is shown.
            LogControl log = OnUi(() =>
            {
                // Typing in the screen's only TextBox filters the list of controllers.
                All(screen).OfType<TextBox>().Single().Text = "ctrl-b";
                return All(screen).OfType<LogControl>().Single();
            });
            Assert.Same(b, model.SelectedRecord);
            Assert.Same(b.ViewModelLogControl, log.DataContext);
            // Another name of the same length shows only its own controller.
            OnUi(() => All(screen).OfType<TextBox>().Single().Text = "ctrl-a");
            Assert.Equal(new[] { "ctrl-a" }, OnUi(() => model.Controllers.Select(x => x.Name).ToArray()));
        }

        [Fact]
        public void AFailedBackupStartsNoUpgrade()
        {
            Start(() => new HostWithFailingBackup(new[] { "upgrade" }));
            var screen = Open<DialogFirmwareUpgrade>();
            ViewModelFirmwareUpgrade model = Controllers(screen);
            ViewModelFirmwareRecord a = model.Controllers.Single(x => x.Name == "ctrl-a");
            OnUi(() => a.IsControllerSelectedForUpgrade = true);
            Button upgradeAll = ButtonOf(screen, model.ButtonUpgradeAllText);
            Until(() => OnUi(() => upgradeAll.Enabled), 10);
            OnUi(() => { upgradeAll.PerformClick(); return 0; });

            // PerformClick runs inside Invoke, so the failed backup is already logged when Invoke
            // returns and the test need not wait.
            Assert.Contains("backup disk full", Log(a));
            Assert.False(a.ProgressInformation.IsInProgress);
            Thread.Sleep(2000);
            // After two more seconds there is still no home folder on ctrl-a's simulated disk and
            // no enqueued job, so no copy was started.
            Assert.False(Directory.Exists(Path.Combine(root, "disks", "ctrl-a", "home")));
            Assert.DoesNotContain("Enqueued job", Log(a));
        }

        [Fact]
        public void AWebPageThatDoesNotAnswerIsLoggedAndTheReportedVersionShown()
        {
            // ctrl-b's page is a listener that takes requests and never answers.
            string settings = Path.Combine(root, "controllers.ini");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("127.0.0.3", "127.0.0.4"));
            // The listener is started but never accepts or answers, so connections can open while
            // no reply ever comes and the web request times out.
            var silent = new TcpListener(IPAddress.Parse("127.0.0.4"), 80);
            silent.Start();
            try
            {
                Start(() => new MainForm(new[] { "upgrade" }));
                ViewModelFirmwareUpgrade model = Controllers(Open<DialogFirmwareUpgrade>());
                ViewModelFirmwareRecord b = model.Controllers.Single(x => x.Name == "ctrl-b");
                Until(() => Log(b).Contains("Firmware Web Request To 127.0.0.4 Timed Out."), 20);
                // The timed-out page leaves the version the controller reported on the screen.
                Assert.Equal("4.1.0.0", b.CurrentVersion);
                Assert.DoesNotContain("Timed Out", Log(model.Controllers.Single(x => x.Name == "ctrl-a")));
            }
            finally
            {
                // Stopped in finally so the port is freed even if an assertion fails.
                silent.Stop();
            }
        }

        [Fact]
        public void ApplyRpmAfterTheHotkeyRefusesMoreThanOneController()
        {
            Start(() => new MainForm(new[] { "applyrpm" }));
            // The RPM files are picked first (in Mono's file dialog).
            Form picker = Open<Form>();
            OnUi(() =>
            {
                // The file name goes into the picker's first empty ComboBox, and Open is clicked
                // as a user would.
                All(picker).OfType<ComboBox>().First(x => x.Text == string.Empty).Text = Path.Combine(root, "ControllerUpgrades", "4.1.2", "marking-app-4.1.2-r3.armv7.RPM");
                ButtonOf(picker, "Open").PerformClick();
                return 0;
            });
            var screen = Open<DialogFirmwareUpgrade>();
            ViewModelFirmwareUpgrade model = Controllers(screen);
            Assert.Equal("Apply RPM", screen.Text);
            // The assignment inside All ticks every record. It always returns true, so All visits
            // every one.
            OnUi(() => model.Controllers.All(x => x.IsControllerSelectedForUpgrade = true));
            Button applyAll = ButtonOf(screen, model.ButtonUpgradeAllText);
            Until(() => OnUi(() => applyAll.Enabled), 10);
            // Clicked as a user does, from the screen's message loop.
            host.BeginInvoke(new Action(() => applyAll.PerformClick()));

            Form message = null;
            // Invoke would not return until a modal box like this closed, so the click was posted
            // with BeginInvoke and the test finds and closes the box here.
            Until(() => (message = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == "Validation Failed"))) != null, 20);
            OnUi(() => { message.Close(); return 0; });
            Assert.Contains("Upgrade Will Be Performed For Only the Selected Row's EVRARIA.", HostLog);
            // After the refusal the upgrade screen closes and no files reach ctrl-a's simulated
            // disk.
            Until(() => OnUi(() => !Application.OpenForms.OfType<DialogFirmwareUpgrade>().Any()), 10);
            Assert.False(Directory.Exists(Path.Combine(root, "disks", "ctrl-a", "home")));
        }

        [Fact]
        public void CheckForUpgradeTellsTheHostTheNewestVersionOnDisk()
        {
            // The check argument names one controller. The result is only reported in the host's
            // log, so the test polls the log for it.
            Start(() => new MainForm(new[] { "check", "ctrl-a" }));
            Until(() => HostLog.Contains("ctrl-a runs 3.8.0.0; the newest version on disk is 4.1.2.0"), 30);
        }

        [Fact]
        public void ThePasswordDialogHidesThePasswordAndItsTitleFollowsItsViewModel()
        {
            Start(() => new MainForm(new[] { "password" }));
            var dialog = Open<DialogPassword>();
            // A non-zero PasswordChar means the typed text is masked.
            Assert.NotEqual('\0', OnUi(() =>
            {
                TextBox password = All(dialog).OfType<TextBox>().Single();
                password.Text = "secret";
                return password.PasswordChar;
            }));
            Assert.Equal("Enter Engineering Password", OnUi(() => dialog.Text));
            // The title is set through the view model and read from the form, so the form follows
            // DialogTitle.
            Assert.Equal("stale", OnUi(() => { dialog.DataContext.DialogTitle = "stale"; return dialog.Text; }));
            Assert.Equal("Enter Engineering Password", OnUi(() =>
            {
                // LocalizeText makes the view model read its title from the resources again,
                // replacing the "stale" text.
                FirmwareUpgradeManager.Instance.LocalizeText(CultureInfo.InvariantCulture);
                return dialog.Text;
            }));
            OnUi(() => { ButtonOf(dialog, "Cancel").PerformClick(); return 0; });
            Until(() => HostLog.Contains("Password dialog: Cancel"), 10);
        }
    }

    /// <summary>
    /// Tests that set SPK_DATA_DIR and SPK_SIMULATOR_SETTINGS, which are process-wide, run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class SpkEnvironment
    {
        /// <summary>
        /// Both test classes name this collection, so xUnit runs them one after another.
        /// </summary>
        public const string Name = "SPK environment";
    }
}
