/*
 * Holds what a Cognex-based detector produced in one run, on top of the general detector result. A
 * mutable parameters object gathers the values, and the result's constructor copies each one into
 * a get-only property. After construction the result's properties can't be reassigned, though the
 * objects they refer to are shared with the parameters. The result is generic over the tool's
 * result type. The non-generic interface lets the component editor read the pass state, the input
 * results, the transform and a bitmap of the searched image without knowing that type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Cognex.VisionPro;
using devDept.Geometry;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.HelperClasses;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.AlignmentComponentResults.ResultWeighting
{
    /// <summary>
    /// How much a detector's result counts on each position and rotation axis.
    /// </summary>
    [Serializable]
    public class ResultWeights
    {
        /// <summary>
        /// Both weights are stored as given, with no check for null or range.
        /// </summary>
        public ResultWeights(Point_3d_type positionWeight, Point_3d_type rotationWeight)
        {
            PositionWeight = positionWeight;
            RotationWeight = rotationWeight;
        }

        public Point_3d_type PositionWeight { get; }
        public Point_3d_type RotationWeight { get; }
    }
}

namespace PriraTor.AlignmentObjects.AlignmentComponentResults
{
    using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultWeighting;

    /// <summary>
    /// A Cognex detector's result, with the tool's best result, the image it searched, the
    /// expected location's orientation and the pixel-to-world transform.
    /// </summary>
    public class DetectorCognexComponentResults<TCogResult> : DetectorComponentResults, IDetectorCognexComponentResults
    {
        /// <summary>
        /// The base constructor fills the shared detector fields (source, pose, metric, pass state,
        /// error) before the Cognex-specific values are taken.
        /// </summary>
        public DetectorCognexComponentResults(DetectorCognexComponentResultsParameters<TCogResult> parameters)
            : base(parameters)
        {
            DetectorOrientation = parameters.DetectorOrientation;
            ResultWeight = parameters.ResultWeight;
            CognexResults = parameters.CognexResults;
            InputImage = parameters.InputImage;
            PxToMmXform = parameters.PxToMmXform;
        }

        /// <summary>
        /// Browsable(false) keeps these tool objects out of the property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Transformation DetectorOrientation { get; }
        [System.ComponentModel.Browsable(false)]
        public ResultWeights ResultWeight { get; }
        [System.ComponentModel.Browsable(false)]
        public TCogResult CognexResults { get; }
        [System.ComponentModel.Browsable(false)]
        public ICogImage InputImage { get; }
        [System.ComponentModel.Browsable(false)]
        public Xform_3d_type PxToMmXform { get; }

        /// <summary>
        /// The searched image as a grey bitmap (the stand-in tools draw no graphics of their own).
        /// </summary>
        public Bitmap GetResultsBitmap(Form owner)
        {
            // A null image, or any image type other than 8-bit grey, gives null, so callers must
            // handle a missing bitmap.
            if (!(InputImage is CogImage8Grey image)) return null;
            // One byte per pixel in row-major order; a 640×480 image needs 307,200 bytes.
            var pixels = new byte[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    // Pixel (3, 2) of a 640-wide image lands at 2 * 640 + 3 = 1283.
                    pixels[y * image.Width + x] = image.GetPixel(x, y);
                }
            }
            return new BitmapInfo(pixels, image.Width, image.Height).GetGrayscaleBitmap();
        }
    }

    /// <summary>
    /// A Cognex detector's result as the component editor shows it, whatever the tool.
    /// </summary>
    public interface IDetectorCognexComponentResults
    {
        /// <summary>
        /// The generic class meets DetectorResults and ParentResults through the members it
        /// inherits, and PxToMmXform and GetResultsBitmap through its own.
        /// </summary>
        DetectorResultEnum DetectorResults { get; }
        IReadOnlyList<AlignmentComponentResultsBase> ParentResults { get; }
        Xform_3d_type PxToMmXform { get; }
        Bitmap GetResultsBitmap(Form owner);
    }
}

namespace PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters
{
    using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultWeighting;

    public class DetectorCognexComponentResultsParameters<TCogResult> : DetectorComponentResultsParameters
    {
        /// <summary>
        /// The shared detector values, with errorMessage, go to the base; the five Cognex values
        /// are kept here, all unchanged.
        /// </summary>
        public DetectorCognexComponentResultsParameters(AlignmentComponent sourceComponent, IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, double passMetricThreshold, double calculatedMetric, DetectorResultEnum detectorResults, Transformation detectorOrientation, ResultWeights resultWeight, TCogResult cognexResults, ICogImage inputImage, Xform_3d_type pxToMmXform, string errorMessage)
            : base(sourceComponent, parentResults, resultPose, passMetricThreshold, calculatedMetric, detectorResults, errorMessage)
        {
            DetectorOrientation = detectorOrientation;
            ResultWeight = resultWeight;
            CognexResults = cognexResults;
            InputImage = inputImage;
            PxToMmXform = pxToMmXform;
        }

        /// <summary>
        /// Settable, so a caller can adjust a value after building the parameters and before
        /// creating the result.
        /// </summary>
        public Transformation DetectorOrientation { get; set; }
        public ResultWeights ResultWeight { get; set; }
        public TCogResult CognexResults { get; set; }
        public ICogImage InputImage { get; set; }
        public Xform_3d_type PxToMmXform { get; set; }
    }
}
