/*
 * Drives the alignment-object editor through its private handlers, which are read and called by
 * reflection, over the chain of components the base class sets up. Open shows the editor, and Pump
 * turns its message loop until a condition holds. Call runs each handler under
 * EditorThreadContext, so awaits inside the editor resume on that loop. Answering runs an action
 * while a timer on the same loop hands each modal dialog that opens to a callback once, which lets
 * the tests click through message boxes and component editors. The tests then check grids, labels
 * and the alignment object's state against what the run produced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PriraTor.AlignmentObjects;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses.Dimensions;
using PriraTor.AlignmentObjects.ImageDatabase;
using PriraTor.AlignmentObjects.UIControls;
using PriraTor.EVRARIACommon.Factories;
using Xunit;

namespace Robotics.Tests
{
    // The alignment-object editor on a box sensor, a shift operator and an edge detector, shown
    // under Xvfb and driven through its own handlers; its dialogs are answered as they open.
    [Collection("009 configuration")]
    public class AlignmentScreensTests : AlignmentChain
    {
        /// <summary>
        /// Set by Open, and still null in tests that never open the editor, which Dispose allows
        /// for.
        /// </summary>
        private AlignmentObjectEditor editor;
        /// <summary>
        /// The thread's context when the test object was built; Dispose puts it back because
        /// OnEditorThread replaces it.
        /// </summary>
        private readonly System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;

        public AlignmentScreensTests()
        {
            // Gives the image database a file inside the test folder.
            Directory.CreateDirectory(folder);
            ao.ImageDatabasePath = Path.Combine(folder, "ao.db");
        }

        public override void Dispose()
        {
            // Restored before the editor is closed, so this thread no longer posts through a
            // control that is about to be disposed.
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            editor?.Close();
            editor?.Dispose();
            base.Dispose();
        }

        private void Open()
        {
            // Shown modeless; Pump then runs messages until it is visible.
            editor = new AlignmentObjectEditor(ao);
            editor.Show();
            Pump(() => editor.Visible);
        }

        // The editor's awaits come back through its own thread's message loop (Pump), as in the
        // program: Mono's WinForms context posts to the first thread that made one, and Show puts it back.
        private sealed class EditorThreadContext : System.Threading.SynchronizationContext
        {
            private readonly Control control;

            public EditorThreadContext(Control control) => this.control = control;

            /// <summary>
            /// BeginInvoke queues the callback on the control's thread and returns at once, and the
            /// callback runs when Pump or a dialog's loop processes messages. Send is not
            /// overridden, so it runs the callback directly on the caller.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
        }

        private void OnEditorThread(Action handler)
        {
            // Set on every call, because the context may have been swapped back since the last
            // one; it stays in place after the handler returns.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new EditorThreadContext(editor));
            handler();
        }

        /// <summary>
        /// Reads a private instance field declared on the object's own type; a misspelt name makes
        /// GetField return null, and the read then throws NullReferenceException.
        /// </summary>
        private static T Get<T>(object form, string field) =>
            (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private object Call(object form, string method, params object[] args)
        {
            object result = null;
            // Invokes a private instance method under the editor's context. An exception from the
            // handler arrives wrapped in TargetInvocationException, and a handler that shows a
            // dialog blocks here until that dialog closes.
            OnEditorThread(() => result = form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args));
            return result;
        }

        private static void Pump(Func<bool> done)
        {
            // Polls for up to 20 seconds, 10 ms at a time, with DoEvents running posted
            // continuations and timer ticks; the final assert fails the test if the condition
            // never held.
            var until = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done());
        }

        // Runs the action; each dialog that opens meanwhile is handed to answer once.
        private static List<Form> Answering(Action<Form> answer, Action action)
        {
            // Dialogs already answered, so a form that stays open after its callback is not
            // answered again.
            var seen = new List<Form>();
            // A WinForms timer ticks on the message loop, including the loop a modal dialog runs
            // inside action, so answers happen while action is blocked.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Takes the newest modal, visible, unseen form, one per tick, so several
                    // dialogs are answered 100 ms apart in the order they appear.
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                    if (dialog == null) return;
                    seen.Add(dialog);
                    answer(dialog);
                };
                timer.Start();
                action();
            }
            // The timer is disposed once action returns; the list holds every dialog answered, in
            // order.
            return seen;
        }

        // A message box's (or dialog's) button for the result, else the form closes.
        private static void Press(Form dialog, DialogResult result)
        {
            // Matches either the button's DialogResult or its caption with the mnemonic ampersand
            // removed, so &Yes matches Yes.
            var button = Controls(dialog).OfType<Button>().FirstOrDefault(b => b.DialogResult == result || b.Text.Replace("&", "") == result.ToString());
            if (button != null) button.PerformClick();
            else dialog.Close();
        }

        /// <summary>
        /// Every descendant control, depth first, each one before its children; the parent itself
        /// is left out.
        /// </summary>
        private static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        // The dialog's texts; Mono's message box keeps its message in a field.
        private static string Texts(Form dialog) => string.Join("|", Controls(dialog).Select(c => c.Text)
            .Concat(new[] { dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string }));

        // A left click on the cell of the grid's row in the named column, as the grid's MouseDown gives it.
        private void ClickCell(string gridName, int row, string column)
        {
            var grid = Get<DataGridView>(editor, gridName);
            // The centre of the cell's display rectangle becomes the click point; a cell out of
            // view gives an empty rectangle and a click at its corner.
            var cell = grid.GetCellDisplayRectangle(grid.Columns[column].Index, row, false);
            var args = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            // Calls the grid's MouseDown handler directly, named after the grid field, with the
            // grid as sender.
            Call(editor, gridName + "_MouseDown", grid, args);
        }

        private void Run()
        {
            // Counted before the click, so the wait below ends only on a run this click added, and
            // only once the button is enabled again.
            int runs = ao.PastRuns.Count;
            Call(editor, "runButton_Click", editor, EventArgs.Empty);
            Pump(() => ao.PastRuns.Count > runs && Get<Button>(editor, "runButton").Enabled);
        }

        /// <summary>
        /// The same resource lookup the editor's messages use, for the current UI culture.
        /// </summary>
        private static string PriraTorResources(string key) =>
            new System.Resources.ResourceManager("PriraTor.Properties.Resources", typeof(AlignmentComponent).Assembly).GetString(key);

        [Fact]
        public void AddEditAndDeleteAComponent()
        {
            Open();
            var sensors = Get<DataGridView>(editor, "sensorsGrid");

            // Add: the component editor opens on a new camera sensor.
            var added = Answering(d => d.Close(), () => Call(editor, "addSensorBtn_Click", editor, EventArgs.Empty));
            // The add button opens exactly one dialog, a component editor on a new camera sensor,
            // which is closed at once; the new sensor joins the chain's one and is named Sensor2.
            var componentEditor = Assert.IsType<AlignmentComponentEditorForm>(added.Single());
            Assert.IsType<SensorCamera>(componentEditor.AlignmentComponent);
            Assert.Equal(2, ao.aOSensors.Count);
            Assert.Equal(2, sensors.Rows.Count);
            Assert.Equal("Sensor2", sensors.Rows[1].Cells["nameColumn1"].Value);

            // Edit: choosing another tool in the setup grid replaces the box, in its place (Mono's
            // grid reports the new tool as the old value too).
            Answering(d =>
            {
                // The old value handed to the handler is the tool grid item itself, and the
                // wrapped component already holds SensorCircle before the handler runs.
                var setup = Get<PropertyGrid>(d, "propertyGridSetup");
                var tool = ToolItem(setup);
                ((AlignmentComponent)((BasePropertiesWrapper)setup.SelectedObject).WrappedObject).Tool = AlignmentComponentTools.SensorCircle;
                Call(d, "propertyGridSetup_PropertyValueChanged", setup, new PropertyValueChangedEventArgs(tool, AlignmentComponentTools.SensorCircle));
                d.Close();
            }, () => ClickCell("sensorsGrid", 0, "editColumn1"));
            // The replacement takes index 0, the shift operator's input now points at it, and the
            // grid row shows its Guid.
            var circle = Assert.IsType<SensorCircle>(ao.aOSensors[0]);
            Assert.Equal(2, ao.aOSensors.Count);
            Assert.Same(circle, shift.InputComponents.Single());
            Assert.Equal(circle.Guid, sensors.Rows[0].Cells["guidColumn1"].Value);

            // A detector's tool list offers the detectors only.
            var offered = new List<object>();
            Answering(d =>
            {
                var tool = ToolItem(Get<PropertyGrid>(d, "propertyGridSetup"));
                // Asks the tool property's converter for its standard values, with the grid item
                // as the context.
                offered.AddRange(tool.PropertyDescriptor.Converter.GetStandardValues((System.ComponentModel.ITypeDescriptorContext)tool).Cast<object>());
                d.Close();
            }, () => ClickCell("detectorsGrid", 0, "editColumn3"));
            Assert.Contains(AlignmentComponentTools.DetectorSeam, offered);
            // Every offered tool name must start with Detector.
            Assert.All(offered, t => Assert.StartsWith("Detector", t.ToString()));

            // Copy, then delete the copy after its question.
            ClickCell("sensorsGrid", 1, "copyColumn1");
            // The copy is appended as the third row and the third sensor.
            Assert.Equal(3, sensors.Rows.Count);
            var copy = ao.aOSensors[2];
            // The delete asks once, naming the component; Yes removes it from both the object and
            // the grid.
            var asked = Answering(d => Press(d, DialogResult.Yes), () => ClickCell("sensorsGrid", 2, "deleteColumn1"));
            Assert.Contains(string.Format(PriraTorResources("DeleteComponentMessage"), copy.Name), Texts(asked.Single()));
            Assert.DoesNotContain(copy, ao.aOSensors);
            Assert.Equal(2, sensors.Rows.Count);
        }

        private static GridItem ToolItem(PropertyGrid setup)
        {
            // Climbs to the root so the search covers every category, not just the selected
            // item's; First throws if no item has the localised tool label.
            var root = setup.SelectedGridItem;
            while (root.Parent != null) root = root.Parent;
            return Flatten(root).First(i => i.Label == PriraTorResources("ComponentToolDisplayName"));
        }

        /// <summary>
        /// Each item followed by all of its descendants, depth first.
        /// </summary>
        private static IEnumerable<GridItem> Flatten(GridItem item) =>
            new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(Flatten));

        /// <summary>
        /// Reads the event's backing delegate field and counts its subscribers; an event with none
        /// has a null field, which gives 0.
        /// </summary>
        private static int Handlers(object source, string eventField) =>
            ((Delegate)source.GetType().GetField(eventField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source))?.GetInvocationList().Length ?? 0;

        // As the editor opens it; the answer runs once the editor's first run is done.
        private void EditComponent(AlignmentComponent component, Action<Form> answer) =>
            Answering(d =>
            {
                // Waits for the component editor's own first run, shown by its execute button
                // being enabled again, before answering; ShowDialog keeps OnEditorThread blocked
                // until d.Close.
                Pump(() => Get<Button>(d, "buttonExecuteCompleteProcess").Enabled);
                answer(d);
                d.Close();
            }, () => OnEditorThread(() => new AlignmentComponentEditorForm(component, ao, editor).ShowDialog()));

        [Fact]
        public void TheComponentEditorBindsTheRegionOnceAndDisposesTheInputViewsItReplaces()
        {
            Open();
            Run();

            // Each completed run reloads the views: the detector's region stays bound to the view
            // once, and is let go when the editor closes.
            var point = edge.Aoi.CenterLocation.Point;
            int bound = 0;
            EditComponent(edge, d =>
            {
                Call(d, "OnComponentCompleted");
                Call(d, "OnComponentCompleted");
                // Counted while the dialog is still open after two reloads; 1 shows the region was
                // not bound again on each reload, and the 0 after closing shows it was released.
                bound = Handlers(point, "PointLocationChanged");
            });
            Assert.Equal(1, bound);
            Assert.Equal(0, Handlers(point, "PointLocationChanged"));

            // The operator's input view that a completed run replaces is disposed.
            Control replaced = null;
            EditComponent(shift, d =>
            {
                // The Tag of the first visualisation tab holds the input view shown before the
                // extra completion.
                replaced = (Control)Get<TabControl>(d, "tabControlVisualization").TabPages[0].Tag;
                Call(d, "OnComponentCompleted");
            });
            Assert.True(replaced.IsDisposed);
        }

        [Fact]
        public void RunShowsStatusPoseTimesAndMetrics()
        {
            Open();

            Run();

            // The status label shows the localised description of the status. The results grid
            // shows the pose X to three decimals, and the detector grid shows the metric with up
            // to three decimals and the execution time.
            Assert.Equal(PriraTor.EVRARIACommon.Extensions.EnumExtensions.GetLocalizedDescription(ao.AlignmentStatus), Get<Label>(editor, "statusLabel").Text);
            var pose = ao.PastRuns.Single();
            Assert.Equal(pose.X.ToString("F3"), Get<DataGridView>(editor, "resultsGrid").Rows[0].Cells["columnX"].Value);
            var detectors = Get<DataGridView>(editor, "detectorsGrid");
            Assert.Equal(((DetectorComponentResults)edge.ComponentResults).CalculatedMetric.ToString("0.###"), detectors.Rows[0].Cells["metricColumn3"].Value);
            Assert.Equal(edge.ComponentResults.ComponentExecutionTimeMs, detectors.Rows[0].Cells["timeColumn3"].Value);
            // After one run, the first metrics cell holds the integer 1.
            Assert.Equal(1, Get<DataGridView>(editor, "metricsGrid").Rows[0].Cells[0].Value);

            // Without a destination transform the editor still opens, titled by the object's name.
            editor.Close();
            ao.DestinationTransform = -1;
            Open();
            // The expected title is the name ao joined to _Transform Results.
            Assert.Equal("ao_Transform Results", Get<GroupBox>(editor, "evrariaGroupBox1").Text);
        }

        [Fact]
        public void MetricsWindowAddsAFavouriteAndClearsPastRuns()
        {
            Open();
            Run();
            // A second run with the box resized to 2 × 8 gives two different runs for the metric
            // statistics.
            box.Size = new Size2d(2, 8);
            Run();
            var metrics = Get<DataGridView>(editor, "metricsGrid");

            Answering(d =>
            {
                // The outer timer keeps ticking during the nested Answering, so it may meet the
                // clear confirmation too; returning here leaves that dialog to the inner call,
                // whose seen list is separate.
                if (!(d is MetricDetailsWindow window)) return;
                var table = Get<DataGridView>(window, "analysisTable");
                // Column 2 of the first row picks the statistic the favourite is made from; the
                // test expects a key beginning with Max(.
                table.CurrentCell = table.Rows[0].Cells[2];
                Call(window, "addToFavoriteToolStripMenuItem_Click", window, EventArgs.Empty);
                // Clearing asks first, and Yes confirms it.
                Answering(m => Press(m, DialogResult.Yes), () => Call(window, "clearPastRunsToolStripMenuItem_Click", window, EventArgs.Empty));
                window.Close();
            }, () => Call(editor, "MetricsGrid_CellClick", metrics, new DataGridViewCellEventArgs(metrics.Columns["detailsColumn"].Index, 0)));

            // Single requires exactly one favourite key beginning with Max(, and the metrics grid
            // must gain a column headed with it.
            var favourite = ao.FavoriteMetrics.Keys.Single(k => k.StartsWith("Max("));
            Assert.Contains(metrics.Columns.Cast<DataGridViewColumn>(), c => c.HeaderText == favourite);
            Assert.Empty(ao.PastRuns);
            Assert.Empty(ao.PastRunsResults);
            // After clearing, the count cell shows the string 0, not the integer shown after a
            // run.
            Assert.Equal("0", metrics.Rows[0].Cells[0].Value);
        }

        [Fact]
        public void DatabaseSourceStepsThroughTheEntries()
        {
            // Three entries: the box 2, 4 and 6 mm wide, each with the X a live run finds.
            var db = new AODatabase(ao.ImageDatabasePath);
            // Entries are stamped one second apart from a common start, so their order is the
            // order in which they were written.
            var start = DateTime.Now;
            var expected = new List<double>();
            for (int i = 0; i < 3; i++)
            {
                box.Size = new Size2d(2 + 2 * i, 8);
                // Each live run is reset first, and the X of transform 0 after it is the value a
                // database run on the same image should reproduce.
                ao.ResetPrimaryExecution();
                ao.ExecutePrimaryAsync(false).Wait();
                expected.Add(PriraTor.AlignmentObjects.HelperClasses.HelperMethods.CalculatePose(DataInterface.Instance.Configuration.Transforms[0].Value).X);
                // Stores the box sensor's image under this timestamp and queues the entry.
                db.AddBitmapInfo(start.AddSeconds(i), box.Guid, ((ProcessingComponentResults2D)box.ComponentResults).BitmapInfo);
                db.AddEntryToQueue(start.AddSeconds(i));
            }
            // Closed before the editor opens the same file.
            db.Dispose();
            // An 8 mm box lets the final live run be told apart from the last stored entry.
            box.Size = new Size2d(8, 8);
            Open();
            var strip = Get<ImageDatabaseStripControl>(editor, "imageDatabaseStripControl");
            var entries = ao.aODatabase.GetTimestamps().ToList();
            // The editor's own database sees all three entries.
            Assert.Equal(3, entries.Count);

            // Checking the radio button switches the acquisition source to the database.
            OnEditorThread(() => Get<RadioButton>(editor, "rb_DB").Checked = true);
            Assert.Equal(AcquisitionSource.ImageDatabase, ao.ImageDatabaseConfig.Source);
            // Starting from the first entry, next, next and previous should land on entries 1, 2
            // and 1. The database's current time, the strip's selection and the run's X must move
            // together.
            foreach (var (handler, entry) in new[] { ("btn_next_Click", 1), ("btn_next_Click", 2), ("btn_previous_Click", 1) })
            {
                Run(() => Call(editor, handler, editor, EventArgs.Empty));
                Assert.Equal(entries[entry], ao.aODatabase.currDateTime);
                Assert.Equal(entries[entry], strip.SelectedTimestamp);
                Assert.Equal(expected[entry], ao.PastRuns.Last().X, 3);
            }

            OnEditorThread(() => Get<RadioButton>(editor, "rb_Live").Checked = true);
            Run();
            // Back on live acquisition the run uses the 8 mm box, whose X must differ from the 6
            // mm entry's at three decimals.
            Assert.NotEqual(expected[2], ao.PastRuns.Last().X, 3);
        }

        private void Run(Action start)
        {
            // The same wait as Run(), for a run started by any handler.
            int runs = ao.PastRuns.Count;
            start();
            Pump(() => ao.PastRuns.Count > runs && Get<Button>(editor, "runButton").Enabled);
        }

        [Fact]
        public void DeletingAComponentThatAnotherUsesLeavesItsUserWithoutInput()
        {
            Open();

            // Yes to the delete question removes the only sensor before the run.
            Answering(d => Press(d, DialogResult.Yes), () => ClickCell("sensorsGrid", 0, "deleteColumn1"));
            Run();

            Assert.Empty(ao.aOSensors);
            // The shift operator keeps its input slot, now null, so the run ends as DetectorFailed
            // and the operators grid shows an empty input name.
            Assert.Null(shift.InputComponents.Single());
            Assert.Equal(AlignmentStatus.DetectorFailed, ao.AlignmentStatus);
            var operators = Get<DataGridView>(editor, "operatorsGrid");
            Assert.Equal(string.Empty, operators.Rows[0].Cells["inputColumn2"].Value);
        }

        [Fact]
        public void RunWithoutAConnectedCameraIsRefused()
        {
            // With the capture controller's camera destroyed, a fresh camera sensor takes the
            // place of the shift operator's input.
            DataCaptureController.Instance.DestroyCamera();
            var camera = Add<SensorCamera>(AlignmentComponentTools.SensorCamera);
            shift.InputComponents[0] = camera;
            Open();

            // The run button shows one message box, answered with OK; no run is recorded, and the
            // camera's status stays None.
            var shown = Answering(d => Press(d, DialogResult.OK), () => Call(editor, "runButton_Click", editor, EventArgs.Empty));

            Assert.Contains(PriraTorResources("CameraIsNotInitialized"), Texts(shown.Single()));
            Assert.Empty(ao.PastRuns);
            Assert.Equal(AlignmentComponentStatus.None, camera.AlignmentComponentStatus);
        }

        [Fact]
        public void DatabaseFileThatCannotBeLoadedLeavesTheEditorWithoutADatabase()
        {
            ao.ImageDatabasePath = Path.Combine(folder, "broken.db");
            // A file that cannot be loaded as an image database takes the place of the database
            // file.
            File.WriteAllBytes(ao.ImageDatabasePath, new byte[16384]);
            Open();

            // Opening still succeeds: the editor has no database and hides the strip, and a live
            // run records one pose.
            Assert.Null(ao.aODatabase);
            Assert.False(Get<ImageDatabaseStripControl>(editor, "imageDatabaseStripControl").Visible);
            Run();
            Assert.Single(ao.PastRuns);
        }
    }
}
