using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.SpatialRegion;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.UIControls.Visualizations
{
    /// <summary>
    /// Shows an image fitted to the control, the graphics a component draws over it, and an area
    /// of interest that the user moves (drag inside), resizes (drag the corner handle) and, when
    /// allowed, rotates (drag the top handle). A double-click expands or restores the view.
    /// </summary>
    public class ImageVisualizationsControl : UserControl, INotifyPropertyChanged
    {
        private const float HandleSize = 8;
        private enum DragMode { None, Move, Resize, Rotate }

        private readonly List<GraphicsCollectionItem> graphics = new List<GraphicsCollectionItem>();
        private Bitmap image;
        private bool showAoi;
        private bool isDetector;
        private bool rotationAllowed;
        private bool? pass;
        private bool expanded;
        private float aoiRotation;
        private DragMode drag;
        private PointF dragStart;
        private PointF dragStartCenter;

        public ImageVisualizationsControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.DimGray;
        }

        public event Action<bool> ExpandVisualization;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler CenterChanged;
        public event EventHandler RotationChanged;

        /// <summary>
        /// Raised when the user resizes the area of interest (not when the control resizes).
        /// </summary>
        public new event EventHandler SizeChanged;

        /// <summary>
        /// The shown image's pixel-to-world transform.
        /// </summary>
        public Xform_3d_type Transform { get; set; }

        /// <summary>
        /// True while PropertyChanged reports an area of interest the user has just changed.
        /// </summary>
        public bool UpdateAOI { get; private set; }

        /// <summary>
        /// The area of interest in image pixels.
        /// </summary>
        public PointF AOICenter { get; private set; }
        public float AOIWidth { get; private set; }
        public float AOIHeight { get; private set; }

        public float AOIRotation
        {
            get => aoiRotation;
            set
            {
                aoiRotation = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Where the shown image starts in its source image; the images shown here are whole.
        /// </summary>
        public float OffsetX { get; }
        public float OffsetY { get; }

        public Xform_3d_type Pix2WorkXform => Transform;

        public Xform_3d_type Work2PixXform => HelperMethods.WorldToPixXform(Transform);

        public void LoadImage(Bitmap bitmap, Xform_3d_type transform) =>
            LoadImage(bitmap, transform, false, false, false, null);

        /// <summary>
        /// With loadAoi and a region, the region (world units) is shown as the area of interest.
        /// pass, when given, frames the image green or red.
        /// </summary>
        public void LoadImage(Bitmap bitmap, Xform_3d_type transform, bool loadAoi, bool isDetector, bool rotationAllowed, SpatialRegion2d region, bool? pass = null)
        {
            image = bitmap;
            Transform = transform;
            showAoi = loadAoi && region != null;
            this.isDetector = isDetector;
            this.rotationAllowed = rotationAllowed;
            this.pass = pass;
            if (showAoi)
            {
                SetAOICenter(new PointF((float)region.CenterLocation.Point.X, (float)region.CenterLocation.Point.Y), false, false);
                SetSize((float)region.Size.Width, (float)region.Size.Height);
                aoiRotation = (float)region.AngleRz;
            }
            Invalidate();
        }

        public void ClearImage()
        {
            image = null;
            showAoi = false;
            pass = null;
            ClearGraphics();
        }

        public void AddGraphics(GraphicsCollectionItem item)
        {
            lock (graphics) graphics.Add(item);
            Redraw();
        }

        public void ClearGraphics()
        {
            lock (graphics) graphics.Clear();
            Redraw();
        }

        public void SetExpanded(bool expand)
        {
            expanded = expand;
            ExpandVisualization?.Invoke(expand);
        }

        /// <summary>
        /// The centre in image pixels, or in world units when isPixel is false.
        /// </summary>
        public void SetAOICenter(PointF center, bool isPixel, bool raiseEvent)
        {
            if (!isPixel)
            {
                var toPixel = Work2PixXform;
                center = new PointF(toPixel.Xx * center.X + toPixel.Yx * center.Y + toPixel.Dx - OffsetX, toPixel.Xy * center.X + toPixel.Yy * center.Y + toPixel.Dy - OffsetY);
            }
            AOICenter = center;
            Invalidate();
            if (raiseEvent) CenterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The size in world units.
        /// </summary>
        public void SetSize(float width, float height)
        {
            var toPixel = Work2PixXform;
            float pixelsPerUnit = (float)Math.Sqrt(toPixel.Xx * toPixel.Xx + toPixel.Xy * toPixel.Xy);
            AOIWidth = width * pixelsPerUnit;
            AOIHeight = height * pixelsPerUnit;
            Invalidate();
        }

        private void Redraw()
        {
            if (InvokeRequired && IsHandleCreated)
                BeginInvoke(new Action(Invalidate));
            else
                Invalidate();
        }

        /// <summary>
        /// The image-to-screen scale and the screen position of the image's origin.
        /// </summary>
        private float Zoom(out PointF origin)
        {
            origin = PointF.Empty;
            if (image == null) return 1;
            float zoom = Math.Min((float)ClientSize.Width / image.Width, (float)ClientSize.Height / image.Height);
            if (zoom <= 0) zoom = 1;
            origin = new PointF((ClientSize.Width - image.Width * zoom) / 2, (ClientSize.Height - image.Height * zoom) / 2);
            return zoom;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image == null) return;
            var g = e.Graphics;
            float zoom = Zoom(out PointF origin);
            g.TranslateTransform(origin.X, origin.Y);
            g.ScaleTransform(zoom, zoom);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.DrawImage(image, 0, 0, image.Width, image.Height);
            lock (graphics)
            {
                foreach (var item in graphics)
                {
                    using (var pen = new Pen(item.Color, item.Width / zoom))
                        g.DrawPath(pen, item.Path);
                }
            }
            if (pass.HasValue)
            {
                using (var pen = new Pen(pass.Value ? Color.Lime : Color.Red, 3 / zoom))
                    g.DrawRectangle(pen, 0, 0, image.Width, image.Height);
            }
            if (!showAoi) return;

            g.TranslateTransform(AOICenter.X, AOICenter.Y);
            g.RotateTransform(aoiRotation);
            float handle = HandleSize / zoom;
            using (var pen = new Pen(isDetector ? Color.Lime : Color.Yellow, 1.5f / zoom))
            using (var brush = new SolidBrush(pen.Color))
            {
                g.DrawRectangle(pen, -AOIWidth / 2, -AOIHeight / 2, AOIWidth, AOIHeight);
                g.FillRectangle(brush, AOIWidth / 2 - handle / 2, AOIHeight / 2 - handle / 2, handle, handle);
                if (rotationAllowed)
                    g.FillEllipse(brush, -handle / 2, -AOIHeight / 2 - 3 * handle, handle, handle);
            }
        }

        /// <summary>
        /// The pointer in image pixels and in the area of interest's own (rotated) frame.
        /// </summary>
        private PointF ToImage(Point screen, out PointF local)
        {
            float zoom = Zoom(out PointF origin);
            var p = new PointF((screen.X - origin.X) / zoom, (screen.Y - origin.Y) / zoom);
            double angle = aoiRotation * Math.PI / 180, dx = p.X - AOICenter.X, dy = p.Y - AOICenter.Y;
            local = new PointF((float)(dx * Math.Cos(angle) + dy * Math.Sin(angle)), (float)(-dx * Math.Sin(angle) + dy * Math.Cos(angle)));
            return p;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!showAoi || image == null || e.Button != MouseButtons.Left) return;
            dragStart = ToImage(e.Location, out PointF local);
            dragStartCenter = AOICenter;
            float reach = HandleSize / Zoom(out _);
            if (Math.Abs(local.X - AOIWidth / 2) <= reach && Math.Abs(local.Y - AOIHeight / 2) <= reach)
                drag = DragMode.Resize;
            else if (rotationAllowed && Math.Abs(local.X) <= reach && Math.Abs(local.Y + AOIHeight / 2 + 2.5f * reach) <= reach)
                drag = DragMode.Rotate;
            else if (Math.Abs(local.X) <= AOIWidth / 2 && Math.Abs(local.Y) <= AOIHeight / 2)
                drag = DragMode.Move;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == DragMode.None) return;
            var p = ToImage(e.Location, out PointF local);
            switch (drag)
            {
                case DragMode.Move:
                    AOICenter = new PointF(dragStartCenter.X + p.X - dragStart.X, dragStartCenter.Y + p.Y - dragStart.Y);
                    break;
                case DragMode.Resize:
                    AOIWidth = Math.Max(2, 2 * Math.Abs(local.X));
                    AOIHeight = Math.Max(2, 2 * Math.Abs(local.Y));
                    break;
                case DragMode.Rotate:
                    aoiRotation = (float)(Math.Atan2(p.Y - AOICenter.Y, p.X - AOICenter.X) * 180 / Math.PI + 90);
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// The change is reported once, when the drag ends.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var done = drag;
            drag = DragMode.None;
            if (done == DragMode.None) return;
            if (done == DragMode.Move) CenterChanged?.Invoke(this, EventArgs.Empty);
            if (done == DragMode.Resize) SizeChanged?.Invoke(this, EventArgs.Empty);
            if (done == DragMode.Rotate) RotationChanged?.Invoke(this, EventArgs.Empty);
            UpdateAOI = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AOI"));
            UpdateAOI = false;
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            SetExpanded(!expanded);
        }
    }
}
