/*
 * Tests that run each sensor component through its primary execution and check the 2D bitmap,
 * status and error it reports. The constructor resets the shared configuration singleton to a 16 x
 * 8 camera with binning 4 and prepares the shared capture controller. The Run helper executes a
 * component and casts its results, and each test then reads bytes, sizes and error codes from
 * them. Several tests change the camera properties, the trigger source or the camera itself, and
 * rely on the next instance's constructor to set the configuration again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.AlignmentObjects;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.Dimensions;
using PriraTor.EVRARIACommon.Events;
using ScanPackHelper;
using Xunit;

namespace Robotics.Tests
{
    // One class: the sensors share the configuration and the capture controller singletons.
    [Collection("009 configuration")]
    public class AlignmentSensorTests
    {
        public AlignmentSensorTests()
        {
            // xUnit builds a new instance for every test, so this constructor replaces the whole
            // configuration before each one and undoes the pixel, timeout and trigger changes that
            // earlier tests made.
            DataInterface.Instance.Configuration = new AOConfiguration();
            DataInterface.Instance.Configuration.CameraProperties.Pixels = new SizeF(16, 8);
            DataInterface.Instance.Configuration.CameraProperties.Binning = 4;
            DataInterface.Instance.Configuration.CameraProperties.ExposureTime = 1000;
            // Set before the controller is prepared and before the camera tests call Initialize,
            // which must return true with a camera connected. The variable is process-wide.
            Environment.SetEnvironmentVariable("ARENA_SIM_CAMERAS", "TRX051S-M@127.0.0.1");
            DataCaptureController.Instance.PrepareForScan();
        }

        /// <summary>
        /// Resetting first lets one test run the same component several times. The Wait blocks
        /// until the primary execution ends. The cast gives null if the results are of another
        /// type.
        /// </summary>
        private static ProcessingComponentResults2D Run(AlignmentComponent component)
        {
            component.ResetComponentPrimaryExecution();
            component.ComponentExecutePrimary().Wait();
            return component.ComponentResults as ProcessingComponentResults2D;
        }

        [Fact]
        public void BoxSensorGeneratesItsBoxInTheCameraImage()
        {
            var box = new SensorBox("box", Guid.NewGuid()) { Size = new Size2d(4, 2) };

            // With the default colour the box is drawn as zero bytes on a 255 background.
            var result = Run(box);

            Assert.Equal(AlignmentComponentStatus.Pass, box.AlignmentComponentStatus);
            Assert.Equal(16, result.BitmapInfo.Width);
            Assert.Equal(8, result.BitmapInfo.Height);
            var pixels = result.BitmapInfo.BitmapByteArray;
            // A 4 x 2 box covers 8 pixels. The image holds one byte per pixel, row by row, so
            // index 4 * 16 + 8 is row 4, column 8, the middle of the 16 x 8 image.
            Assert.Equal(8, pixels.Count(p => p == 0));
            Assert.Equal(0, pixels[4 * 16 + 8]);
            Assert.Equal(255, pixels[0]);

            // Reversing the colours makes the same 8 box pixels 255, so the count moves from zeros
            // to 255s.
            box.Color = SensorColors.WhiteOnBlackBackground;
            Assert.Equal(8, Run(box).BitmapInfo.BitmapByteArray.Count(p => p == 255));
        }

        [Fact]
        public void CircleSensorGeneratesItsCircleWithoutAnInput()
        {
            DataInterface.Instance.Configuration.CameraProperties.Pixels = new SizeF(64, 64); // binning 4: a 16 x 16 image
            var circle = new SensorCircle("circle", Guid.NewGuid()) { Radius = 3 };

            var result = Run(circle);

            Assert.Null(circle.CaughtException);
            Assert.Equal(AlignmentComponentStatus.Pass, circle.AlignmentComponentStatus);
            var pixels = result.BitmapInfo.BitmapByteArray;
            // 8 * 16 + 8 is row 8, column 8, the centre of the 16 x 16 image, where a circle with
            // no input component is drawn.
            Assert.Equal(0, pixels[8 * 16 + 8]);
            Assert.Equal(255, pixels[0]);
            // A radius of 3 covers about 28 pixels (pi * 9 is about 28.3). The range 21 to 37
            // leaves room for how edge pixels are rasterised.
            Assert.InRange(pixels.Count(p => p == 0), 21, 37);
        }

        [Fact]
        public void FileSensorReadsTheFileAsGreyAndRereadsItWhenItChanges()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            WriteGreyImage(path, 10);
            var sensor = new SensorFile("file", Guid.NewGuid()) { FileName = path };

            var first = Run(sensor).BitmapInfo;
            Assert.Equal(AlignmentComponentStatus.Pass, sensor.AlignmentComponentStatus);
            // The 3 x 2 colour PNG comes back as one grey byte per pixel: 10 * (i + 1) for i from
            // 0 to 5.
            Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60 }, first.BitmapByteArray);
            // While the file is unchanged, a second run returns the same BitmapInfo instance
            // instead of reading the file again.
            Assert.Same(first, Run(sensor).BitmapInfo);

            WriteGreyImage(path, 100);
            // Moving the write time a minute ahead makes the change visible even if the rewrite
            // lands within the file system's timestamp resolution.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
            // The rewritten first pixel is 100 * 1 % 256 = 100.
            Assert.Equal(100, Run(sensor).BitmapInfo.BitmapByteArray[0]);
            File.Delete(path);
        }

        [Fact]
        public void FileSensorFailsOnAMissingOrUnreadableFile()
        {
            var sensor = new SensorFile("file", Guid.NewGuid()) { FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png") };
            var missing = Run(sensor);
            Assert.Equal(AlignmentComponentStatus.Fail, sensor.AlignmentComponentStatus);
            Assert.Equal(VISION_ECR.VISION_ERROR_LOADING_IMAGE, missing.VisionEcr);
            // A missing file still yields an image of the configured 16 x 8 size, 128 bytes, next
            // to the loading error code.
            Assert.Equal(16 * 8, missing.BitmapInfo.BitmapByteArray.Length);

            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // Text under a .png name makes decoding fail, which the sensor catches and records as
            // CaughtException.
            File.WriteAllText(path, "not an image");
            sensor.FileName = path;
            Run(sensor);
            Assert.Equal(AlignmentComponentStatus.Fail, sensor.AlignmentComponentStatus);
            Assert.NotNull(sensor.CaughtException);
            File.Delete(path);
        }

        [Fact]
        public void SensorReportsTheDatabaseImageInsteadOfItsOwn()
        {
            var box = new SensorBox("box", Guid.NewGuid()) { DatabaseOverrideEnabled = true };
            var stored = new BitmapInfo(new byte[] { 1, 2, 3, 4 }, 2, 2, new Xform_3d_type { Xx = 1, Yy = 1, Zz = 1 });
            // With DatabaseOverrideEnabled, the next run reports this stored bitmap instead of
            // generating a box.
            box.SetNextBitmapInfoOverride(stored);

            var result = Run(box);
            Assert.Equal(AlignmentComponentStatus.Pass, box.AlignmentComponentStatus);
            Assert.Equal(stored.BitmapByteArray, result.BitmapInfo.BitmapByteArray);
            // The bytes match but the instance differs, so the result holds a copy of the stored
            // bitmap.
            Assert.NotSame(stored, result.BitmapInfo);

            // A null override stands for no stored image. The run fails with VISION_NO_DB_MATCH
            // and sets an error message.
            box.SetNextBitmapInfoOverride(null);
            var noMatch = Run(box);
            Assert.Equal(AlignmentComponentStatus.Fail, box.AlignmentComponentStatus);
            Assert.Equal(VISION_ECR.VISION_NO_DB_MATCH, noMatch.VisionEcr);
            Assert.NotNull(noMatch.ErrorMessage);
        }

        [Fact]
        public void CameraSensorGetsItsOwnFrameFromTheConnectedCamera()
        {
            var controller = DataCaptureController.Instance;
            Assert.True(controller.Initialize());
            var settings = new ImageCaptureSettings { ExposureTime = 5, Gain = 50 };
            // The settings are passed by ref and come back changed: exposure 5 becomes 20 and gain
            // 50 becomes 30, the values the camera took.
            Assert.True(controller.SetImageCaptureSettings(ref settings));
            Assert.Equal(20, settings.ExposureTime);
            Assert.Equal(30, settings.Gain);

            var first = new SensorCamera("first", Guid.NewGuid());
            var second = new SensorCamera("second", Guid.NewGuid());
            // Both sensors run at once against the one shared controller.
            Task.WhenAll(first.ComponentExecutePrimary(), second.ComponentExecutePrimary()).Wait();

            Assert.Equal(AlignmentComponentStatus.Pass, first.AlignmentComponentStatus);
            Assert.Equal(AlignmentComponentStatus.Pass, second.AlignmentComponentStatus);
            var a = ((ProcessingComponentResults2D)first.ComponentResults).BitmapInfo;
            var b = ((ProcessingComponentResults2D)second.ComponentResults).BitmapInfo;
            Assert.Equal(new SizeF(448, 336), new SizeF(a.Width, a.Height));
            // Each frame's pattern moves by 8 pixels: the two sensors got successive frames.
            Assert.Equal(8, Math.Abs((sbyte)(a.BitmapByteArray[0] - b.BitmapByteArray[0])));
        }

        [Fact]
        public void CameraSensorExcludesTheCaptureDelayNotTheTimeAfterTheFrame()
        {
            Assert.True(DataCaptureController.Instance.Initialize());
            var ao = new AlignmentObject("ao");
            var camera = new SensorCamera("camera", Guid.NewGuid());
            ao.AddComponent(camera);
            ao.AddComponent(new PriraTor.AlignmentObjects.Components.Detectors.DetectorEdge("edge", Guid.NewGuid()) { InputComponents = { camera } });

            // As the editor's Run button does, but the sensor runs a second after its frame came.
            camera.ResetComponentPrimaryExecution();
            // Queuing the commands triggers the frame before the sensor executes. The sleep then
            // puts 1.5 s between the frame and the sensor's execution.
            ao.QueueAllSensorScanControllerCommands();
            Thread.Sleep(1500);
            camera.ComponentExecutePrimary().Wait();

            Assert.Equal(AlignmentComponentStatus.Pass, camera.AlignmentComponentStatus);
            // ExcludedDowntimeUs is not public, so it is read by reflection. Renaming that
            // property breaks this test at run time, not at compile time.
            var excludedUs = (long)typeof(SensorCamera).GetProperty("ExcludedDowntimeUs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(camera);
            // The upper bound of 1,000,000 microseconds is below the 1.5 s sleep, so the check
            // fails if the wait after the frame was counted as excluded time.
            Assert.InRange(excludedUs, 1, 1000000);
        }

        [Fact]
        public void CameraCaptureFrameGivesTheFrameOrNullWhenNoneComes()
        {
            Assert.True(DataCaptureController.Instance.Initialize());
            // The controller keeps its camera in a private field named camera, read here by
            // reflection.
            var camera = (CameraBase)typeof(DataCaptureController).GetField("camera", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DataCaptureController.Instance);

            // CaptureFrame runs on a pool thread so the five second Wait can fail the test instead
            // of hanging it.
            var frame = Task.Run(camera.CaptureFrame);
            Assert.True(frame.Wait(5000));
            Assert.Equal(new Size(448, 336), frame.Result.Size);

            // On the hardware trigger line the software trigger is lost: no frame comes.
            DataInterface.Instance.Configuration.CameraProperties.CameraCaptureTimeoutMs = 100;
            // The 100 ms timeout set above lets CaptureFrame return null well within the five
            // second wait.
            Assert.True(camera.SetTriggerSource(true));
            var none = Task.Run(camera.CaptureFrame);
            Assert.True(none.Wait(5000));
            Assert.Null(none.Result);
            // The trigger source is set back to software because the controller and its camera
            // outlive this test.
            Assert.True(camera.SetTriggerSource(false));
        }

        [Fact]
        public void LiveViewDeliversFramesUntilStopped()
        {
            var controller = DataCaptureController.Instance;
            Assert.True(controller.Initialize());
            var frame = new ManualResetEventSlim();
            GenericDelegate<BitmapInfo> handler = b => frame.Set();
            // The handler sets the event on the first captured frame. It is removed at the end so
            // the singleton controller stops calling it in later tests.
            controller.ImageCapturedEvent += handler;

            Assert.True(controller.Start());
            Assert.True(controller.IsLive);
            Assert.True(frame.Wait(5000));
            Assert.True(controller.Stop());
            Assert.False(controller.IsLive);
            controller.ImageCapturedEvent -= handler;
        }

        [Fact]
        public void CameraSensorFailsWhenNoFrameComes()
        {
            Assert.True(DataCaptureController.Instance.Initialize());
            var properties = DataInterface.Instance.Configuration.CameraProperties;
            // With the hardware trigger set and no trigger arriving, capture ends after the 100 ms
            // timeout.
            properties.HardwareTrigger = true;
            properties.CameraCaptureTimeoutMs = 100;

            var timedOut = new SensorCamera("timeout", Guid.NewGuid());
            Run(timedOut);
            Assert.Equal(AlignmentComponentStatus.Fail, timedOut.AlignmentComponentStatus);
            // The expected text comes from the same resources the component reads, so it matches
            // whatever UI culture the test runs under.
            Assert.Equal(PriraTorResources("CameraTimeout"), timedOut.ComponentResults.ErrorMessage);

            var cancelled = new SensorCamera("cancelled", Guid.NewGuid());
            var run = cancelled.ComponentExecutePrimary();
            // The 200 ms sleep lets the execution start before CancelExecution is called.
            Thread.Sleep(200);
            cancelled.CancelExecution();
            run.Wait();
            Assert.Equal(AlignmentComponentStatus.Fail, cancelled.AlignmentComponentStatus);
            // IsAssignableFrom also accepts derived types such as TaskCanceledException.
            Assert.IsAssignableFrom<OperationCanceledException>(cancelled.CaughtException);
        }

        [Fact]
        public void CameraSensorFailsWithoutACamera()
        {
            // With the controller's camera destroyed, the sensor fails with the not-initialized
            // message instead of waiting for a frame.
            DataCaptureController.Instance.DestroyCamera();
            var sensor = new SensorCamera("camera", Guid.NewGuid());

            Run(sensor);

            Assert.Equal(AlignmentComponentStatus.Fail, sensor.AlignmentComponentStatus);
            Assert.Equal(PriraTorResources("CameraIsNotInitialized"), sensor.ComponentResults.ErrorMessage);
        }

        /// <summary>
        /// Reads the named string from the resources embedded in the assembly that defines
        /// AlignmentComponent, using the current UI culture.
        /// </summary>
        private static string PriraTorResources(string key) =>
            new System.Resources.ResourceManager("PriraTor.Properties.Resources", typeof(AlignmentComponent).Assembly).GetString(key);

        /// <summary>
        /// Writes a 3 x 2 PNG whose six pixels are grey first * (i + 1) % 256, filled row by row.
        /// For first = 100 the values are 100, 200, 44, 144, 244, 88.
        /// </summary>
        private static void WriteGreyImage(string path, int first)
        {
            using var bitmap = new Bitmap(3, 2, PixelFormat.Format24bppRgb);
            for (int i = 0; i < 6; i++)
            {
                var v = first * (i + 1) % 256;
                // i % 3 is the column and i / 3 the row, so i = 4 is column 1 of row 1.
                bitmap.SetPixel(i % 3, i / 3, Color.FromArgb(v, v, v));
            }
            bitmap.Save(path, ImageFormat.Png);
        }
    }
}
