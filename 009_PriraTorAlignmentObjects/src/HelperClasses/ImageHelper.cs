using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
