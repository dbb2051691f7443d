/*
 * Checks operator and detector components one at a time, outside any alignment object. Each test
 * builds a component from its tool value through the registered factory, feeds it made images
 * wrapped in input components, and runs its primary execution to completion. It then compares the
 * output bytes, result pose, metric or error message with values worked out by hand. Make, Run and
 * Output form one path: Output builds an operator, applies its settings, runs it and requires a
 * pass before it returns the pixels. Images are row-major byte arrays, and detector poses are
 * checked in millimetres through each image's transform.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using PriraTor.AlignmentObjects;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Factories;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.EVRARIACommon.Factories;
using ScanPackHelper;
using Xunit;

namespace Robotics.Tests
{
    public class AlignmentOperatorDetectorTests
    {
        // Half a millimetre a pixel, pixel (0, 0) at (10, -5) mm.
        private static readonly Xform_3d_type HalfMm = new Xform_3d_type { Xx = 0.5f, Yy = 0.5f, Zz = 1, Dx = 10, Dy = -5 };

        /// <summary>
        /// A static constructor runs only once per type, so forcing AlignmentObject's here does its
        /// registration a single time, before any test below calls Make.
        /// </summary>
        static AlignmentOperatorDetectorTests()
        {
            // The first alignment object registers the component factory, as in the program.
            RuntimeHelpers.RunClassConstructor(typeof(AlignmentObject).TypeHandle);
        }

        /// <summary>An input that gives a made image, as a sensor does.</summary>
        private sealed class MadeImage : AlignmentComponent
        {
            /// <summary>
            /// The image handed out unchanged on every execution of this input.
            /// </summary>
            private readonly BitmapInfo image;

            public MadeImage(BitmapInfo image) : base("made") => this.image = image;

            /// <summary>
            /// Ignores its own inputs and reports the stored image as a 2D processing result, with
            /// an empty pose and an OK vision code, so the component under test receives it as an
            /// input result.
            /// </summary>
            protected override void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken) =>
                ComponentResults = new ProcessingComponentResults2D(new ProcessingComponentResults2DParameters(this, inputResults, new Pose(), image, VISION_ECR.VISION_OK, null));

            /// <summary>
            /// Does nothing, so Tool keeps whatever value the base class gives it.
            /// </summary>
            protected override void SetToolEnum()
            {
            }
        }

        /// <summary>
        /// Builds a width by height image row by row: index i is pixel (i % width, i / width), so
        /// with width 4, i = 5 is (1, 1). Each value is cast to byte, so the lambdas here stay
        /// within 0 to 255. The default transform is unit scale with no offset, which keeps poses
        /// in pixels.
        /// </summary>
        private static BitmapInfo Image(int width, int height, Func<int, int, int> pixel, Xform_3d_type? transform = null) =>
            new BitmapInfo(Enumerable.Range(0, width * height).Select(i => (byte)pixel(i % width, i / width)).ToArray(), width, height,
                transform ?? new Xform_3d_type { Xx = 1, Yy = 1, Zz = 1 });

        /// <summary>
        /// Builds through the registered factory and names the component after its tool; asking for
        /// the wrong component type throws InvalidCastException at the cast.
        /// </summary>
        private static T Make<T>(AlignmentComponentTools tool) where T : AlignmentComponent => (T)Factory.Construct(tool, tool.ToString());

        private static T Run<T>(AlignmentComponent component, params BitmapInfo[] inputs) where T : AlignmentComponentResultsBase
        {
            // Called before every run; the edge and licence tests run one component twice through
            // here.
            component.ResetComponentPrimaryExecution();
            // Each image gets its own input component, in argument order; with no images the
            // component runs on an empty input list.
            component.InputComponents = inputs.Select(i => (AlignmentComponent)new MadeImage(i)).ToList();
            // Blocks on the execution task so the results read below are complete.
            component.ComponentExecutePrimary().Wait();
            // Failures must come back through the results and the status, not as a caught
            // exception; the error-case tests below depend on this.
            Assert.Null(component.CaughtException);
            return (T)component.ComponentResults;
        }

        private static byte[] Output(AlignmentComponentTools tool, Action<OperatorComponent> set, params BitmapInfo[] inputs)
        {
            var op = Make<OperatorComponent>(tool);
            // set is null when the operator needs no settings.
            set?.Invoke(op);
            var result = Run<ProcessingComponentResults2D>(op, inputs);
            // Output is only for runs expected to pass; failing runs go through Run directly.
            Assert.Equal(AlignmentComponentStatus.Pass, op.AlignmentComponentStatus);
            return result.BitmapInfo.BitmapByteArray;
        }

        [Fact]
        public void TheRegisteredFactoryBuildsEveryTool()
        {
            // Every enum value must be constructible and come back with that Tool, that name, and
            // a component type whose name is a prefix of the tool's name.
            foreach (AlignmentComponentTools tool in Enum.GetValues(typeof(AlignmentComponentTools)))
            {
                var component = Make<AlignmentComponent>(tool);
                Assert.Equal(tool, component.Tool);
                Assert.Equal(tool.ToString(), component.Name);
                Assert.StartsWith(component.ComponentType.ToString(), tool.ToString());
            }
            // The low pass must be in the filter category, and that category's tool list must lead
            // back to it.
            var op = Make<OperatorComponent>(AlignmentComponentTools.OperatorLowPass);
            Assert.Equal(OperatorCategories.Filter, op.OperatorCategory);
            Assert.Contains(AlignmentComponentTools.OperatorLowPass, HelperMethods.GetSimilarComponentToolsForOperatorCategory(op.OperatorCategory));
        }

        [Fact]
        public void AddAndSubtractCombineTwoImagesPixelByPixel()
        {
            // Worked numbers: 100 + 200 = 300 saturates at 255, and 100 - 120 and 100 - 200 stop
            // at 0 instead of wrapping.
            var a = Image(4, 1, (x, y) => 100);
            var b = Image(4, 1, (x, y) => new[] { 0, 60, 120, 200 }[x]);
            Assert.Equal(new byte[] { 100, 160, 220, 255 }, Output(AlignmentComponentTools.OperatorAdd, null, a, b));
            Assert.Equal(new byte[] { 100, 40, 0, 0 }, Output(AlignmentComponentTools.OperatorSubtract, null, a, b));
        }

        [Fact]
        public void ShiftMovesASquare()
        {
            // square(left, top) lights a 2×2 block whose top-left pixel is (left, top).
            Func<int, int, Func<int, int, int>> square = (left, top) => (x, y) => x >= left && x < left + 2 && y >= top && y < top + 2 ? 255 : 0;
            // An offset of (2, 1) should move the block from (1, 1) to (3, 2) and leave the rest
            // of the 6×6 image at 0.
            var shifted = Output(AlignmentComponentTools.OperatorShift, o => ((OperatorShift)o).Offset = new System.Drawing.Point(2, 1), Image(6, 6, square(1, 1)));
            Assert.Equal(Image(6, 6, square(3, 2)).BitmapByteArray, shifted);
        }

        [Fact]
        public void MapSpreadsTheChosenLevels()
        {
            var mapped = Output(AlignmentComponentTools.OperatorMap, o =>
            {
                var map = (OperatorMap)o;
                map.InputBlack = 50;
                map.InputWhite = 150;
                map.OutputWhite = 200;
            }, Image(5, 1, (x, y) => new[] { 0, 50, 100, 150, 255 }[x]));
            // Levels from InputBlack to InputWhite are stretched onto 0 to 200. At the halfway
            // value, (100 - 50) / (150 - 50) × 200 = 100, while 0 and 255 clamp to 0 and 200.
            Assert.Equal(new byte[] { 0, 0, 100, 200, 200 }, mapped);
        }

        [Fact]
        public void ScaleAndCropKeepFeaturesInPlace()
        {
            var scale = Make<OperatorScale>(AlignmentComponentTools.OperatorScale);
            scale.Factor = 2;
            // Each source pixel becomes a 2×2 block, so the 2×2 image of 10, 20, 30 and 40 grows
            // to 4×4 and the pixel size halves from 0.5 to 0.25 mm.
            var scaled = Run<ProcessingComponentResults2D>(scale, Image(2, 2, (x, y) => 10 + 10 * (x + 2 * y), HalfMm)).BitmapInfo;
            Assert.Equal(new byte[] { 10, 10, 20, 20, 10, 10, 20, 20, 30, 30, 40, 40, 30, 30, 40, 40 }, scaled.BitmapByteArray);
            Assert.Equal(0.25f, scaled.Transform.Xx);

            var crop = Make<OperatorCrop>(AlignmentComponentTools.OperatorCrop);
            crop.Region = new System.Drawing.Rectangle(1, 1, 2, 2);
            // Pixel values equal x + 4y, so the 2×2 region at (1, 1) holds 5, 6, 9 and 10. The new
            // origin is that corner in millimetres, 10 + 0.5 × 1 = 10.5 and -5 + 0.5 × 1 = -4.5.
            var cropped = Run<ProcessingComponentResults2D>(crop, Image(4, 3, (x, y) => x + 4 * y, HalfMm)).BitmapInfo;
            Assert.Equal(new byte[] { 5, 6, 9, 10 }, cropped.BitmapByteArray);
            Assert.Equal(10.5f, cropped.Transform.Dx);
            Assert.Equal(-4.5f, cropped.Transform.Dy);
        }

        [Fact]
        public void RotateAndMirrorMoveThePixels()
        {
            // A 90 degree turn of the 3×3 image should carry the lit pixel (2, 1) to (1, 2);
            // mirroring reverses each row, so 1 2 3 becomes 3 2 1.
            var rotated = Output(AlignmentComponentTools.OperatorRotate, o => ((OperatorRotate)o).Angle = 90, Image(3, 3, (x, y) => x == 2 && y == 1 ? 255 : 0));
            Assert.Equal(Image(3, 3, (x, y) => x == 1 && y == 2 ? 255 : 0).BitmapByteArray, rotated);
            Assert.Equal(new byte[] { 3, 2, 1 }, Output(AlignmentComponentTools.OperatorMirror, null, Image(3, 1, (x, y) => x + 1)));
        }

        [Fact]
        public void LowPassSpreadsAPointAndHighPassKeepsWhatItLoses()
        {
            // A single 90 in a 5×5 image. The expected low pass matches a 3×3 mean, 90 / 9 = 10,
            // on the centre and its eight neighbours.
            var point = Image(5, 5, (x, y) => x == 2 && y == 2 ? 90 : 0);
            Func<int, int, int> near = (x, y) => Math.Abs(x - 2) <= 1 && Math.Abs(y - 2) <= 1 ? 10 : 0;
            Assert.Equal(Image(5, 5, near).BitmapByteArray, Output(AlignmentComponentTools.OperatorLowPass, null, point));
            // The expected high pass is the size of the difference from the low pass: 90 - 10 = 80
            // at the centre and |0 - 10| = 10 around it, not a clamped 0.
            Assert.Equal(Image(5, 5, (x, y) => x == 2 && y == 2 ? 80 : near(x, y)).BitmapByteArray, Output(AlignmentComponentTools.OperatorHighPass, null, point));
        }

        [Fact]
        public void EdgeIsFoundAndPassesOrFailsByTheThreshold()
        {
            var edge = Make<DetectorEdge>(AlignmentComponentTools.DetectorEdge);
            GraphicsPath drawn = null;
            // Captures the path the detector draws, so it can be compared with the outline stored
            // in the results.
            edge.ComponentAddGraphics += (path, width, color) => drawn = path;
            // A step from 30 to 230 between columns 11 and 12, with half-millimetre pixels.
            var image = Image(20, 10, (x, y) => x < 12 ? 30 : 230, HalfMm);

            var result = Run<DetectorComponentResults2D>(edge, image);
            // The edge lies halfway between columns 11 and 12, at pixel 11.5, and at mid-height,
            // 4.5 of 10 rows; through HalfMm that is 15.75 mm and -2.75 mm.
            Assert.Equal(10 + 0.5 * 11.5, result.ResultPose.X, 6);
            Assert.Equal(-5 + 0.5 * 4.5, result.ResultPose.Y, 6);
            // The metric is the step height over full scale, 200 / 255 or about 0.784, and with
            // the default threshold the run passes.
            Assert.Equal(200 / 255.0, result.CalculatedMetric, 6);
            Assert.Equal(DetectorResultEnum.Pass, result.DetectorResults);
            Assert.Same(drawn, result.DrawingResults.Outline);
            Assert.Equal(11.5f, drawn.GetBounds().X);

            // A threshold above 0.784 turns the same image into a failure, both in the result and
            // in the component's status.
            edge.MetricPassThreshold = 0.9;
            Assert.Equal(DetectorResultEnum.Fail, Run<DetectorComponentResults2D>(edge, image).DetectorResults);
            Assert.Equal(AlignmentComponentStatus.Fail, edge.AlignmentComponentStatus);
        }

        [Fact]
        public void SeamIsFoundAtTheCentreOfTheDarkLine()
        {
            var seam = Make<DetectorSeam>(AlignmentComponentTools.DetectorSeam);
            // The dark line covers columns 6 to 8, so its centre is column 7, or 13.5 mm; the
            // metric is the contrast, (200 - 20) / 255.
            var result = Run<DetectorComponentResults>(seam, Image(20, 10, (x, y) => x >= 6 && x <= 8 ? 20 : 200, HalfMm));
            Assert.Equal(10 + 0.5 * 7, result.ResultPose.X, 6);
            Assert.Equal(180 / 255.0, result.CalculatedMetric, 6);
            Assert.Equal(DetectorResultEnum.Pass, result.DetectorResults);
        }

        [Fact]
        public void CorrelationFindsThePatternWhereItWasPlaced()
        {
            // A 5×4 patch whose values vary with position, copied into an otherwise black scene at
            // columns 17 to 21 and rows 6 to 9.
            Func<int, int, int> pattern = (x, y) => 100 + (7 * x + 13 * y) % 50;
            var scene = Image(30, 20, (x, y) => x >= 17 && x < 22 && y >= 6 && y < 10 ? pattern(x - 17, y - 6) : 0, HalfMm);
            var correlation = Make<DetectorCorrelation>(AlignmentComponentTools.DetectorCorrelation);
            // The scene is the first input and the pattern the second. The pose is the patch
            // centre, pixel (19, 7.5) or (19.5, -1.25) mm, and an exact copy scores 1.
            var result = Run<DetectorComponentResults>(correlation, scene, Image(5, 4, pattern));
            Assert.Equal(10 + 0.5 * 19, result.ResultPose.X, 6);
            Assert.Equal(-5 + 0.5 * 7.5, result.ResultPose.Y, 6);
            Assert.Equal(1, result.CalculatedMetric, 6);
            Assert.Equal(DetectorResultEnum.Pass, result.DetectorResults);
        }

        [Fact]
        public void ACognexDetectorRunEndsWithTheLicenceError()
        {
            var patMax = Make<DetectorCognexPatMax>(AlignmentComponentTools.DetectorCognexPatMax);
            // The component is valid as built, yet the run fails: the result carries the licence
            // text and the tool name, and the component's status is Fail.
            Assert.True(patMax.IsValid);
            var result = Run<DetectorComponentResults>(patMax, Image(8, 8, (x, y) => x * 30));
            Assert.Equal(DetectorResultEnum.Fail, result.DetectorResults);
            Assert.Contains("not licensed", result.ErrorMessage);
            Assert.Contains("CogPMAlignTool", result.ErrorMessage);
            Assert.Equal(AlignmentComponentStatus.Fail, patMax.AlignmentComponentStatus);

            // Without a toolset, and without an input, the run ends the same way.
            patMax.CognexToolsetWrapper = null;
            Assert.Contains("not licensed", Run<DetectorComponentResults>(patMax).ErrorMessage);
        }

        [Fact]
        public void MissingOrMismatchedInputsFailWithTheirMessage()
        {
            var lowPass = Make<OperatorComponent>(AlignmentComponentTools.OperatorLowPass);
            // With no inputs the operator reports the InputIsNull text and no bitmap instead of
            // throwing, since Run has already required CaughtException to be null.
            var missing = Run<ProcessingComponentResults2D>(lowPass);
            Assert.Equal(PriraTorResource("InputIsNull"), missing.ErrorMessage);
            Assert.Null(missing.BitmapInfo);
            Assert.Equal(AlignmentComponentStatus.Fail, lowPass.AlignmentComponentStatus);

            var add = Make<OperatorComponent>(AlignmentComponentTools.OperatorAdd);
            // Images of 2×2 and 3×2 differ in width, which Add reports instead of combining them.
            Assert.Equal(PriraTorResource("OperatorImageSizesDiffer"), Run<ProcessingComponentResults2D>(add, Image(2, 2, (x, y) => 0), Image(3, 2, (x, y) => 0)).ErrorMessage);

            var edge = Make<DetectorComponent>(AlignmentComponentTools.DetectorEdge);
            // A detector with no image fails the same way and marks its detector result as Fail.
            var noImage = Run<DetectorComponentResults>(edge);
            Assert.Equal(PriraTorResource("InputIsNull"), noImage.ErrorMessage);
            Assert.Equal(DetectorResultEnum.Fail, noImage.DetectorResults);
        }

        [Fact]
        public void UnknownToolsAreRefused()
        {
            // A name that matches no tool is refused with ArgumentException; a number that names
            // no tool is refused with NotSupportedException, and its message carries the number.
            Assert.Throws<ArgumentException>(() => ComponentFactory.GetInstance().Construct("OperatorBlur", "blur"));
            var ex = Assert.Throws<NotSupportedException>(() => Factory.Construct((AlignmentComponentTools)99, "tool"));
            Assert.Contains("99", ex.Message);
        }

        [Fact]
        public void ACorrelationWithNoPatternFails()
        {
            var correlation = Make<DetectorCorrelation>(AlignmentComponentTools.DetectorCorrelation);
            // Only the scene is given, so there is no second input to use as a pattern.
            var result = Run<DetectorComponentResults>(correlation, Image(10, 10, (x, y) => x));
            Assert.Equal(PriraTorResource("DetectorCorrelationNoPattern"), result.ErrorMessage);
            Assert.Equal(DetectorResultEnum.Fail, result.DetectorResults);
        }

        /// <summary>
        /// Reads the text from the resources of the assembly that holds AlignmentObject, for the
        /// current UI culture, so checks follow the language the messages use; an unknown key gives
        /// null.
        /// </summary>
        private static string PriraTorResource(string key) =>
            new System.Resources.ResourceManager("PriraTor.Properties.Resources", typeof(AlignmentObject).Assembly).GetString(key);
    }
}
