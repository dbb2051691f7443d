/*
 * Links the editor to its image database. The user can run alignment on live camera frames or step
 * through stored, timestamped image groups, and each run's pass, fail or skipped result is marked
 * on a strip control. The database cursor db.currDateTime is the shared position: navigation moves
 * it, SyncStripSelectionToDb copies it into the strip and into LastSelectedDbTimestamp, and the
 * suppression flags keep programmatic strip and radio-button changes from being handled as user
 * actions. Single steps and playback both run alignment under _runLock, and playback can be
 * stopped through _playCts.
 */
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.ImageDatabase;
using PriraTor.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UIControls
{
    public partial class AlignmentObjectEditor : Form
    {
        /// <summary>
        /// Renders the current entry's composite bitmap and shows it in a modal window sized
        /// 1000×750, zoomed to fit.
        /// </summary>
        private void btnViewComposite_Click(object sender, EventArgs e)
        {
            AODatabase db = alignmentObject?.aODatabase;
            if (db == null || db.ImageGroupsByTime == null || db.ImageGroupsByTime.Count == 0)
            {
                MessageBox.Show(this, "No entries to display.", "Image Database",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Use the currently selected entry; fall back to the first one if the cursor isn't set yet.
            DateTime ts = db.currDateTime;
            // A cursor that points at no stored group falls back to the first key, so a composite
            // is always drawn for some existing entry.
            if (!db.ImageGroupsByTime.ContainsKey(ts))
                ts = db.ImageGroupsByTime.Keys.First();

            Bitmap composite;
            // Rendering errors are caught here and shown in a message box, so a bad entry cannot
            // throw out of the click handler.
            try
            {
                composite = db.CreateCompositeView(ts);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $"Failed to render view:\n{ex.Message}", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Form viewer = new Form
            {
                Text = ts.ToString("yyyy-MM-dd HH:mm:ss"),
                StartPosition = FormStartPosition.CenterParent,
                BackColor = Color.White,
                ClientSize = new Size(1000, 750),
            };

            PictureBox pictureBox = new PictureBox
            {
                Image = composite,
                Dock = DockStyle.Fill,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.White,
            };
            viewer.Controls.Add(pictureBox);

            // Disposing a PictureBox does not release its Image, so the composite bitmap is
            // disposed explicitly when the window closes, then the box and the form.
            viewer.FormClosed += (_, _) =>
            {
                pictureBox.Image?.Dispose();
                pictureBox.Dispose();
                viewer.Dispose();
            };

            viewer.ShowDialog(this);
        }

        private void btn_ImageDatabaseSettings_Click(object sender, EventArgs e)
        {
            ShowImageDatabaseSettingsDialog();
        }

        /// <summary>
        /// The settings dialog can change the source, the database and the timestamp display, so
        /// once it closes everything bound to them is refreshed.
        /// </summary>
        private void ShowImageDatabaseSettingsDialog()
        {
            using (ImageDatabaseSettingsForm form = new(alignmentObject))
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowDialog(this);
            }

            imageDatabaseStripControl.ShowTimestamps = alignmentObject.ImageDatabaseConfig.ShowTimestamps;
            imageDatabaseStripControl.Invalidate();

            // Radio buttons and strip visibility are set from the config before the strip is
            // rebound to a database that may have been replaced.
            InitSourceToggleFromConfig();
            imageDatabaseStripControl.Database = alignmentObject.aODatabase;
            imageDatabaseStripControl.MasterImages = alignmentObject.MasterImages;
            
            // This runs last so the selection is applied against the newly bound database. It does
            // nothing unless the source is the image database.
            SyncStripSelectionToDb();

            SetCurrentDbLabel(alignmentObject.aODatabase?.DbFilePath ?? string.Empty);

        }

        /// <summary>
        /// Ensures a DB handle is open for the editor's lifetime. Idempotent — reuses
        /// the existing open Database if one is already there.
        /// </summary>
        private void EnsureDatabaseForEditor()
        {
            if (alignmentObject == null) return;

            // Already open — just keep the in-memory path in sync and bail.
            if (alignmentObject.aODatabase != null)
            {
                // When a handle is already open but no path is stored, the handle's file path is
                // copied back. A non-blank stored path is left as it is.
                if (string.IsNullOrWhiteSpace(alignmentObject.ImageDatabasePath))
                    alignmentObject.ImageDatabasePath = alignmentObject.aODatabase.DbFilePath;
                return;
            }

            // Open whatever is in ImageDatabasePath (or auto-name if empty).
            alignmentObject.EnsureDatabase();
        }

        /// <summary>
        /// Binds the strip to the current database and master images, and restores the last
        /// selected entry when in database mode.
        /// </summary>
        private void InitializeImageStrip()
        {
            imageDatabaseStripControl.Database = alignmentObject.aODatabase;
            imageDatabaseStripControl.MasterImages = alignmentObject.MasterImages;
            imageDatabaseStripControl.ShowTimestamps = alignmentObject.ImageDatabaseConfig.ShowTimestamps;
            // This can only switch master-image display on. It is never turned off here.
            if (this.AlignmentObject.MasterImages.Count() > 0) alignmentObject.ImageDatabaseConfig.ShowMasterImages = true;

            // Unsubscribing before subscribing keeps a single handler attached when this method
            // runs more than once.
            imageDatabaseStripControl.SelectedGroupChanged -= ImageStrip_SelectedGroupChanged;
            imageDatabaseStripControl.SelectedGroupChanged += ImageStrip_SelectedGroupChanged;
            imageDatabaseStripControl.Rebind();
            // This is the baseline count that RefreshStripIfNewEntryAdded compares against. A
            // missing database counts as 0.
            _lastKnownDbEntryCount = alignmentObject?.aODatabase?.ImageGroupsByTime?.Count ?? 0;

            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;
            AODatabase db = alignmentObject.aODatabase;
            // The remembered timestamp is restored only in database mode, and only if that entry
            // still exists. Otherwise the cursor keeps its current value.
            if (cfg != null  && cfg.Source == AcquisitionSource.ImageDatabase
            && db != null   && db.ImageGroupsByTime != null)
            {
                DateTime? remembered = alignmentObject.LastSelectedDbTimestamp;
                if (remembered.HasValue && db.ImageGroupsByTime.ContainsKey(remembered.Value))
                    db.currDateTime = remembered.Value;
            }
            SyncStripSelectionToDb();
        }
        /// <summary>
        /// Detects newly-appended entries in the DB by comparing the entry count and the newest
        /// timestamp with the last known values. If a new entry has appeared since the last sync,
        /// re-binds the strip.
        /// </summary>
        private void RefreshStripIfNewEntryAdded()
        {
            AODatabase db = alignmentObject?.aODatabase;
            if (db?.ImageGroupsByTime == null || db.ImageGroupsByTime.Count == 0) return;

            int currentCount = db.ImageGroupsByTime.Count;
            // The entry at the last index is taken as the newest one.
            DateTime currentNewest = db.GetEntryByIndex(currentCount - 1);

            // A rebind is needed when either value grows. For example, a known count of 5 with
            // newest 10:00, followed by a count of 5 with newest 10:05, rebinds because of the
            // timestamp alone. A count that shrinks while the newest is unchanged triggers
            // nothing.
            bool countChanged = currentCount > _lastKnownDbEntryCount;
            bool newestTsChanged = currentNewest > _lastKnownNewestTs;

            if (!countChanged && !newestTsChanged) return;

            _lastKnownDbEntryCount = currentCount;
            _lastKnownNewestTs = currentNewest;

            // The flag is raised around Rebind so that selection changes made while rebinding are
            // marked as programmatic for code that reads _suppressStripSelection. It is cleared
            // even if Rebind throws.
            _suppressStripSelection = true;
            try
            {
                imageDatabaseStripControl.Rebind();
            }
            finally
            {
                _suppressStripSelection = false;
            }

            // Move the cursor to the newest entry only in live mode (or without a config).
            ImageDatabaseConfig cfg = alignmentObject?.ImageDatabaseConfig;
            
            // In live mode, or with no config, the cursor follows the newest entry. In database
            // mode the user's chosen entry is kept and the strip is re-synced to it.
            if (cfg == null || cfg.Source == AcquisitionSource.LiveCamera)
            {
                db.currDateTime = currentNewest;
            }

            if (cfg != null && cfg.Source == AcquisitionSource.ImageDatabase)
                SyncStripSelectionToDb();

        }
        /// <summary>
        /// Aligns the strip selection with AODatabase.currDateTime.
        /// Suppresses re-entrancy from the strip's selection handling.
        /// </summary>
        private void SyncStripSelectionToDb()
        {
            AODatabase db = alignmentObject?.aODatabase;
            // Nothing happens for an empty database, in live mode, or when the cursor is not a
            // stored key.
            if (db?.ImageGroupsByTime == null || db.ImageGroupsByTime.Count == 0) return;

            ImageDatabaseConfig cfg = alignmentObject?.ImageDatabaseConfig;
            if (cfg == null || cfg.Source != AcquisitionSource.ImageDatabase) return;

            DateTime target = db.currDateTime;
            if (!db.ImageGroupsByTime.ContainsKey(target)) return;

            _suppressStripSelection = true;
            try
            {
                imageDatabaseStripControl.SelectedTimestamp = target;
                // The selected timestamp is recorded on the alignment object, and
                // InitializeImageStrip restores it the next time the strip is set up.
                alignmentObject.LastSelectedDbTimestamp = target;
            }
            finally
            {
                _suppressStripSelection = false;
            }
        }

        private void InitSourceToggleFromConfig()
        {
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;

            // Setting Checked raises CheckedChanged. The flag makes the radio handlers return
            // early, so setting up the toggles does not reapply the source or start a run.
            _suppressSourceChanged = true;
            try
            {
                rb_Live.Checked = cfg.Source == AcquisitionSource.LiveCamera;
                rb_DB.Checked = cfg.Source == AcquisitionSource.ImageDatabase;
            }
            finally { _suppressSourceChanged = false; }

            bool live = cfg.Source == AcquisitionSource.LiveCamera;
            imageDatabaseStripControl.AllowTimestampSelection = !live;

            // In live mode any timestamp or master selection is cleared, because the strip no
            // longer picks the input.
            if (live)
            {
                imageDatabaseStripControl.SelectedTimestamp = null;
                imageDatabaseStripControl.SelectedIsMaster = false;
            }

            // Called with no timestamp, unlike the navigation paths, which pass the entry to load.
            alignmentObject.SetSensorDBOverride();
            ApplySourceVisibility();
        }

        public void ClearTimestampSelectionIfLive()
        {
            if (alignmentObject == null) return;
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;
            if (cfg == null) return;

            if (cfg.Source == AcquisitionSource.LiveCamera && imageDatabaseStripControl != null)
            {
                imageDatabaseStripControl.ClearSelection();
            }
        }

        /// <summary>
        /// Runs alignment once on the current entry, but only in database mode with a cursor that
        /// is a stored key.
        /// </summary>
        public async Task AutoRunCurrentDbEntryIfInDbModeAsync()
        {
            ImageDatabaseConfig cfg = alignmentObject?.ImageDatabaseConfig;
            AODatabase db = alignmentObject?.aODatabase;

            if (cfg == null || cfg.Source != AcquisitionSource.ImageDatabase) return;
            if (db == null || db.ImageGroupsByTime == null || db.ImageGroupsByTime.Count == 0) return;
            if (!db.ImageGroupsByTime.ContainsKey(db.currDateTime)) return;

            // When SetSensorDBOverride rejects the entry, it is marked Skipped and no run is
            // started.
            if (!alignmentObject.SetSensorDBOverride(db.currDateTime))
            {
                imageDatabaseStripControl.SetGroupStatus(db.currDateTime, ImageDatabaseStripControl.GroupRunStatus.Skipped);
                return;
            }

            await RunForCurrentEntryAsync(CancellationToken.None);
        }

        /// <summary>
        /// The strip is shown only while a database is open. Gray means live and light blue means
        /// database mode. Run marks are wiped on entering live mode because they describe database
        /// entries.
        /// </summary>
        private void ApplySourceVisibility()
        {
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;

            bool haveDB = alignmentObject?.aODatabase != null;
            imageDatabaseStripControl.Visible = haveDB;

            bool live = cfg.Source == AcquisitionSource.LiveCamera;
            imageDatabaseStripControl.BackColor = live ? Color.DarkGray : Color.LightBlue;
            if (live)
            {
                imageDatabaseStripControl.ClearAllStatuses();
            }
            
            imageDatabaseStripControl.Invalidate();
        }

        /// <summary>
        /// Switches to live acquisition without touching the radio buttons or the strip.
        /// </summary>
        public void ForceLiveAcquisitionMode()
        {
            alignmentObject.ImageDatabaseConfig.ApplyAcquisitionSource(
                AcquisitionSource.LiveCamera,
                alignmentObject.aODatabase,
                () => alignmentObject.SetSensorDBOverride(),
                () => alignmentObject.ClearAllDBOverrides());
        }

        private void rb_Live_CheckedChanged(object sender, EventArgs e)
        {
            if (_suppressSourceChanged) return;
            // CheckedChanged fires for unchecking as well as checking, so only the button that
            // became checked acts.
            if (!rb_Live.Checked) return;

            alignmentObject.ImageDatabaseConfig.ApplyAcquisitionSource(AcquisitionSource.LiveCamera,
                alignmentObject.aODatabase,
                () => alignmentObject.SetSensorDBOverride(),
                () => alignmentObject.ClearAllDBOverrides());

            imageDatabaseStripControl.AllowTimestampSelection = false;
            imageDatabaseStripControl.SelectedTimestamp = null;

            ApplySourceVisibility();
        }

        private async void rb_DB_CheckedChanged(object sender, EventArgs e)
        {
            if (_suppressSourceChanged) return;
            if (!rb_DB.Checked) return;

            ImageDatabaseConfig.SourceUiOutcome outcome = alignmentObject.ImageDatabaseConfig.ApplyAcquisitionSource(AcquisitionSource.ImageDatabase,
                alignmentObject.aODatabase,
                () => alignmentObject.SetSensorDBOverride(),
                () => alignmentObject.ClearAllDBOverrides());
            // On failure the radios go back to live under suppression, so rb_Live_CheckedChanged
            // does not run, and the error text or a default message is shown.
            if (!outcome.Success)
            {
                _suppressSourceChanged = true;
                try
                {
                    rb_Live.Checked = true;
                    rb_DB.Checked = false;
                }
                finally { _suppressSourceChanged = false; }
                MessageBox.Show(this, outcome.Error ?? "Could not switch to Image database.", "Switch failed");
                return;
            }

            imageDatabaseStripControl.AllowTimestampSelection = true;
            SyncStripSelectionToDb();

            ApplySourceVisibility();

            AODatabase db = alignmentObject?.aODatabase;
            // After a successful switch the current entry runs at once if it is a stored key. A
            // rejected override marks it Skipped instead.
            if (db != null && db.ImageGroupsByTime != null && db.ImageGroupsByTime.Count > 0 && db.ImageGroupsByTime.ContainsKey(db.currDateTime))
            {
                if (!alignmentObject.SetSensorDBOverride(db.currDateTime))
                {
                    imageDatabaseStripControl.SetGroupStatus(db.currDateTime, ImageDatabaseStripControl.GroupRunStatus.Skipped);
                    return;
                }
                await RunForCurrentEntryAsync(CancellationToken.None);
            }
        }

        /// <summary>
        /// Reads ImageDatabaseConfig without a null check, so callers rely on the config being
        /// present.
        /// </summary>
        private bool InDbModeWithEntries()
        {
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;
            AODatabase db = alignmentObject.aODatabase;
            return cfg.Source == AcquisitionSource.ImageDatabase
                && db != null
                && db.ImageGroupsByTime != null
                && db.ImageGroupsByTime.Count > 0;
        }

        /// <summary>
        /// Manual steps and playback use this to move the sensors from master images back to
        /// database images.
        /// </summary>
        private void ClearMasterImageOverride()
        {
            alignmentObject.OverrideWithMasterImages = false;
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;
            cfg.OverrideSensorsWithMasterImages = false;
            cfg.OverrideSensorsWithDB = true;

            imageDatabaseStripControl.SelectedIsMaster = false;
        }

        /// <summary>
        /// Steps forward one entry and runs alignment on it. Outside database mode, or with no
        /// entries, it only beeps.
        /// </summary>
        private async void btn_next_Click(object sender, EventArgs e)
        {
            if (!InDbModeWithEntries()) { SystemSounds.Beep.Play(); return; }

            ClearMasterImageOverride();

            AODatabase db = alignmentObject.aODatabase;
            // A cursor that is not a stored key starts navigation from the entry at index 0.
            DateTime current = db.ImageGroupsByTime.ContainsKey(db.currDateTime) ? db.currDateTime : db.GetEntryByIndex(0);

            DateTime target = db.NextEntry(current);

            // A rejected target is marked Skipped and the strip is re-synced to db.currDateTime,
            // so no run happens for that step.
            if (!alignmentObject.SetSensorDBOverride(target))
            {
                imageDatabaseStripControl.SetGroupStatus(target, ImageDatabaseStripControl.GroupRunStatus.Skipped);
                SystemSounds.Beep.Play();
                _suppressStripSelection = true;
                SyncStripSelectionToDb();
                _suppressStripSelection = false;
                return;
            }

            _suppressStripSelection = true;
            SyncStripSelectionToDb();
            _suppressStripSelection = false;

            await RunForCurrentEntryAsync(CancellationToken.None);
        }

        /// <summary>
        /// The mirror of btn_next_Click, using PreviousEntry with the same fallback and skip
        /// handling.
        /// </summary>
        private async void btn_previous_Click(object sender, EventArgs e)
        {
            if (!InDbModeWithEntries()) { SystemSounds.Beep.Play(); return; }

            ClearMasterImageOverride();

            AODatabase db = alignmentObject.aODatabase;
            DateTime current = db.ImageGroupsByTime.ContainsKey(db.currDateTime) ? db.currDateTime : db.GetEntryByIndex(0);

            DateTime target = db.PreviousEntry(current);

            if (!alignmentObject.SetSensorDBOverride(target))
            {
                imageDatabaseStripControl.SetGroupStatus(target, ImageDatabaseStripControl.GroupRunStatus.Skipped);
                SystemSounds.Beep.Play();
                _suppressStripSelection = true;
                SyncStripSelectionToDb();
                _suppressStripSelection = false;
                return;
            }

            _suppressStripSelection = true;
            SyncStripSelectionToDb();
            _suppressStripSelection = false;

            await RunForCurrentEntryAsync(CancellationToken.None);
        }

        private async void btn_play_Click(object sender, EventArgs e)
        {
            // Guards against a second playback starting. Step buttons stay disabled while playing
            // so single runs are not started from the UI.
            if (_isPlaying) return;

            _isPlaying = true;
            _playCts = new CancellationTokenSource();

            btn_play.Enabled = false;
            btn_pause.Enabled = true;
            btn_next.Enabled = false;
            btn_previous.Enabled = false;

            try
            {
                // Pause cancels _playCts. The resulting OperationCanceledException, from
                // ThrowIfCancellationRequested, WaitAsync or Task.Delay, ends playback normally,
                // and the finally block restores the buttons and releases the token source.
                await RunPlaybackLoopAsync(_playCts.Token);
            }
            catch (OperationCanceledException)
            {
                // Pause requested — normal termination.
            }
            finally
            {
                _isPlaying = false;
                btn_play.Enabled = true;
                btn_pause.Enabled = false;
                btn_next.Enabled = true;
                btn_previous.Enabled = true;
                _playCts.Dispose();
                _playCts = null;
            }
        }

        private void btn_pause_Click(object sender, EventArgs e)
        {
            _playCts?.Cancel();
        }

        /// <summary>
        /// Plays entries in index order, starting at the cursor, and runs alignment on each one.
        /// After every entry it waits the configured interval and marks the entry on the strip.
        /// </summary>
        private async Task RunPlaybackLoopAsync(CancellationToken token)
        {
            ImageDatabaseConfig cfg = alignmentObject.ImageDatabaseConfig;
            AODatabase db = alignmentObject.aODatabase;
            
            if (cfg.Source != AcquisitionSource.ImageDatabase || db?.ImageGroupsByTime == null || db.ImageGroupsByTime.Count == 0) return;

            ClearMasterImageOverride();

            // Snapshot the entry order once, starting from the current cursor.
            if (!db.ImageGroupsByTime.ContainsKey(db.currDateTime))
                db.currDateTime = db.GetEntryByIndex(0);

            // Old statuses are cleared so the strip shows only this playback's results.
            imageDatabaseStripControl.ClearStatuses();

            int count = db.ImageGroupsByTime.Count;
            List<DateTime> order = new(count);
            // The order is captured once. Entries added during playback are not visited until a
            // new playback starts.
            for (int i = 0; i < count; i++) order.Add(db.GetEntryByIndex(i));

            int startIdx = order.IndexOf(db.currDateTime);
            if (startIdx < 0) startIdx = 0;

            do
            {
                for (int offset = 0; offset < count; offset++)
                {
                    token.ThrowIfCancellationRequested();
                    // The modulo wraps around the list. With count 4 and startIdx 2, the visit
                    // order is 2, 3, 0, 1.
                    DateTime ts = order[(startIdx + offset) % count];

                    db.currDateTime = ts;
                    SyncStripSelectionToDb();

                    if (!alignmentObject.SetSensorDBOverride(ts))
                    {
                        imageDatabaseStripControl.SetGroupStatus(ts, ImageDatabaseStripControl.GroupRunStatus.Skipped);

                        // Skipped → still honour the inter-entry interval so playback paces
                        // consistently regardless of how often SetSensorDBOverride rejects.
                        int skipDelayMs = (int)(cfg.PlaybackIntervalSeconds * 1000);
                        if (skipDelayMs > 0) await Task.Delay(skipDelayMs, token);
                        continue;
                    }

                    // Like RunForCurrentEntryAsync, this takes _runLock, so no other run overlaps it.
                    await _runLock.WaitAsync(token);
                    try { await RunCompleteAsync(token); }
                    finally { _runLock.Release(); }

                    ImageDatabaseStripControl.GroupRunStatus status =
                        alignmentObject.AlignmentStatus == AlignmentStatus.Pass
                            ? ImageDatabaseStripControl.GroupRunStatus.Pass
                            : ImageDatabaseStripControl.GroupRunStatus.Fail;

                    // Any AlignmentStatus other than Pass is recorded as Fail.
                    imageDatabaseStripControl.SetGroupStatus(ts, status);

                    int delayMs = (int)(cfg.PlaybackIntervalSeconds * 1000);
                    if (delayMs > 0) await Task.Delay(delayMs, token);
                }

                // Only the first pass starts at the cursor; later passes start at index 0.
                // ContinuousLoop is read after each pass, so turning it off mid-play stops
                // playback at the end of the current pass.
                startIdx = 0;
            }
            while (cfg.ContinuousLoop);
        }

        /// <summary>
        /// Checks for cancellation before CompleteRunAsync starts, so a pause that arrives while
        /// waiting for the lock does not begin another run.
        /// </summary>
        private Task RunCompleteAsync(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            return CompleteRunAsync(token);
        }

        /// <summary>
        /// Runs alignment once under _runLock and records the result against the cursor. A run
        /// started during playback waits until the playback's current run releases the lock.
        /// </summary>
        private async Task RunForCurrentEntryAsync(CancellationToken token)
        {
            AODatabase db = alignmentObject?.aODatabase;
            if (db == null) return;

            await _runLock.WaitAsync(token);
            try
            {
                await RunCompleteAsync(token);

                ImageDatabaseStripControl.GroupRunStatus status =
                    alignmentObject.AlignmentStatus == AlignmentStatus.Pass
                        ? ImageDatabaseStripControl.GroupRunStatus.Pass
                        : ImageDatabaseStripControl.GroupRunStatus.Fail;

                // The status goes to db.currDateTime as it stands after the run finishes.
                imageDatabaseStripControl.SetGroupStatus(db.currDateTime, status);
            }
            finally
            {
                _runLock.Release();
            }
        }

        /// <summary>
        /// Created lazily by SetCurrentDbLabel and added to components, so it is disposed along
        /// with the form's other components.
        /// </summary>
        private ToolTip _currentDbToolTip;   // one for the label, disposed with components

        private void SetCurrentDbLabel(string fullPath)
        {
            lbl_currentDatabase.AutoEllipsis = true;
            // With mnemonics off, an ampersand in a path appears literally instead of becoming an
            // access-key underline.
            lbl_currentDatabase.UseMnemonic = false;
            // Tag holds the untruncated path for the copy menu, because AutoEllipsis can shorten
            // the visible text. The tooltip shows the full path too.
            lbl_currentDatabase.Tag = fullPath;
            lbl_currentDatabase.Text = $"Current Database: {(string.IsNullOrWhiteSpace(fullPath) ? "(none)" : fullPath)}";
            (_currentDbToolTip ??= new ToolTip(components)).SetToolTip(lbl_currentDatabase, fullPath);
        }

        private void copyFullPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string fullPath = lbl_currentDatabase.Tag as string;
            // Clipboard.SetText throws on a null or empty string, so an empty path copies nothing.
            if (!string.IsNullOrEmpty(fullPath))
            {
                Clipboard.SetText(fullPath);
            }
        }

        /// <summary>
        /// After confirmation, each sensor's current 2D result image becomes its master image, and
        /// the strip is rebound to show the new set.
        /// </summary>
        private void saveMasterBtn_Click(object sender, EventArgs e)
        {
            DialogResult answer = MessageBox.Show(Resources.SaveMasterImages, "Override Master Images", MessageBoxButtons.YesNo);
            if (answer == DialogResult.Yes)
            {
                List<BitmapInfo> masterImages = new();
                foreach (SensorComponent sensor in AlignmentObject.Sensors)
                {
                    // Only sensors whose results are 2D and have a bitmap are updated. With three
                    // sensors and two bitmaps, the new master array holds two images, and the
                    // third sensor keeps its old MasterImage but is left out of the array.
                    if (sensor.ComponentResults is ProcessingComponentResults2D results2D && results2D.BitmapInfo != null)
                    {
                        sensor.MasterImage = results2D.BitmapInfo;
                        masterImages.Add(sensor.MasterImage);
                    }
                }
                AlignmentObject.MasterImages = masterImages.ToArray();
                imageDatabaseStripControl.MasterImages = AlignmentObject.MasterImages;
                imageDatabaseStripControl.Rebind();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Detaching the path-changed handler stops the config from holding a reference to this
            // disposed editor.
            if (disposing && alignmentObject != null)
                alignmentObject.ImageDatabaseConfig.DatabasePathChanged -= _configPathChanged;
            base.Dispose(disposing);
        }
    }
}
