/*
 * Tests an alignment object's running, editing, statistics and image-database handling on one
 * fixed chain: a box sensor, a shift operator and an edge detector, built again for every test
 * because xUnit makes a new class instance per test. Each test drives the object as the editor
 * would, mostly through Run, which resets, queues sensor commands, executes and reads the pose
 * from transform 0 of the configuration. That configuration sits on the DataInterface singleton,
 * so the constructor replaces it each time. Dispose closes any open database and deletes the
 * test's temporary folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.AlignmentObjects;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.Dimensions;
using PriraTor.AlignmentObjects.ImageDatabase;
using PriraTor.EVRARIACommon.Factories;
using Xunit;

namespace Robotics.Tests
{
    // A box sensor (16 x 8 pixels, 1 mm a pixel, centred on 0) shifted by an operator, and an edge
    // detector that finds the box's left side: the pose's X is the side's place in mm.
    public abstract class AlignmentChain : IDisposable
    {
        /// <summary>
        /// A new folder under the temp directory for each instance, so one test's databases and
        /// exports never meet another's; Dispose removes it.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// DestinationTransform 0 ties the run's result to Transforms[0], which Destination reads.
        /// </summary>
        protected readonly AlignmentObject ao = new AlignmentObject("ao") { DestinationTransform = 0 };
        protected readonly SensorBox box;
        protected readonly OperatorShift shift;
        protected readonly DetectorEdge edge;

        protected AlignmentChain()
        {
            // Replacing the singleton's configuration drops whatever an earlier test left there;
            // the 16 x 8 pixel size is the image the box is drawn in.
            DataInterface.Instance.Configuration = new AOConfiguration();
            DataInterface.Instance.Configuration.CameraProperties.Pixels = new SizeF(16, 8);
            box = Add<SensorBox>(AlignmentComponentTools.SensorBox);
            box.Size = new Size2d(4, 8);
            box.Color = SensorColors.WhiteOnBlackBackground;
            shift = Add<OperatorShift>(AlignmentComponentTools.OperatorShift, box);
            shift.Offset = new Point(3, 0);
            edge = Add<DetectorEdge>(AlignmentComponentTools.DetectorEdge, shift);
        }

        public virtual void Dispose()
        {
            ao.aODatabase?.Dispose();
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        // As the editor adds a component: built by the factory, named by the alignment object.
        protected T Add<T>(AlignmentComponentTools tool, params AlignmentComponent[] inputs) where T : AlignmentComponent
        {
            // The object names the component before AddComponent, and the inputs are wired before
            // it joins, in the editor's order.
            var component = (T)Factory.Construct(tool, tool.ToString());
            component.Name = ao.GetNameForComponent(component);
            component.InputComponents.AddRange(inputs);
            ao.AddComponent(component);
            return component;
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because each rewrites
    /// DataInterface.Instance.Configuration and some use the static warning event.
    /// </summary>
    [Collection("009 configuration")]
    public class AlignmentObjectTests : AlignmentChain
    {
        private BindableTransform Destination => DataInterface.Instance.Configuration.Transforms[0];

        // As the editor's Run button does.
        private Pose Run()
        {
            ao.ResetPrimaryExecution();
            ao.QueueAllSensorScanControllerCommands();
            // runDecisionAlgorithms false runs the chain alone; Wait blocks so the pose read next
            // comes from this run.
            ao.ExecutePrimaryAsync(runDecisionAlgorithms: false).Wait();
            return HelperMethods.CalculatePose(Destination.Value);
        }

        [Fact]
        public void RunsTheChainToTheDetectedPoseAndSetsTheDestinationTransform()
        {
            // The circle sensor feeds nothing, so the run is expected to leave it at status None
            // and to leave it out of ao.Sensors.
            var unused = Add<SensorCircle>(AlignmentComponentTools.SensorCircle);
            AlignmentObject completed = null;
            ao.ExecutionCompleted += o => completed = o;
            ao.ResetPrimaryExecution();
            // Started after the reset, the waiter blocks for up to 10 s until this run sets the
            // destination value, and it must see the same 0.5 mm pose.
            var waiter = Task.Run(() => Destination.WaitAndGetValue(10000));

            var pose = Run();

            Assert.Equal(AlignmentStatus.Pass, ao.AlignmentStatus);
            Assert.Same(ao, completed);
            Assert.Equal(0.5, pose.X, 3);
            Assert.Equal(-0.5, pose.Y, 3);
            Assert.Equal(TransformStates.Valid, Destination.State);
            Assert.Equal(0.5, HelperMethods.CalculatePose(waiter.Result).X, 3);
            Assert.Equal(new AlignmentComponent[] { box, shift }, ao.Sensors.Concat<AlignmentComponent>(ao.Operators));
            Assert.Equal(AlignmentComponentStatus.None, unused.AlignmentComponentStatus);
        }

        [Fact]
        public void DetectorLooksOnlyInsideItsAreaOfInterest()
        {
            // The shifted box's two edges lie at X 0.5 and 4.5; a region around each finds that one.
            edge.Aoi.Size.Width = 4;
            edge.Aoi.Size.Height = 8;
            // A 4 mm wide area centred at 4.5 spans 2.5 to 6.5 and holds only the right edge;
            // centred at 0.5 it spans -1.5 to 2.5 and holds only the left.
            edge.Aoi.CenterLocation.Point.X = 4.5;
            Assert.Equal(4.5, Run().X, 3);
            edge.Aoi.CenterLocation.Point.X = 0.5;
            Assert.Equal(0.5, Run().X, 3);
        }

        [Fact]
        public void EditsItsComponentsAsTheEditorDoes()
        {
            // The copy is expected to get a new Guid and the next operator name, keep the same
            // input and be appended after the original.
            var copy = ao.DuplicateComponent(shift);
            Assert.Equal("Operator2", copy.Name);
            Assert.NotEqual(shift.Guid, copy.Guid);
            Assert.Same(box, copy.InputComponents.Single());
            Assert.Equal(new[] { shift, copy }, ao.aOOperators);

            // Changing a component's tool replaces it where it stands, inputs and users kept.
            var mirror = (OperatorComponent)Factory.Construct(AlignmentComponentTools.OperatorMirror, shift.Name);
            ao.ReplaceComponent(shift, mirror);
            Assert.Equal(new[] { mirror, copy }, ao.aOOperators);
            Assert.Same(box, mirror.InputComponents.Single());
            Assert.Same(mirror, edge.InputComponents.Single());
            Assert.Same(ao, mirror.Parent);

            // The editor then deletes the old one (no longer there) and inserts the new one again.
            ao.DeleteComponent(shift);
            ao.InsertComponent(0, mirror);
            // Deleting a component that was already replaced changes nothing, and inserting one
            // that is already present still leaves it there once.
            Assert.Equal(new[] { mirror, copy }, ao.aOOperators);

            // The detector's input slot stays but holds null; Operators is then expected empty
            // while aOOperators still holds copy, which feeds no component.
            ao.DeleteComponent(mirror);
            Assert.Null(edge.InputComponents.Single());
            Assert.Equal(new[] { copy }, ao.aOOperators);
            Assert.Empty(ao.Operators);
        }

        [Fact]
        public void RecordsRunsAndComputesTheirStatistics()
        {
            foreach (var offset in new[] { 3, 5 })
            {
                // Offsets 3 and 5 put the left side at 0.5 and 2.5 mm, one mm per pixel of offset.
                shift.Offset = new Point(offset, 0);
                var pose = Run();
                // As the editor records a run.
                ao.PastRuns.Add(new RunData { X = pose.X, Y = pose.Y, ExecutionTime = ao.ExecutionTimeMs.ToString("0.000") });
                ao.PastRunsResults.Add(ao.AlignmentStatus == AlignmentStatus.Pass ? 1 : 0);
            }

            var x = MetricAnalysisHelper.GetAxes().Single(a => a.Item1 == "X [mm]").Item2;
            var values = MetricAnalysisHelper.GetValues(ao.PastRuns, x);
            Assert.Equal(new[] { 0.5, 2.5 }, values.Select(v => Math.Round(v, 3)));
            Assert.Equal(1.5, MetricAnalysisHelper.Avg(values), 3);
            // The deviations from 1.5 are -1 and +1, so dividing by the count gives sqrt(2/2) =
            // 1.0; dividing by count - 1 would give 1.414, so the expected value pins the
            // population form.
            Assert.Equal(1.0, MetricAnalysisHelper.StdDev(values), 3);
            Assert.Equal(0.5, MetricAnalysisHelper.Min(values), 3);
            Assert.Equal(2.5, MetricAnalysisHelper.Max(values), 3);
            Assert.Equal(new[] { 1, 1 }, ao.PastRunsResults);
        }

        [Fact]
        public void SavesFailedRunsToTheDatabaseAndPlaysThemBack()
        {
            ao.ImageDatabasePath = Path.Combine(folder, "runs.db");
            // This first run passes, and a passing run is expected to add nothing to the database.
            ao.EnsureDatabase();
            Run();
            Assert.Empty(ao.aODatabase.ImageGroupsByTime);

            // Runs that fail are saved (the default save mode): a box of 4 and one of 8 mm.
            edge.MetricPassThreshold = 2;
            foreach (var width in new[] { 4, 8 })
            {
                box.Size = new Size2d(width, 8);
                Run();
                // A threshold of 2 makes the detector fail each run, and only failed runs are
                // saved.
                Assert.Equal(AlignmentStatus.DetectorFailed, ao.AlignmentStatus);
                // Keeps the two runs' times apart, since ImageGroupsByTime files its entries by
                // time.
                Thread.Sleep(2);
            }
            ao.aODatabase.Dispose();

            // As the editor opens a database and plays it back: the stored boxes, not a live one.
            var db = new AODatabase(ao.ImageDatabasePath);
            db.Load();
            ao.aODatabase = db;
            var source = ao.ImageDatabaseConfig.ApplyAcquisitionSource(AcquisitionSource.ImageDatabase, db,
                () => ao.SetSensorDBOverride(), ao.ClearAllDBOverrides);
            Assert.True(source.Success);
            // The live box is now 2 mm wide, so the poses below show whether the stored images or
            // the live one were used.
            box.Size = new Size2d(2, 8);
            var first = db.GetEntryByIndex(0);
            Assert.Equal(box.Guid, db.GetImagesAt(first).Single().SensorGUID);
            var poses = new[] { first, db.NextEntry(first) }.Select(entry =>
            {
                Assert.True(ao.SetSensorDBOverride(entry));
                Assert.Equal(entry, db.currDateTime);
                return Run().X;
            }).ToList();
            // The stored 4 mm box gives 0.5; the 8 mm box reaches 2 mm further left and gives
            // -1.5.
            Assert.Equal(new[] { 0.5, -1.5 }, poses.Select(x => Math.Round(x, 3)));
            Assert.Equal(first, db.PreviousEntry(db.currDateTime));

            using (var composite = db.CreateCompositeView(first))
            {
                // The composite is expected at 1440 x 1080 whatever the 16 x 8 source size, with a
                // corner pixel that differs from one at the left middle.
                Assert.Equal(new Size(1440, 1080), composite.Size);
                Assert.NotEqual(composite.GetPixel(0, 0).ToArgb(), composite.GetPixel(100, 540).ToArgb());
            }
            db.ExportToImage(folder, "export", "png");
            // One PNG for each saved run: two failed runs, each holding the box sensor's single
            // image.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "export"), "*.png", SearchOption.AllDirectories).Length);

            ao.ImageDatabaseConfig.ApplyAcquisitionSource(AcquisitionSource.LiveCamera, db, () => ao.SetSensorDBOverride(), ao.ClearAllDBOverrides);
            // Back on the live camera, the 2 mm box's left side lies 1 mm to the right of the 4 mm
            // box's, at 1.5.
            Assert.Equal(1.5, Run().X, 3);
        }

        [Fact]
        public void SensorThatFailsStopsTheRun()
        {
            var file = Add<SensorFile>(AlignmentComponentTools.SensorFile);
            file.FileName = Path.Combine(folder, "missing.png");
            // Giving the detector the file sensor as input cuts the box chain out of the run.
            edge.InputComponents[0] = file;
            ao.ResetPrimaryExecution();
            var waiter = Task.Run(() => Destination.WaitAndGetValue(10000));

            // The missing file makes the sensor fail, so the detector never runs, the destination
            // turns Invalid and the waiter ends in an InvalidOperationException.
            Run();

            Assert.Equal(AlignmentStatus.SensorFailed, ao.AlignmentStatus);
            Assert.Equal(AlignmentComponentStatus.None, edge.AlignmentComponentStatus);
            Assert.Equal(TransformStates.Invalid, Destination.State);
            Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => waiter.Wait()).InnerException);
        }

        [Fact]
        public void CancelledRunEndsWithTheSensorsStatus()
        {
            Environment.SetEnvironmentVariable("ARENA_SIM_CAMERAS", "TRX051S-M@127.0.0.1");
            Assert.True(DataCaptureController.Instance.Initialize());
            var properties = DataInterface.Instance.Configuration.CameraProperties;
            // A hardware trigger with a 10 s timeout keeps the camera waiting, so the cancel 200
            // ms later lands during capture, as the OperationCanceledException check expects.
            properties.HardwareTrigger = true;
            properties.CameraCaptureTimeoutMs = 10000;
            var camera = Add<SensorCamera>(AlignmentComponentTools.SensorCamera);
            edge.InputComponents[0] = camera;

            ao.ResetPrimaryExecution();
            ao.QueueAllSensorScanControllerCommands();
            var run = ao.ExecutePrimaryAsync(false);
            Thread.Sleep(200);
            ao.CancelExecution();
            run.Wait();

            Assert.Equal(AlignmentStatus.SensorFailed, ao.AlignmentStatus);
            Assert.IsAssignableFrom<OperationCanceledException>(camera.CaughtException);
            Assert.Equal(TransformStates.Invalid, Destination.State);
            // Wiring the detector back to the shift and running again checks that a cancelled run
            // still lets the object pass.
            edge.InputComponents[0] = shift;
            Run();
            Assert.Equal(AlignmentStatus.Pass, ao.AlignmentStatus);
        }

        [Fact]
        public void DatabasePathThatIsNotValidLeavesNoDatabaseAndRunsOn()
        {
            string warning = null;
            var warned = new ManualResetEventSlim();
            PriraTor.EVRARIACommon.Events.GenericDelegate<string> log = w => { warning = w; warned.Set(); };
            AlignmentObject.LogWarningMessageEvent += log;
            // A relative path: EnsureDatabase is expected to open no database and to log a warning
            // instead.
            ao.ImageDatabasePath = "runs.db";

            ao.EnsureDatabase();
            edge.MetricPassThreshold = 2;
            // This run fails and would be saved, but with no database it must still end as
            // DetectorFailed.
            Run();

            AlignmentObject.LogWarningMessageEvent -= log;
            Assert.Null(ao.aODatabase);
            // The warning may arrive on another thread, so the test waits up to 5 s for it rather
            // than checking at once.
            Assert.True(warned.Wait(5000));
            Assert.NotEmpty(warning);
            Assert.Equal(AlignmentStatus.DetectorFailed, ao.AlignmentStatus);
        }

        // A database file with one entry.
        private void MakeDatabase(string name)
        {
            var db = new AODatabase(Path.Combine(folder, name));
            // A 2 x 2 image of 4 bytes with a unit-diagonal transform, filed under the box
            // sensor's Guid; the entry is queued by its single time key.
            var image = new PriraTor.AlignmentObjects.AlignmentComponentResults.BitmapInfo(new byte[4], 2, 2, new ScanPackHelper.Xform_3d_type { Xx = 1, Yy = 1, Zz = 1 });
            db.AddBitmapInfo(DateTime.Now, box.Guid, image);
            db.AddEntryToQueue(db.ImageGroupsByTime.Keys.Single());
            db.Dispose();
        }

        [Fact]
        public void FullDatabaseMovesOnToTheNextFile()
        {
            // Both files hold an entry already: runs.db, and runs-01.db that comes after it.
            MakeDatabase("runs.db");
            MakeDatabase("runs-01.db");
            // 1e-9 GB is about one byte, so runs.db is over the limit from the start.
            DataInterface.Instance.Configuration.CameraProperties.MaxDBSizeGB = 1e-9;
            ao.ImageDatabasePath = Path.Combine(folder, "runs.db");
            ao.EnsureDatabase();
            edge.MetricPassThreshold = 2;

            Run();
            // Polls for up to 100 x 100 ms for the path to move on, since the switch may not be
            // done when Run returns.
            for (int i = 0; i < 100 && ao.ImageDatabasePath.EndsWith("runs.db"); i++) Thread.Sleep(100);

            Assert.Equal(Path.Combine(folder, "runs-01.db"), ao.ImageDatabasePath);
            Assert.Equal(ao.ImageDatabasePath, ao.aODatabase.DbFilePath);
            // The run's images went into runs.db (1 entry to 2), and the newly opened runs-01.db
            // shows nothing until Load reads its one earlier entry.
            Assert.Empty(ao.aODatabase.ImageGroupsByTime);
            ao.aODatabase.Load();
            Assert.Single(ao.aODatabase.ImageGroupsByTime);
            var full = new AODatabase(Path.Combine(folder, "runs.db"));
            full.Load();
            Assert.Equal(2, full.ImageGroupsByTime.Count);
            full.Dispose();
        }
    }
}
