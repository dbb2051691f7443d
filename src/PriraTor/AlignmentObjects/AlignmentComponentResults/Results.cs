/*
 * Defines the result types a component produces per execution: a base result, an image result for
 * sensors and operators, and a detector result with its metric. Each result is built from a
 * matching parameters object whose constructor chain mirrors the result's own, so every level
 * copies its values into get-only properties. Failure is decided through the virtual
 * IsInFailureCondition: the base fails on an error message, and each subclass ORs in its own
 * condition, so a derived result fails whenever its base would.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.UITypeEditors;

namespace PriraTor.AlignmentObjects.AlignmentComponentResults
{
    /// <summary>
    /// What a component produced in one execution: its pose, error and time, and the input results
    /// it was made from.
    /// </summary>
    public class AlignmentComponentResultsBase
    {
        /// <summary>
        /// Reads the parameters' values once, so reassigning a parameters property later doesn't
        /// reach this result; a null parameters object throws NullReferenceException.
        /// </summary>
        public AlignmentComponentResultsBase(AlignmentComponentResultsParameters parameters)
        {
            SourceComponent = parameters.SourceComponent;
            ParentResults = parameters.ParentResults;
            ResultPose = parameters.ResultPose;
            ErrorMessage = parameters.ErrorMessage;
        }

        [Browsable(false)]
        public AlignmentComponent SourceComponent { get; }

        /// <summary>
        /// The results of the input components this result was made from, in the order the
        /// parameters give them.
        /// </summary>
        [Browsable(false)]
        public IReadOnlyList<AlignmentComponentResultsBase> ParentResults { get; }

        public Pose ResultPose { get; }

        public string ErrorMessage { get; }

        /// <summary>
        /// Set by the component when its execution ends.
        /// </summary>
        public double ComponentExecutionTimeMs { get; set; }

        /// <summary>
        /// Only null counts as no error: an empty ErrorMessage still puts the result in failure.
        /// </summary>
        public virtual bool IsInFailureCondition => ErrorMessage != null;
    }

    /// <summary>
    /// A 2D image result (sensors and operators).
    /// </summary>
    public class ProcessingComponentResults2D : AlignmentComponentResultsBase
    {
        public ProcessingComponentResults2D(ProcessingComponentResults2DParameters parameters)
            : base(parameters)
        {
            BitmapInfo = parameters.Bitmap;
            VisionEcr = parameters.VisionEcr;
        }

        [Browsable(false)]
        public BitmapInfo BitmapInfo { get; }

        public VISION_ECR VisionEcr { get; }

        /// <summary>
        /// Fails on an error message or on any VisionEcr other than VISION_OK; with no message and
        /// VISION_OK it passes.
        /// </summary>
        public override bool IsInFailureCondition => base.IsInFailureCondition || VisionEcr != VISION_ECR.VISION_OK;
    }

    /// <summary>
    /// A detector's result: the pose offset it found, its metric and pass or fail against the
    /// threshold.
    /// </summary>
    public class DetectorComponentResults : AlignmentComponentResultsBase
    {
        public DetectorComponentResults(DetectorComponentResultsParameters parameters)
            : base(parameters)
        {
            PassMetricThreshold = parameters.PassMetricThreshold;
            CalculatedMetric = parameters.CalculatedMetric;
            DetectorResults = parameters.DetectorResults;
        }

        /// <summary>
        /// Threshold and metric are stored as given and not compared here; failure reads
        /// DetectorResults only, so whatever the metric, a result other than Pass still fails.
        /// </summary>
        public double PassMetricThreshold { get; }

        public double CalculatedMetric { get; }

        /// <summary>
        /// The property grid shows or edits this value through HighlightedValueEditor.
        /// </summary>
        [Editor(typeof(HighlightedValueEditor), typeof(UITypeEditor))]
        public DetectorResultEnum DetectorResults { get; }

        /// <summary>
        /// Needs both no error message and a Pass result: Pass with a message, or no message with
        /// any other result, fails.
        /// </summary>
        public override bool IsInFailureCondition => base.IsInFailureCondition || DetectorResults != DetectorResultEnum.Pass;

        /// <summary>
        /// Gives null rather than throwing when the result has no pose.
        /// </summary>
        public string ResultPoseToString() => ResultPose?.ToString();
    }
}

namespace PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters
{
    /// <summary>
    /// Settable properties let a caller build the values step by step before they are copied into
    /// the read-only result.
    /// </summary>
    public class AlignmentComponentResultsParameters
    {
        public AlignmentComponentResultsParameters(AlignmentComponent sourceComponent, IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, string errorMessage)
        {
            SourceComponent = sourceComponent;
            ParentResults = parentResults;
            ResultPose = resultPose;
            ErrorMessage = errorMessage;
        }

        public AlignmentComponent SourceComponent { get; set; }
        public IReadOnlyList<AlignmentComponentResultsBase> ParentResults { get; set; }
        public Pose ResultPose { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ProcessingComponentResults2DParameters : AlignmentComponentResultsParameters
    {
        public ProcessingComponentResults2DParameters(AlignmentComponent sourceComponent, IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, BitmapInfo bitmap, VISION_ECR visionEcr, string errorMessage)
            : base(sourceComponent, parentResults, resultPose, errorMessage)
        {
            Bitmap = bitmap;
            VisionEcr = visionEcr;
        }

        public BitmapInfo Bitmap { get; set; }
        public VISION_ECR VisionEcr { get; set; }
    }

    public class DetectorComponentResultsParameters : AlignmentComponentResultsParameters
    {
        /// <summary>
        /// The detector values sit between resultPose and errorMessage in the argument list, while
        /// the base takes errorMessage right after resultPose.
        /// </summary>
        public DetectorComponentResultsParameters(AlignmentComponent sourceComponent, IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, double passMetricThreshold, double calculatedMetric, DetectorResultEnum detectorResults, string errorMessage)
            : base(sourceComponent, parentResults, resultPose, errorMessage)
        {
            PassMetricThreshold = passMetricThreshold;
            CalculatedMetric = calculatedMetric;
            DetectorResults = detectorResults;
        }

        public double PassMetricThreshold { get; set; }
        public double CalculatedMetric { get; set; }
        public DetectorResultEnum DetectorResults { get; set; }
    }
}
