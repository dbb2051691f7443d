/*
 * Holds a 2D region of interest in world units as a rotation angle, a centre point and a size,
 * each in its own serializable object that raises change events. Every setter compares with the
 * stored value first, so assigning the same value raises nothing. Pixel input enters through
 * RegionPoint.SetXY, which maps an image position through a pixel-to-world transform, and through
 * RegionSize.SetSize, which divides pixel lengths by the world-to-pixel scale.
 */
using System;
using System.ComponentModel;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.HelperClasses.SpatialRegion
{
    /// <summary>
    /// An area of interest in world units (mm): a centre, a size and a rotation about Z (degrees).
    /// Each part tells when it changes, so an image view can follow edits made in a property grid.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SpatialRegion2d
    {
        private double angleRz;

        public bool RotationAllowed { get; set; }

        public RegionCenter CenterLocation { get; set; } = new RegionCenter();

        public RegionSize Size { get; set; } = new RegionSize();

        public double AngleRz
        {
            get => angleRz;
            set
            {
                if (angleRz == value) return;
                angleRz = value;
                RotationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Because the event's backing field is not serialized, a deserialized region starts with
        /// no listeners, and views must subscribe again.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler RotationChanged;

        public override string ToString() => $"{CenterLocation}, {Size}, {AngleRz:0.###}°";
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RegionCenter
    {
        public RegionPoint Point { get; set; } = new RegionPoint();

        public override string ToString() => Point.ToString();
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RegionPoint
    {
        private double x;
        private double y;

        /// <summary>
        /// Both coordinates go through SetWorld, so changing either one raises
        /// PointLocationChanged, and there is no separate event per axis.
        /// </summary>
        public double X { get => x; set => SetWorld(value, y); }

        public double Y { get => y; set => SetWorld(x, value); }

        [field: NonSerialized]
        public event EventHandler PointLocationChanged;

        /// <summary>
        /// Sets the point from a pixel position (plus the image's offset) mapped through the
        /// pixel-to-world transform.
        /// </summary>
        public void SetXY(double pixelX, double pixelY, double offsetX, double offsetY, Xform_3d_type pix2World)
        {
            double u = pixelX + offsetX, v = pixelY + offsetY;
            // Applies only the 2D part of the transform, with no Z term. With Xx=0.1, Yx=0, Dx=5
            // and u=100, v=0, X becomes 0.1*100+5 = 15.
            SetWorld(pix2World.Xx * u + pix2World.Yx * v + pix2World.Dx, pix2World.Xy * u + pix2World.Yy * v + pix2World.Dy);
        }

        private void SetWorld(double newX, double newY)
        {
            // Both coordinates are stored before the event fires, so one move raises one event and
            // a listener never sees a half-updated point.
            if (x == newX && y == newY) return;
            x = newX;
            y = newY;
            PointLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => $"{X:0.###}, {Y:0.###}";
    }

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RegionSize
    {
        private double width;
        private double height;

        public double Width
        {
            get => width;
            set
            {
                if (width == value) return;
                width = value;
                WidthChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Height
        {
            get => height;
            set
            {
                if (height == value) return;
                height = value;
                HeightChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [field: NonSerialized]
        public event EventHandler WidthChanged;

        [field: NonSerialized]
        public event EventHandler HeightChanged;

        /// <summary>
        /// Sets the size from pixel lengths, divided by the world-to-pixel scale.
        /// </summary>
        public void SetSize(double pixelWidth, double pixelHeight, Xform_3d_type world2Pix)
        {
            // The scale is the length of the transform's X column. With Xx=3 and Xy=4 there are 5
            // pixels per unit, so a 50-pixel width becomes 10.
            double pixelsPerUnit = Math.Sqrt(world2Pix.Xx * world2Pix.Xx + world2Pix.Xy * world2Pix.Xy);
            // A zero scale leaves the size unchanged rather than dividing by zero.
            if (pixelsPerUnit == 0) return;
            // Width and Height are set one after the other, so a WidthChanged listener can still
            // read the old Height.
            Width = pixelWidth / pixelsPerUnit;
            Height = pixelHeight / pixelsPerUnit;
        }

        public override string ToString() => $"{Width:0.###} x {Height:0.###}";
    }
}
