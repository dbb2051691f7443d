/*
 * Holds a histogram of pixel values along with summary statistics. HistogramStats carries min, max
 * and tail values, and its second constructor copies them field by field.
 */
namespace BrataLix.CommonTypes
{
    public class HistogramStats
    {
        public int MinValue;
		public int MaxValue;
		public int LeftTail;
		public int RightTail;

        public HistogramStats() { }

        public HistogramStats(HistogramStats other)
        {
            this.MinValue = other.MinValue;
            this.MaxValue = other.MaxValue;
            this.LeftTail = other.LeftTail;
            this.RightTail = other.RightTail;
        }
    }

	public class HistogramInfo
	{
		public HistogramStats Stats;
		public int [] HistogramData;
		private int bottomCut;
		private int topCut;

        public HistogramInfo(int bitsPerPixel)
        {
            Stats = new HistogramStats();
            // Allocates one bin per possible pixel value, e.g. 8 bits per pixel gives 1 << 8 = 256
            // bins.
            HistogramData = new int[1 << bitsPerPixel];
            bottomCut = -1;
            topCut = -1;
        }
    }
}
