using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    /// <summary>
    /// Scrolls a grid one row per tick while a dragged row is held near its top or bottom edge.
    /// </summary>
    public class GridAutoScroller
    {
        private readonly Dictionary<DataGridView, Timer> timers = new Dictionary<DataGridView, Timer>();
        private readonly Dictionary<DataGridView, int> directions = new Dictionary<DataGridView, int>();

        public void RegisterGrid(DataGridView grid)
        {
            if (timers.ContainsKey(grid)) return;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => ScrollOnce(grid);
            timers[grid] = timer;
            directions[grid] = 0;
        }

        /// <summary>
        /// direction is -1 (up) or 1 (down).
        /// </summary>
        public void StartScrolling(DataGridView grid, int direction)
        {
            if (!timers.TryGetValue(grid, out Timer timer)) return;
            directions[grid] = direction;
            timer.Start();
        }

        public void StopScrolling(DataGridView grid)
        {
            if (timers.TryGetValue(grid, out Timer timer)) timer.Stop();
        }

        private void ScrollOnce(DataGridView grid)
        {
            if (grid.RowCount == 0) return;
            int row = grid.FirstDisplayedScrollingRowIndex + directions[grid];
            if (row >= 0 && row < grid.RowCount) grid.FirstDisplayedScrollingRowIndex = row;
        }
    }

    public static class ColorHelper
    {
        /// <summary>
        /// Orders two icons by the hue of their centre pixel; a missing image sorts first.
        /// </summary>
        public static int SortByColor(Image image1, Image image2)
        {
            return CentreHue(image1).CompareTo(CentreHue(image2));
        }

        private static float CentreHue(Image image)
        {
            if (!(image is Bitmap bitmap)) return -1;
            var colour = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
            return colour.A == 0 ? -1 : colour.GetHue();
        }
    }

    /// <summary>
    /// A path drawn over an image (image pixel coordinates) with its pen width and colour.
    /// </summary>
    public class GraphicsCollectionItem
    {
        public GraphicsPath Path { get; private set; }
        public int Width { get; private set; }
        public Color Color { get; private set; }

        public static GraphicsCollectionItem Create(GraphicsPath path, int width, Color color) =>
            new GraphicsCollectionItem { Path = path, Width = width, Color = color };
    }

    public static class AlignmentComponentToolsHelper
    {
        public static bool IsCognexTool(AlignmentComponentTools tool) =>
            tool.ToString().StartsWith("DetectorCognex", StringComparison.Ordinal);
    }
}
