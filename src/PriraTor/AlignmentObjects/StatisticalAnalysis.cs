/*
 * Holds the minimum, maximum, average and standard deviation for the run time and for each
 * position and rotation axis, one element per quantity; these classes compute nothing.
 */
namespace PriraTor.AlignmentObjects
{
    public class StatisticalAnalysis
    {
        public StatisticalAnalysisElement Time {  get; set; }
        public StatisticalAnalysisElement XPosition { get; set; }
        public StatisticalAnalysisElement YPosition { get; set; }
        public StatisticalAnalysisElement ZPosition { get; set; }
        public StatisticalAnalysisElement XRotation { get; set; }
        public StatisticalAnalysisElement YRotation { get; set; }
        public StatisticalAnalysisElement ZRotation { get; set; }
    }

    public class StatisticalAnalysisElement
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Average { get; set; }
        public double StandardDeviation { get; set; }
    }
}
