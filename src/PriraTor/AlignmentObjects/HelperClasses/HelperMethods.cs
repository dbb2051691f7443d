using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    /// <summary>
    /// Transform and pose math. An Xform_3d_type maps (x, y, z) to
    /// (Xx x + Yx y + Zx z + Dx, Xy x + Yy y + Zy z + Dy, Xz x + Yz y + Zz z + Dz).
    /// </summary>
    public static class HelperMethods
    {
        private const double DegreesPerRadian = 180.0 / Math.PI;

        public static devDept.Geometry.Transformation Xform_3d_type_To_Transformation(Xform_3d_type xform)
        {
            var transformation = new devDept.Geometry.Transformation();
            double[,] rows =
            {
                { xform.Xx, xform.Yx, xform.Zx, xform.Dx },
                { xform.Xy, xform.Yy, xform.Zy, xform.Dy },
                { xform.Xz, xform.Yz, xform.Zz, xform.Dz },
                { 0, 0, 0, 1 },
            };
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    transformation.Matrix[r, c] = rows[r, c];
                }
            }
            return transformation;
        }

        /// <summary>
        /// Converts a length in world units (mm) to pixels with the image's pixel-to-world scale.
        /// </summary>
        public static float WorldToPixANumber(BitmapInfo bitmapInfo, float worldValue)
        {
            var xform = bitmapInfo.Transform;
            var mmPerPixel = Math.Sqrt(xform.Xx * xform.Xx + xform.Xy * xform.Xy + xform.Xz * xform.Xz);
            return (float)(worldValue / mmPerPixel);
        }

        /// <summary>
        /// The inverse of an image's pixel-to-world transform in the plane: world to pixels.
        /// </summary>
        public static Xform_3d_type WorldToPixXform(Xform_3d_type pixToWorld)
        {
            float det = pixToWorld.Xx * pixToWorld.Yy - pixToWorld.Yx * pixToWorld.Xy;
            if (det == 0) return new Xform_3d_type { Xx = 1, Yy = 1, Zz = 1 };
            var inverse = new Xform_3d_type { Xx = pixToWorld.Yy / det, Yx = -pixToWorld.Yx / det, Xy = -pixToWorld.Xy / det, Yy = pixToWorld.Xx / det, Zz = 1 };
            inverse.Dx = -(inverse.Xx * pixToWorld.Dx + inverse.Yx * pixToWorld.Dy);
            inverse.Dy = -(inverse.Xy * pixToWorld.Dx + inverse.Yy * pixToWorld.Dy);
            return inverse;
        }

        public static Xform_3d_type CalculateTransform(Pose pose)
        {
            double a = pose.RX / DegreesPerRadian, b = pose.RY / DegreesPerRadian, c = pose.RZ / DegreesPerRadian;
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cc = Math.Cos(c), sc = Math.Sin(c);

            // R = Rz(c) Ry(b) Rx(a)
            return new Xform_3d_type
            {
                Xx = (float)(cc * cb), Yx = (float)(cc * sb * sa - sc * ca), Zx = (float)(cc * sb * ca + sc * sa), Dx = (float)pose.X,
                Xy = (float)(sc * cb), Yy = (float)(sc * sb * sa + cc * ca), Zy = (float)(sc * sb * ca - cc * sa), Dy = (float)pose.Y,
                Xz = (float)(-sb), Yz = (float)(cb * sa), Zz = (float)(cb * ca), Dz = (float)pose.Z,
            };
        }

        public static Pose CalculatePose(Xform_3d_type xform)
        {
            double ry = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -xform.Xz)));
            double rx = Math.Atan2(xform.Yz, xform.Zz);
            double rz = Math.Atan2(xform.Xy, xform.Xx);
            return new Pose(xform.Dx, xform.Dy, xform.Dz, rx * DegreesPerRadian, ry * DegreesPerRadian, rz * DegreesPerRadian);
        }

        public static string GetAccessibleFolder() => FirmwareUpdateUtilities.UtilityMethods.GetAccessibleFolder();

        /// <summary>
        /// Whether the file is a LiteDB database's log ("name-log.db"), not a database.
        /// </summary>
        public static bool IsLiteDbLogPath(string path) =>
            Path.GetFileNameWithoutExtension(path ?? string.Empty).EndsWith("-log", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Whether both name the same file (full paths compared without case); false when either is empty.
        /// </summary>
        public static bool PathsEqual(string a, string b) =>
            !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b) &&
            string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);

        private static readonly Dictionary<OperatorCategories, AlignmentComponentTools[]> operatorTools = new Dictionary<OperatorCategories, AlignmentComponentTools[]>
        {
            [OperatorCategories.Arithmetic] = new[] { AlignmentComponentTools.OperatorAdd, AlignmentComponentTools.OperatorSubtract },
            [OperatorCategories.Geometric] = new[]
            {
                AlignmentComponentTools.OperatorShift, AlignmentComponentTools.OperatorScale, AlignmentComponentTools.OperatorCrop,
                AlignmentComponentTools.OperatorRotate, AlignmentComponentTools.OperatorMirror,
            },
            [OperatorCategories.Intensity] = new[] { AlignmentComponentTools.OperatorMap },
            [OperatorCategories.Filter] = new[] { AlignmentComponentTools.OperatorHighPass, AlignmentComponentTools.OperatorLowPass },
        };

        /// <summary>
        /// The operator tools of the category; the first is the one the editor picks when the
        /// category changes.
        /// </summary>
        public static AlignmentComponentTools[] GetSimilarComponentToolsForOperatorCategory(OperatorCategories category) => operatorTools[category];

        public static OperatorCategories GetOperatorCategory(AlignmentComponentTools tool) => operatorTools.First(p => p.Value.Contains(tool)).Key;
    }
}
