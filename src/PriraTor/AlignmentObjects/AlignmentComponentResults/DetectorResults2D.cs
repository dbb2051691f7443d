using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.HelperClasses;

namespace PriraTor.AlignmentObjects.AlignmentComponentResults
{
    /// <summary>
    /// What a detector draws on its result: the image it searched, the outline of what it found
    /// (pixels of that image) and whether it passed.
    /// </summary>
    public class DetectorDrawingResults
    {
        public DetectorDrawingResults(BitmapInfo bitmapObject, GraphicsPath outline, bool pass)
        {
            BitmapObject = bitmapObject;
            Outline = outline;
            Pass = pass;
        }

        public BitmapInfo BitmapObject { get; }
        public GraphicsPath Outline { get; }
        public bool Pass { get; }
    }

    /// <summary>
    /// A detector's result in an image, with what to draw on it.
    /// </summary>
    public class DetectorComponentResults2D : DetectorComponentResults
    {
        public DetectorComponentResults2D(DetectorComponentResults2DParameters parameters)
            : base(parameters)
        {
            DrawingResults = parameters.DrawingResults;
        }

        [System.ComponentModel.Browsable(false)]
        public DetectorDrawingResults DrawingResults { get; }
    }
}

namespace PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters
{
    public class DetectorComponentResults2DParameters : DetectorComponentResultsParameters
    {
        public DetectorComponentResults2DParameters(AlignmentComponent sourceComponent, IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, double passMetricThreshold, double calculatedMetric, DetectorResultEnum detectorResults, string errorMessage, DetectorDrawingResults drawingResults)
            : base(sourceComponent, parentResults, resultPose, passMetricThreshold, calculatedMetric, detectorResults, errorMessage)
        {
            DrawingResults = drawingResults;
        }

        public DetectorDrawingResults DrawingResults { get; set; }
    }
}
