using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Cognex.VisionPro;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.PMAlign;
using PriraTor.AlignmentObjects.CognexDrivers.Base;
using PriraTor.AlignmentObjects.CognexDrivers.Interfaces;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Math;
using PriraTor.AlignmentObjects.HelperClasses.Point;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.CognexDrivers.Interfaces
{
    public interface ICognexSerializable
    {
        byte[] GetSerialization();
    }

    /// <summary>
    /// A driver of a Cognex tool that finds something: its results, where they lie (in the
    /// fixture's frame, the world of the input image) and where the trained result was expected.
    /// </summary>
    public interface ICognexDetectorDriver<TCogResult>
    {
        TCogResult GetBestResult();
        double GetScore(TCogResult result);
        CogTransform2DLinear GetResultLocation(TCogResult result);
        CogTransform2DLinear GetExpectedLocation(Xform_3d_type pxToMmXform);
        void SetExpectedLocation(CogTransform2DLinear location, bool inFixtureFrame);
        CogTransform2DLinear GetSearchRegionCenter(Point3d effectivePoint);
        ICogImage GetInputImage();
        Point2d GetUnitVector(Xform_3d_type pxToMmXform);
    }
}

namespace PriraTor.AlignmentObjects.CognexDrivers.Base
{
    /// <summary>
    /// Cognex tool data that may have been restored from a serialization: whether it is usable,
    /// and why not.
    /// </summary>
    public abstract class AbstractCognexDriver
    {
        public virtual string DeserializationError { get; protected set; }

        public abstract bool IsValid { get; }
    }

    /// <summary>
    /// Holds one Cognex tool, runs it and serializes it. Fixture maps the tool's pixel results into
    /// the frame they are reported in.
    /// </summary>
    public abstract class CognexVisionProDriver : AbstractCognexDriver, ICognexSerializable
    {
        protected CognexVisionProDriver(CogToolBase cogTool)
        {
            CogTool = cogTool;
        }

        /// <summary>
        /// The score of a tool that found nothing.
        /// </summary>
        public static double DefaultScore => 0;

        public CogToolBase CogTool { get; set; }

        public CogTransform2DLinear Fixture { get; set; } = new CogTransform2DLinear();

        public override bool IsValid => CogTool != null;

        /// <summary>
        /// False when the tool has no input image; the tool itself throws when it is not licensed.
        /// </summary>
        public virtual bool Run()
        {
            if (CogTool.InputImage == null)
            {
                return false;
            }
            CogTool.Run();
            return true;
        }

        public byte[] GetSerialization()
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, CogTool);
                return stream.ToArray();
            }
        }

        public bool TryDeserialize(byte[] serialization)
        {
            try
            {
                using (var stream = new MemoryStream(serialization))
                {
                    CogTool = (CogToolBase)new BinaryFormatter().Deserialize(stream);
                }
                DeserializationError = null;
                return true;
            }
            catch (Exception ex) when (ex is SerializationException || ex is InvalidCastException)
            {
                DeserializationError = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// A driver of a tool that gives scored results. The expected location is kept in the pixels of
    /// the image it was trained on. Scoring can be calibrated so that a result (the master image's)
    /// scores 1.
    /// </summary>
    public abstract class CognexVisionProDetectorDriver<TCogResult> : CognexVisionProDriver, ICognexDetectorDriver<TCogResult>
    {
        private CogTransform2DLinear expectedLocation;
        private double scoreScale = 1;

        protected CognexVisionProDetectorDriver(CogToolBase cogTool)
            : base(cogTool)
        {
        }

        protected abstract IList<TCogResult> Results { get; }

        /// <summary>
        /// A run starts with no results, so a run that fails reports none.
        /// </summary>
        public override bool Run()
        {
            Results.Clear();
            return base.Run();
        }

        public TCogResult GetBestResult() => Results.OrderByDescending(GetScore).FirstOrDefault();

        public double GetScore(TCogResult result) => System.Math.Min(1, ((result as CogToolResult)?.Score ?? DefaultScore) * scoreScale);

        public void UpdateScoringFromResult(TCogResult result)
        {
            double score = (result as CogToolResult)?.Score ?? 0;
            if (score > 0)
            {
                scoreScale = 1 / score;
            }
        }

        public CogTransform2DLinear GetResultLocation(TCogResult result)
        {
            var pose = (result as CogToolResult)?.Pose;
            return pose == null ? null : CognexMathCalculations.Compose(Fixture, pose);
        }

        public CogTransform2DLinear GetExpectedLocation(Xform_3d_type pxToMmXform) =>
            expectedLocation == null ? null : CognexMathCalculations.Compose(CognexMathConverter.Xform3dToCogTransform(pxToMmXform), expectedLocation);

        /// <summary>
        /// A location in the fixture's frame (a result's, or a search region's centre) is turned
        /// into pixels; else it is in pixels already (a restored one). Null clears it.
        /// </summary>
        public void SetExpectedLocation(CogTransform2DLinear location, bool inFixtureFrame)
        {
            expectedLocation = location == null || !inFixtureFrame
                ? location
                : CognexMathCalculations.Compose(CognexMathCalculations.Invert(Fixture), location);
        }

        /// <summary>
        /// The tools search the whole image, so the centre of the search is where the camera looks.
        /// </summary>
        public CogTransform2DLinear GetSearchRegionCenter(Point3d effectivePoint) =>
            new CogTransform2DLinear { TranslationX = effectivePoint.X, TranslationY = effectivePoint.Y };

        public ICogImage GetInputImage() => CogTool.InputImage;

        /// <summary>
        /// The image's x axis in the world, with length 1.
        /// </summary>
        public Point2d GetUnitVector(Xform_3d_type pxToMmXform)
        {
            double length = System.Math.Sqrt(pxToMmXform.Xx * pxToMmXform.Xx + pxToMmXform.Xy * pxToMmXform.Xy);
            return new Point2d(pxToMmXform.Xx / length, pxToMmXform.Xy / length);
        }
    }
}

namespace PriraTor.AlignmentObjects.CognexDrivers.Factory
{
    public static class CognexToolsetFactory
    {
        public static T Create<T>() => (T)Activator.CreateInstance(typeof(T));
    }
}

namespace PriraTor.AlignmentObjects.CognexDrivers
{
    public class CognexPMAlignDriver : CognexVisionProDetectorDriver<CogPMAlignResult>
    {
        public CognexPMAlignDriver() : base(new CogPMAlignTool()) { }

        protected override IList<CogPMAlignResult> Results => ((CogPMAlignTool)CogTool).Results;
    }

    public class CognexCaliperDriver : CognexVisionProDetectorDriver<CogCaliperResult>
    {
        public CognexCaliperDriver() : base(new CogCaliperTool()) { }

        protected override IList<CogCaliperResult> Results => ((CogCaliperTool)CogTool).Results;
    }

    public class CognexBlobDriver : CognexVisionProDetectorDriver<CogBlobResult>
    {
        public CognexBlobDriver() : base(new CogBlobTool()) { }

        protected override IList<CogBlobResult> Results => ((CogBlobTool)CogTool).Results;
    }

    public class CognexFindLineDriver : CognexVisionProDetectorDriver<CogFindLineResult>
    {
        public CognexFindLineDriver() : base(new CogFindLineTool()) { }

        protected override IList<CogFindLineResult> Results => ((CogFindLineTool)CogTool).Results;
    }

    public class CognexFindCircleDriver : CognexVisionProDetectorDriver<CogFindCircleResult>
    {
        public CognexFindCircleDriver() : base(new CogFindCircleTool()) { }

        protected override IList<CogFindCircleResult> Results => ((CogFindCircleTool)CogTool).Results;
    }
}
