/*
 * Defines the small value types that alignment code passes around: a six-value pose, 3D and 2D
 * points, a size, and a location that may be tied to one of the shared transforms. Most are
 * serializable, and some display as expandable objects in a property grid. Location3d reads the
 * shared configuration each time its effective point is asked for, so it follows later changes to
 * that transform's value.
 */
using System;
using System.ComponentModel;
using PriraTor.AlignmentObjects.HelperClasses.Point;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    /// <summary>
    /// A position (mm) and orientation (degrees, applied X then Y then Z).
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Pose
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double RX { get; set; }
        public double RY { get; set; }
        public double RZ { get; set; }

        public Pose()
        {
        }

        public Pose(double x, double y, double z, double rx, double ry, double rz)
        {
            X = x;
            Y = y;
            Z = z;
            RX = rx;
            RY = ry;
            RZ = rz;
        }

        /// <summary>
        /// Up to three decimals with trailing zeros dropped, e.g. 2.34567 prints as 2.346 and 1.5
        /// as 1.5.
        /// </summary>
        public override string ToString() => $"{X:0.###}, {Y:0.###}, {Z:0.###}, {RX:0.###}, {RY:0.###}, {RZ:0.###}";
    }

    /// <summary>
    /// Result codes of the vision routines; the native vision library returns them as int.
    /// </summary>
    public enum VISION_ECR
    {
        VISION_OK = 0,
        /// <summary>
        /// Same value as VISION_OK, so the two compare equal, and formatting the value 0 may yield
        /// either name.
        /// </summary>
        cvSuccess = VISION_OK,
        cvFailure = 1,
        VISION_NO_DB_MATCH = 2,
        VISION_ERROR_LOADING_IMAGE = 3,
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.Point
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Point3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3d()
        {
        }

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    [Serializable]
    public class Point2d
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.Location
{
    /// <summary>
    /// A point in the scan field, either as given or taken relative to one of the shared
    /// transforms (DataInterface's Configuration.Transforms).
    /// </summary>
    [Serializable]
    public class Location3d
    {
        public bool RelativeToTransform { get; set; }
        /// <summary>
        /// Used as a direct array index, while the shared transforms carry Index = position + 1, so
        /// TransformIndex 0 selects the transform whose Index is 1; with the default ten
        /// transforms, values outside 0 to 9 throw when EffectivePoint is read.
        /// </summary>
        public int TransformIndex { get; set; }
        public Point3d Point { get; set; }

        public Location3d(bool relativeToTransform, int transformIndex, Point3d point)
        {
            RelativeToTransform = relativeToTransform;
            TransformIndex = transformIndex;
            Point = point;
        }

        /// <summary>
        /// The point itself, or the point mapped through the transform's current value.
        /// </summary>
        [Browsable(false)]
        public Point3d EffectivePoint
        {
            get
            {
                // The stored Point object itself is returned, so changing it changes this
                // location.
                if (!RelativeToTransform)
                {
                    return Point;
                }
                // Read afresh on every call; nothing is cached.
                var xform = DataInterface.DataInterface.Instance.Configuration.Transforms[TransformIndex].Value;
                // Full affine map, e.g. with Xx = Yy = Zz = 1, Dx = 5 and all else 0, point (1, 2,
                // 0) becomes (6, 2, 0).
                return new Point3d(
                    xform.Xx * Point.X + xform.Yx * Point.Y + xform.Zx * Point.Z + xform.Dx,
                    xform.Xy * Point.X + xform.Yy * Point.Y + xform.Zy * Point.Z + xform.Dy,
                    xform.Xz * Point.X + xform.Yz * Point.Y + xform.Zz * Point.Z + xform.Dz);
            }
        }

        /// <summary>
        /// Shows the raw array index, e.g. "T0: 1, 2, 3".
        /// </summary>
        public override string ToString() => (RelativeToTransform ? $"T{TransformIndex}: " : "") + Point;
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.CustomTypeConverter
{
    public class LocationConverter : ExpandableObjectConverter
    {
    }
}

namespace PriraTor.AlignmentObjects.HelperClasses.Dimensions
{
    [Serializable]
    public class Size2d
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public Size2d(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// e.g. "10 x 20".
        /// </summary>
        public override string ToString() => $"{Width} x {Height}";
    }
}
