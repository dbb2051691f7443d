/*
 * Wraps a detector driver so that its tool's results come out in world units rather than pixels.
 * SetInputImage hands the image to the tool and keeps its pixel-to-world transform. Run rebuilds
 * the driver's Fixture from that transform just before each run. PrepareForEditing resets the
 * Fixture to a new default transform, so the tool editor works in plain pixels. Validity, errors
 * and serialization all pass through to the wrapped driver.
 */
using System;
using Cognex.VisionPro;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.CognexDrivers.Base;
using PriraTor.AlignmentObjects.CognexDrivers.Interfaces;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Infrastructure;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Math;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.CognexDrivers.Toolsets
{
    /// <summary>
    /// A Cognex tool with its input image and fixture: a run reports the tool's results in the
    /// world of the input image or, with the reference offset in use, relative to that offset.
    /// While the tool is edited it sees the plain pixels.
    /// </summary>
    public class CognexFixturedToolset : AbstractCognexDriver, ICognexSerializable
    {
        private CognexImageInput input;
        /// <summary>
        /// Starts as the identity, so turning on UseReferenceOffset before any offset is set still
        /// reports plain world coordinates.
        /// </summary>
        private Xform_3d_type referenceOffset = BindableTransform.IDENTITY_TRANSFORM;

        public CognexFixturedToolset(CognexVisionProDriver driver)
        {
            CognexDriver = driver;
        }

        public CognexVisionProDriver CognexDriver { get; }

        public override bool IsValid => CognexDriver.IsValid;

        public override string DeserializationError => CognexDriver.DeserializationError;

        public bool UseReferenceOffset { get; set; }

        public void SetReferenceOffsetTransform(Xform_3d_type transform) => referenceOffset = transform;

        public void SetInputImage(CognexImageInput image)
        {
            input = image;
            // A null image also clears the tool's input, and the driver's Run then returns false.
            CognexDriver.CogTool.InputImage = image?.Image;
        }

        public void ClearInputImage() => SetInputImage(null);

        public bool Run()
        {
            // PrepareForEditing may have left the pixel Fixture in place; rebuilding it here keeps
            // results after an edit from coming out in pixels.
            RestoreFixtureFromEditing();
            return CognexDriver.Run();
        }

        public void PrepareForEditing(BitmapInfo bitmapInfo)
        {
            SetInputImage(CognexImageInput.FromBitmapInfo(bitmapInfo));
            CognexDriver.Fixture = new CogTransform2DLinear();
        }

        public void RestoreFixtureFromEditing()
        {
            // With no input image the Fixture is the identity, so results stay in pixels.
            var fixture = CognexMathConverter.Xform3dToCogTransform(input?.PixelToWorld ?? BindableTransform.IDENTITY_TRANSFORM);
            // The world position is mapped back through the inverted offset; with an offset that
            // only moves x by 10, a world x of 15 is reported as 5.
            CognexDriver.Fixture = UseReferenceOffset
                ? CognexMathCalculations.Compose(CognexMathCalculations.Invert(CognexMathConverter.Xform3dToCogTransform(referenceOffset)), fixture)
                : fixture;
        }

        public void UpdateCogTool(CogToolBase cogTool)
        {
            // The new tool takes the current image before it replaces the old one, so it can run
            // without another SetInputImage.
            cogTool.InputImage = input?.Image;
            CognexDriver.CogTool = cogTool;
        }

        public bool TryDeserialize(byte[] serialization) => CognexDriver.TryDeserialize(serialization);

        public byte[] GetSerialization() => CognexDriver.GetSerialization();
    }

    public class CognexFixturedToolset<TDriver> : CognexFixturedToolset where TDriver : CognexVisionProDriver
    {
        public CognexFixturedToolset()
            : base((TDriver)Activator.CreateInstance(typeof(TDriver)))
        {
        }

        public TDriver CogDriver => (TDriver)CognexDriver;
    }
}
