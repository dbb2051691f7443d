using System;
using System.Drawing;
using System.Windows.Forms;
using Utilities;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// An overall progress bar: its range, the text drawn on it and the colours of text and bar,
    /// each taken from a gradient by the fraction done.
    /// </summary>
    public class ViewModelProgressBar : ViewModelBase
    {
        private int maximum;
        private int value;
        private string text;
        private string doneText;
        private string formatDuringProgress;

        /// <summary>
        /// The bar is drawn continuous from minimum to the value: step, style, failed text and
        /// marquee mode do not change how the overall bar shows.
        /// </summary>
        public ViewModelProgressBar(
            int maximum,
            int step,
            int minimum,
            int value,
            ProgressBarStyle style,
            ViewModelFontProperties fontProperties,
            string doneText,
            string startingText,
            string formatDuringProgress,
            string failedText,
            ViewModelColorGradient textColorGradient,
            ViewModelColorGradient barColorGradient,
            bool isMarqueeMode,
            bool isDrawText)
        {
            this.maximum = maximum;
            this.value = value;
            Minimum = minimum;
            FontProperties = fontProperties;
            this.doneText = doneText;
            this.formatDuringProgress = formatDuringProgress;
            text = startingText;
            TextColorGradient = textColorGradient;
            BarColorGradient = barColorGradient;
            IsDrawText = isDrawText;
        }

        public int Minimum { get; private set; }
        public ViewModelFontProperties FontProperties { get; private set; }
        public ViewModelColorGradient TextColorGradient { get; private set; }
        public ViewModelColorGradient BarColorGradient { get; private set; }
        public bool IsDrawText { get; private set; }

        public int Maximum
        {
            get => maximum;
            private set { if (maximum != value) { maximum = value; OnPropertyChanged(); } }
        }

        public int Value
        {
            get => value;
            private set { if (this.value != value) { this.value = value; OnPropertyChanged(); } }
        }

        public string Text
        {
            get => text;
            private set { if (text != value) { text = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// The fraction done, 0 to 1.
        /// </summary>
        public double Fraction => Maximum > Minimum ? (double)(Value - Minimum) / (Maximum - Minimum) : 0;

        public Color TextColor => TextColorGradient.ColorAt(Fraction);

        public Color BarColor => BarColorGradient.ColorAt(Fraction);

        /// <summary>
        /// Shows processed of total: the during-progress text until all are processed, then the
        /// done text.
        /// </summary>
        public void Update(int processed, int total)
        {
            Maximum = Minimum + total;
            Value = Minimum + Math.Min(processed, total);
            Text = processed >= total ? doneText : string.Format(formatDuringProgress, processed, total);
        }
    }

    public class ViewModelFontProperties
    {
        public ViewModelFontProperties(FontFamily fontFamily, float size, FontStyle style)
        {
            FontFamily = fontFamily;
            Size = size;
            Style = style;
        }

        public FontFamily FontFamily { get; private set; }
        public float Size { get; private set; }
        public FontStyle Style { get; private set; }

        public Font CreateFont()
        {
            return new Font(FontFamily, Size, Style);
        }
    }

    /// <summary>
    /// Colours from one colour to another; the shaping function maps the fraction to the mix.
    /// </summary>
    public class ViewModelColorGradient
    {
        private Color from;
        private Color to;
        private ViewModelColorGradientShapingFunction shapingFunction;
        private bool isReversed;

        public ViewModelColorGradient(Color from, Color to, ViewModelColorGradientShapingFunction shapingFunction, bool isReversed)
        {
            this.from = from;
            this.to = to;
            this.shapingFunction = shapingFunction;
            this.isReversed = isReversed;
        }

        public Color ColorAt(double fraction)
        {
            double mix = shapingFunction.Shape(isReversed ? 1 - fraction : fraction);
            Func<int, int, int> blend = (a, b) => (int)Math.Round(a + (b - a) * mix);
            return Color.FromArgb(blend(from.A, to.A), blend(from.R, to.R), blend(from.G, to.G), blend(from.B, to.B));
        }
    }

    public abstract class ViewModelColorGradientShapingFunction
    {
        /// <summary>
        /// Maps a fraction (0 to 1) to the mix of the two colours (0 to 1).
        /// </summary>
        public abstract double Shape(double fraction);
    }

    /// <summary>
    /// All of the first colour below the threshold, all of the second from it on.
    /// </summary>
    public class ViewModelColorGradientShapingFunctionThreshold : ViewModelColorGradientShapingFunction
    {
        private double threshold;

        public ViewModelColorGradientShapingFunctionThreshold(double threshold)
        {
            this.threshold = threshold;
        }

        public override double Shape(double fraction) => fraction < threshold ? 0 : 1;
    }

    public class ViewModelColorGradientShapingFunctionLinear : ViewModelColorGradientShapingFunction
    {
        public override double Shape(double fraction) => Math.Max(0, Math.Min(1, fraction));
    }
}
