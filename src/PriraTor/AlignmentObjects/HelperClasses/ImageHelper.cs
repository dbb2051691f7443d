using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.HelperClasses.Point;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    public static class ImageHelper
    {
        /// <summary>
        /// Where the scanner moves the camera's view for a capture at the given location.
        /// </summary>
        public static Point3d PictureLocation(Point3d location) => new Point3d(location.X, location.Y, location.Z);

        /// <summary>
        /// Writes the bitmap as a PNG file in the temp folder and returns its path.
        /// </summary>
        public static string SaveBitmapToTempFile(Bitmap bitmap)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            bitmap.Save(path, ImageFormat.Png);
            return path;
        }

        /// <summary>
        /// Makes bitmap a colour copy of the searched image with the detector's outline drawn on
        /// it, green when it passed and red when not.
        /// </summary>
        public static void DrawDetectorResults(DetectorDrawingResults drawingResults, ref Bitmap bitmap)
        {
            var image = drawingResults.BitmapObject;
            bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            using (var grey = image.GetGrayscaleBitmap())
            using (var g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(grey, 0, 0, image.Width, image.Height);
                if (drawingResults.Outline != null)
                {
                    using (var pen = new Pen(drawingResults.Pass ? Color.Lime : Color.Red, 2))
                        g.DrawPath(pen, drawingResults.Outline);
                }
            }
        }

        /// <summary>
        /// Asks where to save the image and writes it there, as its extension says.
        /// </summary>
        public static void SaveImage(Bitmap bitmap)
        {
            using (var dialog = new SaveFileDialog { Filter = "PNG|*.png|Bitmap|*.bmp|JPEG|*.jpg", DefaultExt = "png" })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                var format = Path.GetExtension(dialog.FileName).ToLowerInvariant() switch
                {
                    ".bmp" => ImageFormat.Bmp,
                    ".jpg" => ImageFormat.Jpeg,
                    _ => ImageFormat.Png,
                };
                bitmap.Save(dialog.FileName, format);
            }
        }
    }

    public static class DiskSpaceGuard
    {
        public enum DiskStatus { None, Ok, Warning, Full }

        private const long WarningBytes = 1L << 30;
        private const long FullBytes = 100L << 20;

        /// <summary>
        /// Checks the free space of the drive that holds the path: Warning below 1 GB, Full below
        /// 100 MB.
        /// </summary>
        public static DiskStatus CanWrite(string path)
        {
            var free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
            if (free < FullBytes) return DiskStatus.Full;
            if (free < WarningBytes) return DiskStatus.Warning;
            return DiskStatus.Ok;
        }
    }
}
