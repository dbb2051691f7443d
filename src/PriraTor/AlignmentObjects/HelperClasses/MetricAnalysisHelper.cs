using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    public enum MetricType { Avg, StdDev, Min, Max }

    /// <summary>
    /// The statistics of past runs that the metrics show: per axis (labelled as the metric columns'
    /// headers) the minimum, maximum, mean and standard deviation, held as a
    /// StatisticalAnalysisElement.
    /// </summary>
    public static class MetricAnalysisHelper
    {
        public static List<(string, Func<RunData, double>)> GetAxes() => new List<(string, Func<RunData, double>)>
        {
            ("X [mm]", r => r.X),
            ("Y [mm]", r => r.Y),
            ("Z [mm]", r => r.Z),
            ("RX [°]", r => r.RX),
            ("RY [°]", r => r.RY),
            ("RZ [°]", r => r.RZ),
            ("Time [ms]", r => double.TryParse(r.ExecutionTime, NumberStyles.Float, CultureInfo.CurrentCulture, out var ms) ? ms : 0),
        };

        public static List<double> GetValues(IEnumerable<RunData> runs, Func<RunData, double> selector) => runs.Select(selector).ToList();

        /// <summary>
        /// The population standard deviation; all zero for no values.
        /// </summary>
        public static StatisticalAnalysisElement Analyze(IReadOnlyList<double> values)
        {
            if (values.Count == 0) return new StatisticalAnalysisElement();
            double average = values.Average();
            return new StatisticalAnalysisElement
            {
                Min = values.Min(),
                Max = values.Max(),
                Average = average,
                StandardDeviation = Math.Sqrt(values.Sum(v => (v - average) * (v - average)) / values.Count),
            };
        }

        public static double Min(IReadOnlyList<double> values) => Analyze(values).Min;

        public static double Max(IReadOnlyList<double> values) => Analyze(values).Max;

        public static double Avg(IReadOnlyList<double> values) => Analyze(values).Average;

        public static double StdDev(IReadOnlyList<double> values) => Analyze(values).StandardDeviation;
    }
}
