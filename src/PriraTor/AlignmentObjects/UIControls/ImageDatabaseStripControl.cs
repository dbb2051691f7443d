/*
 * Draws the master images and the database entries as fixed-width tiles side by side in a
 * horizontally scrolling panel, and tracks the selected tile and each tile's run status. Rebind
 * builds the ordered key list that drives both painting and hit-testing, so it must be called
 * after Database or MasterImages change. Statuses and thumbnails are kept under the same keys, and
 * thumbnails are built lazily during painting. The selection is either the master flag or a
 * timestamp, and SelectedGroupChanged reports moves between them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.ImageDatabase;

namespace PriraTor.AlignmentObjects.UIControls
{
    /// <summary>
    /// A horizontal strip of tiles: the master images first (when there are any), then one tile per
    /// database entry with its first image, its run status (pass, fail, skipped) and, optionally,
    /// its timestamp. Clicking a tile selects it; entries are selectable only when
    /// AllowTimestampSelection is set.
    /// </summary>
    public class ImageDatabaseStripControl : Panel
    {
        public enum GroupRunStatus { Pass, Fail, Skipped }

        private const int TileWidth = 110;
        /// <summary>
        /// Key of the master tile in keys, statuses and thumbnails, placed ahead of the entries'
        /// timestamps.
        /// </summary>
        private static readonly DateTime MasterKey = DateTime.MinValue;

        /// <summary>
        /// Not cleared by Rebind, so statuses stay on tiles whose keys come back.
        /// </summary>
        private readonly Dictionary<DateTime, GroupRunStatus> statuses = new Dictionary<DateTime, GroupRunStatus>();
        /// <summary>
        /// Owned here: Rebind disposes them. A null value records a key with no drawable image.
        /// </summary>
        private readonly Dictionary<DateTime, Bitmap> thumbnails = new Dictionary<DateTime, Bitmap>();
        private List<DateTime> keys = new List<DateTime>();
        private DateTime? selectedTimestamp;
        private bool selectedIsMaster;
        private bool showTimestamps;

        public ImageDatabaseStripControl()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            ResizeRedraw = true;
        }

        public event EventHandler SelectedGroupChanged;

        public AODatabase Database { get; set; }

        public BitmapInfo[] MasterImages { get; set; }

        public bool AllowTimestampSelection { get; set; }

        public bool ShowTimestamps
        {
            get => showTimestamps;
            set
            {
                showTimestamps = value;
                Invalidate();
            }
        }

        public bool SelectedIsMaster
        {
            get => selectedIsMaster;
            set
            {
                selectedIsMaster = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting another entry selects it, brings it into view and raises SelectedGroupChanged.
        /// </summary>
        public DateTime? SelectedTimestamp
        {
            get => selectedTimestamp;
            set
            {
                // Also a change when the master was selected, because the selection leaves it even
                // if the timestamp stays the same, e.g. null to null.
                bool changed = selectedTimestamp != value || selectedIsMaster;
                selectedTimestamp = value;
                selectedIsMaster = false;
                int index = value.HasValue ? keys.IndexOf(value.Value) : -1;
                if (index >= 0)
                    AutoScrollPosition = new Point(Math.Max(0, index * TileWidth - (ClientSize.Width - TileWidth) / 2), 0);
                Invalidate();
                if (changed) SelectedGroupChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the tiles from the master images and the database's entries.
        /// </summary>
        public void Rebind()
        {
            // Old thumbnails are disposed because the tiles may now show other images; new ones
            // are made on the next paint.
            foreach (var thumbnail in thumbnails.Values) thumbnail?.Dispose();
            thumbnails.Clear();
            keys = new List<DateTime>();
            if (MasterImages != null && MasterImages.Length > 0) keys.Add(MasterKey);
            if (Database?.ImageGroupsByTime != null) keys.AddRange(Database.ImageGroupsByTime.Keys);
            AutoScrollMinSize = new Size(keys.Count * TileWidth, 0);
            Invalidate();
        }

        public void SetGroupStatus(DateTime timestamp, GroupRunStatus status)
        {
            statuses[timestamp] = status;
            Invalidate();
        }

        public void ClearSelection()
        {
            selectedTimestamp = null;
            selectedIsMaster = false;
            Invalidate();
        }

        /// <summary>
        /// Clears the entries' statuses; the master images keep theirs.
        /// </summary>
        public void ClearStatuses()
        {
            // Keys are copied first so the dictionary isn't changed while its key collection is
            // being enumerated.
            foreach (var key in statuses.Keys.Where(k => k != MasterKey).ToList()) statuses.Remove(key);
            Invalidate();
        }

        public void ClearAllStatuses()
        {
            statuses.Clear();
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // AutoScrollPosition.X is zero or negative, so subtracting it adds the scrolled
            // distance. Scrolled 220 pixels, a click at X 30 gives (30 + 220) / 110 = tile 2.
            int index = (e.X - AutoScrollPosition.X) / TileWidth;
            if (index < 0 || index >= keys.Count) return;
            // The master tile is selectable regardless of AllowTimestampSelection and raises
            // SelectedGroupChanged on every click. Entries go through the setter, which raises it
            // only on a change.
            if (keys[index] == MasterKey)
            {
                selectedIsMaster = true;
                selectedTimestamp = null;
                Invalidate();
                SelectedGroupChanged?.Invoke(this, EventArgs.Empty);
            }
            else if (AllowTimestampSelection)
            {
                SelectedTimestamp = keys[index];
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int textHeight = Font.Height + 2;
            for (int i = 0; i < keys.Count; i++)
            {
                int x = i * TileWidth + AutoScrollPosition.X;
                // Skipping tiles outside the view means thumbnails are built only for tiles
                // scrolled into sight.
                if (x + TileWidth < 0 || x > ClientSize.Width) continue;
                var key = keys[i];
                // Leaves a 6-pixel margin and one text line below. A client height of 120 and a
                // 15-pixel font give an image 98 wide and 120 - 14 - 17 = 89 high.
                var imageBounds = new Rectangle(x + 6, 6, TileWidth - 12, ClientSize.Height - 14 - textHeight);
                var thumbnail = Thumbnail(key, imageBounds.Size);
                if (thumbnail != null) g.DrawImage(thumbnail, imageBounds);
                else g.FillRectangle(Brushes.Gray, imageBounds);

                if (statuses.TryGetValue(key, out var status))
                {
                    var colour = status == GroupRunStatus.Pass ? Color.LimeGreen : status == GroupRunStatus.Fail ? Color.Red : Color.Orange;
                    using (var pen = new Pen(colour, 4)) g.DrawRectangle(pen, imageBounds);
                }
                // An entry counts as selected only while the master flag is off.
                bool selected = key == MasterKey ? selectedIsMaster : !selectedIsMaster && selectedTimestamp == key;
                if (selected)
                {
                    using (var pen = new Pen(Color.Blue, 3)) g.DrawRectangle(pen, x + 2, 2, TileWidth - 4, ClientSize.Height - 4);
                }
                string text = key == MasterKey ? "Master" : ShowTimestamps ? key.ToString("yyyy-MM-dd HH:mm:ss") : null;
                if (text != null)
                    TextRenderer.DrawText(g, text, Font, new Rectangle(x, imageBounds.Bottom + 2, TileWidth, textHeight), Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        /// <summary>
        /// The first image of the entry (or the first master image), made once.
        /// </summary>
        private Bitmap Thumbnail(DateTime key, Size size)
        {
            // A cached null also returns here, so a key without a usable image is looked up once
            // per Rebind.
            if (thumbnails.TryGetValue(key, out var thumbnail)) return thumbnail;
            BitmapInfo source = key == MasterKey
                ? MasterImages?.FirstOrDefault(m => m != null)
                : Database?.GetImagesAt(key).Select(s => s?.BitmapInfo).FirstOrDefault(b => b?.BitmapByteArray != null);
            if (source?.BitmapByteArray != null && size.Width > 0 && size.Height > 0)
            {
                // Made at the first paint's size; after a resize, OnPaint stretches this cached
                // bitmap to the new bounds.
                thumbnail = new Bitmap(size.Width, size.Height);
                using (var full = source.GetGrayscaleBitmap())
                using (var g = Graphics.FromImage(thumbnail))
                    g.DrawImage(full, new Rectangle(Point.Empty, size));
            }
            thumbnails[key] = thumbnail;
            return thumbnail;
        }
    }
}
