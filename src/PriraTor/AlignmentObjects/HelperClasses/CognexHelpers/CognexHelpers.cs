using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.PMAlign;
using devDept.Geometry;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.CognexDrivers.Toolsets;
using PriraTor.Properties;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Infrastructure
{
    public static class CognexInstallationChecker
    {
        /// <summary>
        /// Whether the Cognex VisionPro types can be loaded.
        /// </summary>
        public static bool IsCognexInstalled()
        {
            try
            {
                return LoadToolType() != null;
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is TypeLoadException || ex is BadImageFormatException)
            {
                return false;
            }
        }

        // Kept apart so that a missing library fails when this method is compiled, inside the try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Type LoadToolType() => typeof(CogToolBase);
    }

    /// <summary>
    /// Asks the library whether each tool the detectors use is licensed.
    /// </summary>
    public static class CognexLicenseHelper
    {
        private static readonly Type[] toolTypes =
        {
            typeof(CogPMAlignTool), typeof(CogCaliperTool), typeof(CogBlobTool), typeof(CogFindLineTool), typeof(CogFindCircleTool),
        };

        public static bool FullyLicensed() => FullyLicensed(out _);

        /// <summary>
        /// The error names the tools that are not licensed; null when all are.
        /// </summary>
        public static bool FullyLicensed(out string error)
        {
            var missing = toolTypes.Where(t => !CogLicense.IsLicensed(t)).Select(t => t.Name).ToList();
            error = missing.Count == 0 ? null : string.Format(Resources.CognexNotLicensed, string.Join(", ", missing));
            return missing.Count == 0;
        }

        /// <summary>
        /// Tells the user when a tool is not licensed; true when all are.
        /// </summary>
        public static bool ShowMessageBoxIfNotLicensed()
        {
            if (FullyLicensed(out string error))
            {
                return true;
            }
            MessageBox.Show(error, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }

    /// <summary>
    /// An image for a Cognex tool, with the transform from its pixels to the world.
    /// </summary>
    public class CognexImageInput
    {
        public CognexImageInput(ICogImage image, Xform_3d_type pixelToWorld)
        {
            Image = image;
            PixelToWorld = pixelToWorld;
        }

        public ICogImage Image { get; }
        public Xform_3d_type PixelToWorld { get; }

        public static CognexImageInput FromBitmapInfo(BitmapInfo bitmapInfo) =>
            new CognexImageInput(new CogImage8Grey(bitmapInfo.Width, bitmapInfo.Height, bitmapInfo.BitmapByteArray), bitmapInfo.Transform);
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Math
{
    /// <summary>
    /// Between the library's 2D transforms and the scanner's 3D ones (the x-y plane).
    /// </summary>
    public static class CognexMathConverter
    {
        public static Xform_3d_type CogTransformToXform3d(CogTransform2DLinear t) => new Xform_3d_type
        {
            Xx = (float)t.A, Yx = (float)t.B, Dx = (float)t.TranslationX,
            Xy = (float)t.C, Yy = (float)t.D, Dy = (float)t.TranslationY,
            Zz = 1,
        };

        public static CogTransform2DLinear Xform3dToCogTransform(Xform_3d_type xform) => new CogTransform2DLinear
        {
            A = xform.Xx, B = xform.Yx, TranslationX = xform.Dx,
            C = xform.Xy, D = xform.Yy, TranslationY = xform.Dy,
        };

        /// <summary>
        /// False when there is no transform.
        /// </summary>
        public static bool TryCogTransformToDevDeptTransformation(CogTransform2DLinear t, out Transformation transformation)
        {
            transformation = t == null ? null : HelperMethods.Xform_3d_type_To_Transformation(CogTransformToXform3d(t));
            return t != null;
        }
    }

    public static class CognexMathCalculations
    {
        /// <summary>
        /// first after second.
        /// </summary>
        public static CogTransform2DLinear Compose(CogTransform2DLinear first, CogTransform2DLinear second) => new CogTransform2DLinear
        {
            A = first.A * second.A + first.B * second.C,
            B = first.A * second.B + first.B * second.D,
            C = first.C * second.A + first.D * second.C,
            D = first.C * second.B + first.D * second.D,
            TranslationX = first.A * second.TranslationX + first.B * second.TranslationY + first.TranslationX,
            TranslationY = first.C * second.TranslationX + first.D * second.TranslationY + first.TranslationY,
        };

        public static CogTransform2DLinear Invert(CogTransform2DLinear t)
        {
            double det = t.A * t.D - t.B * t.C;
            var inverse = new CogTransform2DLinear { A = t.D / det, B = -t.B / det, C = -t.C / det, D = t.A / det };
            inverse.TranslationX = -(inverse.A * t.TranslationX + inverse.B * t.TranslationY);
            inverse.TranslationY = -(inverse.C * t.TranslationX + inverse.D * t.TranslationY);
            return inverse;
        }

        /// <summary>
        /// Where the result lies from the expected location (or, with none, from the origin): in the
        /// expected location's own frame, or as plain differences of the world coordinates. The
        /// angle is kept only when the tool finds one.
        /// </summary>
        public static Pose CalculateOffset(CogTransform2DLinear result, CogTransform2DLinear expected, bool rotationAllowed, bool inExpectedFrame)
        {
            var offset = expected == null ? result
                : inExpectedFrame ? Compose(Invert(expected), result)
                : new CogTransform2DLinear { TranslationX = result.TranslationX - expected.TranslationX, TranslationY = result.TranslationY - expected.TranslationY };
            double angle = rotationAllowed
                ? System.Math.Atan2(result.C, result.A) - (expected == null ? 0 : System.Math.Atan2(expected.C, expected.A))
                : 0;
            return new Pose(offset.TranslationX, offset.TranslationY, 0, 0, 0, angle * 180 / System.Math.PI);
        }

        /// <summary>
        /// Keeps only the part of the offset along the unit vector.
        /// </summary>
        public static Pose ConvertOffsetToDisplacement(Pose offset, Point.Point2d unitVector)
        {
            double along = offset.X * unitVector.X + offset.Y * unitVector.Y;
            return new Pose(along * unitVector.X, along * unitVector.Y, offset.Z, offset.RX, offset.RY, offset.RZ);
        }
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Wrappers
{
    /// <summary>
    /// What the property grid shows and edits for a Cognex detector's toolset.
    /// </summary>
    public class CognexToolsetWrapper
    {
        public CognexFixturedToolset CognexToolset { get; set; }
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Imaging
{
    public static class CognexImageHelper
    {
        /// <summary>
        /// Same size and same grey levels; images of another kind only when they are the same.
        /// </summary>
        public static bool ICogImagesEqual(ICogImage first, ICogImage second)
        {
            if (!(first is CogImage8Grey a) || !(second is CogImage8Grey b))
            {
                return ReferenceEquals(first, second);
            }
            if (a.Width != b.Width || a.Height != b.Height)
            {
                return false;
            }
            for (int y = 0; y < a.Height; y++)
            {
                for (int x = 0; x < a.Width; x++)
                {
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
