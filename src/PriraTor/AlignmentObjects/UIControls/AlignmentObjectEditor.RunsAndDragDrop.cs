/*
 * Drives the editor's three component grids (sensors, operators, detectors) and the image-database
 * strip. It arranges the two split containers when panels collapse, runs the alignment object,
 * copies the results back into the grids and tables, and re-runs automatically when a strip group
 * is picked. It also records run history, sorts status and number columns by value, and lets the
 * user reorder rows within one grid by drag-drop or cut/paste. The drag and cut fields carry state
 * from one mouse or menu event to the next: MouseDown must pick a row before MouseMove can start a
 * drag, and Cut must come before Paste in the same grid. FormClosing sets _isClosing and clears
 * _isUiReady, so async work that finishes late returns before touching controls. Choosing a
 * database file swaps aODatabase, rehooks its path event, rebinds the strip and can start a run on
 * the first entry.
 */
#nullable disable
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.ImageDatabase;
using PriraTor.EVRARIACommon.Events;
using PriraTor.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UIControls
{
    public partial class AlignmentObjectEditor : Form
    {

        /// <summary>
        /// Places splitContainer1's splitter (sensors above the rest) and splitContainer2's
        /// splitter (operators above detectors) from the three minimized flags; a minimized section
        /// is sized to its panel's Height plus buffer.
        /// </summary>
        private void UpdateSplitterDistance()
        {
            // Check if all are visible
            if (isSensorMinimized == false && isOperatorMinimized == false && isDetectorMinimized == false)
            {
                // Every section is expanded, so the space is split into equal thirds.
                SetEqualSplitterDistances(); // Keep all in equal size splitters setup
            }
            // Adjust maximized/minimized splitters based on availability
            else if (this.isSensorMinimized)
            {
                // Sensors are collapsed, so splitContainer1's splitter sits just below the sensor
                // panel and the operator and detector area gets the rest.
                this.splitContainer1.SplitterDistance = this.sensorPanel.Height + this.buffer;

                // Check operators and detectors
                if (this.isOperatorMinimized && !this.isDetectorMinimized)
                {
                    // Operators are minimized, detectors are maximized
                    this.splitContainer2.SplitterDistance = this.operatorPanel.Height + this.buffer;
                }
                else if (!this.isOperatorMinimized && this.isDetectorMinimized)
                {
                    // Operators are maximized, detectors are minimized
                    this.splitContainer2.SplitterDistance = this.splitContainer2.Height - this.detectorPanel.Height - this.buffer;
                }
                else if (!this.isOperatorMinimized && !this.isDetectorMinimized)
                {
                    // Both operators and detectors are maximized
                    this.splitContainer2.SplitterDistance = this.splitContainer2.Height / 2;
                }
                else
                {
                    // Both operators and detectors are minimized
                    this.splitContainer1.SplitterDistance = this.sensorPanel.Height + this.buffer;
                    // Both lower sections are collapsed, so whatever space is left in
                    // splitContainer2 falls to the detector side.
                    this.splitContainer2.SplitterDistance = this.operatorPanel.Height + this.buffer;
                }
            }
            else
            {
                // handle sensor panels
                if (this.isOperatorMinimized && !this.isDetectorMinimized)
                {
                    // Sensors expanded, operators collapsed: operators take their panel height
                    // plus buffer, and sensors take half of what is left. Example: container 600,
                    // operator panel 30, buffer 10 gives 40 for operators and (600 - 40) / 2 = 280
                    // for sensors.
                    this.splitContainer2.SplitterDistance = this.operatorPanel.Height + this.buffer;
                    this.splitContainer1.SplitterDistance = (this.splitContainer1.Height - this.splitContainer2.SplitterDistance) / 2;
                    // Only this branch hides the operator grid, so the grid stays hidden after the
                    // operator section is expanded again.
                    this.operatorsGrid.Visible = false;

                }
                else if (!this.isOperatorMinimized && this.isDetectorMinimized)
                {
                    // Sensors expanded, detectors collapsed: sensors get half of the height left
                    // after the detector strip, e.g. (600 - 30 - 10) / 2 = 280, and the detector
                    // strip is kept at the bottom of splitContainer2.
                    this.splitContainer1.SplitterDistance = (this.splitContainer1.Height - this.detectorPanel.Height - this.buffer) / 2;
                    this.splitContainer2.SplitterDistance = this.splitContainer2.Height - this.detectorPanel.Height - this.buffer;

                }
                else
                {
                    // The case with sensors expanded and both lower sections expanded was handled
                    // by the first branch, so this branch is reached with operators and detectors
                    // both collapsed. Sensors get everything except the two panels and two
                    // buffers, e.g. 600 - 30 - 30 - 20 = 520.
                    this.splitContainer1.SplitterDistance = this.splitContainer1.Height - this.operatorPanel.Height - this.detectorPanel.Height - this.buffer * 2;
                    this.splitContainer2.SplitterDistance = this.operatorPanel.Height + this.buffer;
                }
            }
        }

        /// <summary>
        /// An async void event handler. It refuses to run when the source is the live camera, a
        /// sensor uses the camera, and the capture controller reports no camera connected.
        /// Otherwise it awaits a full run.
        /// </summary>
        private async void runButton_Click(object sender, EventArgs e)
        {
            if (alignmentObject.ImageDatabaseConfig.Source == AcquisitionSource.LiveCamera
                && alignmentObject.HasAnySensorCamera()
                && !Singleton<DataCaptureController>.Instance.IsCameraConnected())
            {
                MessageBox.Show(Resources.CameraIsNotInitialized);
                return;
            }

            await CompleteRunAsync();
        }

        /// <summary>
        /// Disables the Run button for the whole run. The finally block turns it back on after an
        /// exception, after the early return when the form has closed, and after a cancelled token.
        /// The token is checked only once, at the start.
        /// </summary>
        private async Task CompleteRunAsync(CancellationToken token = default)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                runButton.Enabled = false;

                var cfg = alignmentObject?.ImageDatabaseConfig;
                var db = alignmentObject?.aODatabase;

                bool useMaster = alignmentObject.OverrideWithMasterImages;

                bool hasGroups =
                    db != null &&
                    db.ImageGroupsByTime != null &&
                    db.ImageGroupsByTime.Count > 0;

                // When reading from the database while it has no time groups and master images are
                // not forced, each non-null sensor is switched to database override with a null
                // next-bitmap override before the run.
                if (cfg != null
                    && cfg.Source == AcquisitionSource.ImageDatabase
                    && !hasGroups
                    && !useMaster)
                {
                    foreach (var s in alignmentObject.Sensors)
                    {
                        if (s == null)
                            continue;

                        s.DatabaseOverrideEnabled = true;
                        s.SetNextBitmapInfoOverride(null);
                    }
                }

                // The order matters: reset the primary execution, queue every sensor's scan
                // commands, then execute with the decision algorithms turned off.
                alignmentObject.ResetPrimaryExecution();
                alignmentObject.QueueAllSensorScanControllerCommands();
                await alignmentObject.ExecutePrimaryAsync(runDecisionAlgorithms: false);

                // The form may have closed or lost its handle during the await, so it stops here
                // before touching any grid. The button is still re-enabled in finally.
                if (_isClosing || !_isUiReady || this.IsDisposed || !this.IsHandleCreated)
                    return;

                // Each grid row stores its component's Guid in a column, and the row is matched to
                // the component by that Guid. A row with no matching component is left as it is,
                // and the row index tells the update method which row to redraw.
                foreach (DataGridViewRow row in sensorsGrid.Rows)
                {
                    var component = alignmentObject.aOSensors.FirstOrDefault(s => s != null && s.Guid == (Guid)row.Cells[sensorGuid].Value);
                    if (component != null)
                        UpdateSensor(component, row.Index);
                }
                foreach (DataGridViewRow row in operatorsGrid.Rows)
                {
                    var component = alignmentObject.aOOperators.FirstOrDefault(s => s != null && s.Guid == (Guid)row.Cells[operatorGuid].Value);
                    if (component != null)
                        UpdateOperator(component, row.Index);
                }
                foreach (DataGridViewRow row in detectorsGrid.Rows)
                {
                    var component = alignmentObject.Detectors.FirstOrDefault(s => s != null && s.Guid == (Guid)row.Cells[detectorGuid].Value);
                    if (component != null)
                        UpdateDetector(component, row.Index);
                }

                // Once the grids show the new values, the run is added to history and the results
                // table, metrics table and strip are refreshed.
                RecordNewRun();
                UpdateResultsTable(false);
                UpdateMetricsTable();
                RefreshStripIfNewEntryAdded();
            }
            finally
            {
                runButton.Enabled = true;
            }
        }
        /// <summary>
        /// Cancels any pending auto-run first, even when selection handling is suppressed. Because
        /// of this, a burst of quick clicks leads to a run only for the last selection.
        /// </summary>
        private async void ImageStrip_SelectedGroupChanged(object sender, EventArgs e)
        {
            _autoRunCts?.Cancel();

            if (_suppressStripSelection)
                return;

            // Selecting the master entry forces master images and switches the source radio button
            // to the database.
            bool selectedIsMaster = imageDatabaseStripControl.SelectedIsMaster;

            this.AlignmentObject.OverrideWithMasterImages = selectedIsMaster;

            if (selectedIsMaster)
                rb_DB.Checked = true;

            // The master entry uses DateTime.MinValue as its key; any other selection uses the
            // strip's timestamp.
            DateTime? ts = selectedIsMaster ? DateTime.MinValue : imageDatabaseStripControl.SelectedTimestamp;

            var db = alignmentObject?.aODatabase;

            bool doOverrideAOSensors = false;

            if (!selectedIsMaster)
            {
                // A normal group must have a timestamp that exists in ImageGroupsByTime; if not,
                // the handler returns without changing the override flags or running.
                if (!ts.HasValue ||
                    db?.ImageGroupsByTime == null ||
                    !db.ImageGroupsByTime.ContainsKey(ts.Value))
                    return;

                db.currDateTime = ts.Value;
                doOverrideAOSensors = true;

                alignmentObject.LastSelectedDbTimestamp = ts.Value;
            }

            var cfg = alignmentObject.ImageDatabaseConfig;

            // Once this point is reached, exactly one of the two override flags is true: the
            // database flag for a normal group, or the master flag for the master entry.
            cfg.OverrideSensorsWithDB = doOverrideAOSensors;
            cfg.OverrideSensorsWithMasterImages = selectedIsMaster;

            // Automatic runs happen only when the source is the image database.
            bool dbActive =
                cfg.Source == AcquisitionSource.ImageDatabase &&
                (cfg.OverrideSensorsWithDB || cfg.OverrideSensorsWithMasterImages);

            if (!dbActive)
                return;

            // Each selection gets a new token source. The previous one was already cancelled at
            // the top of the handler.
            _autoRunCts = new CancellationTokenSource();
            var token = _autoRunCts.Token;

            try
            {
                // A 150 ms debounce: a new selection within that time cancels this token, and the
                // delay then throws OperationCanceledException, which the catch below ignores.
                await Task.Delay(150, token);
                token.ThrowIfCancellationRequested();

                bool locked = false;
                try
                {
                    // _runLock allows only one strip-driven run at a time, and the wait can be
                    // cancelled. The locked flag makes sure Release is called only when the wait
                    // actually succeeded.
                    await _runLock.WaitAsync(token);
                    locked = true;

                    // When the sensors cannot take this timestamp's images, the group is marked
                    // Skipped and no run takes place. For the master entry, ts here is
                    // DateTime.MinValue.
                    if (!alignmentObject.SetSensorDBOverride(ts!.Value))
                    {
                        imageDatabaseStripControl.SetGroupStatus(
                            ts.Value,
                            ImageDatabaseStripControl.GroupRunStatus.Skipped);
                        return;
                    }

                    // After the run, the group shows Pass only when AlignmentStatus is Pass; any
                    // other status shows Fail.
                    await RunCompleteAsync(token);

                    var status = alignmentObject.AlignmentStatus == AlignmentStatus.Pass
                        ? ImageDatabaseStripControl.GroupRunStatus.Pass
                        : ImageDatabaseStripControl.GroupRunStatus.Fail;

                    imageDatabaseStripControl.SetGroupStatus(ts.Value, status);
                }
                finally
                {
                    if (locked) _runLock.Release();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Cancellation is ignored without any message, but any other exception marks the
                // group Fail and shows the error text.
                imageDatabaseStripControl.SetGroupStatus(ts.Value, ImageDatabaseStripControl.GroupRunStatus.Fail);
                MessageBox.Show(ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Creates PastRuns when it is missing and appends the run. It also appends 1 (pass) or 0
        /// (not pass) to PastRunsResults, so the two lists grow in step. PastRunsResults is not
        /// created here and must already exist.
        /// </summary>
        public void AddNewRunData(RunData newRunData)
        {
            if (this.AlignmentObject.PastRuns == null)
            {
                this.AlignmentObject.PastRuns = new List<RunData>();
            }
            this.AlignmentObject.PastRuns.Add(newRunData);
            // add corresponding results
            int isPass = this.AlignmentObject.AlignmentStatus == AlignmentStatus.Pass ? 1 : 0;
            this.AlignmentObject.PastRunsResults.Add(isPass);
        }
        /// <summary>
        /// A negative DestinationTransform means there is no transform; otherwise it indexes the
        /// configuration's Transforms list. Displacement is the length in the XY plane only, e.g. X
        /// = 3, Y = 4 gives 5, with Z ignored. ExecutionTimeMs is formatted with three decimals
        /// using the current culture, e.g. 12.3456 becomes "12.346".
        /// </summary>
        public void RecordNewRun()
        {
            BindableTransform destinationTransform = this.AlignmentObject.DestinationTransform < 0 ? null : Singleton<DataInterface.DataInterface>.Instance.Configuration.Transforms[this.AlignmentObject.DestinationTransform];
            // No run is recorded without a destination transform.
            if (destinationTransform != null)
            {
                Pose currentPose = HelperClasses.HelperMethods.CalculatePose(destinationTransform.Value);
                RunData newRunData = new RunData()
                {
                    RunId = Guid.NewGuid().ToString(),
                    X = currentPose.X,
                    Y = currentPose.Y,
                    Z = currentPose.Z,
                    RX = currentPose.RX,
                    RY = currentPose.RY,
                    RZ = currentPose.RZ,
                    Displacement = Math.Sqrt(currentPose.X * currentPose.X + currentPose.Y * currentPose.Y),
                    ExecutionTime = this.AlignmentObject.ExecutionTimeMs.ToString("0.000")
                };
                AddNewRunData(newRunData);
            }
        }
        /// <summary>
        /// All three grids send their comparisons to the same SortByValue logic.
        /// </summary>
        private void SensorsGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            SortByValue(e);
        }
        private void OperatorsGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            SortByValue(e);
        }
        private void DetectorsGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            SortByValue(e);
        }

        /// <summary>
        /// Status columns hold images, which ColorHelper compares. Time and metric columns are
        /// parsed as double, so "10" sorts after "9" instead of before it as plain text would.
        /// Columns not listed here leave Handled false, and the grid falls back to its default
        /// comparison.
        /// </summary>
        private void SortByValue(DataGridViewSortCompareEventArgs e)
        {
            if (e.Column == statusColumn1 || e.Column == statusColumn2 || e.Column == statusColumn3)
            {
                Image img1 = (Image)e.CellValue1;
                Image img2 = (Image)e.CellValue2;
                e.SortResult = ColorHelper.SortByColor(img1, img2);
                e.Handled = true;
            }
            else if (e.Column == timeColumn1 || e.Column == timeColumn2 || e.Column == timeColumn3 || e.Column == metricColumn3)
            {
                // set to double and compare afterwards; an empty cell sorts first
                double val1 = e.CellValue1 == null ? double.MinValue : double.Parse(e.CellValue1.ToString());
                double val2 = e.CellValue2 == null ? double.MinValue : double.Parse(e.CellValue2.ToString());
                e.SortResult = val1.CompareTo(val2);
                e.Handled = true;
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Runs only when the click is on a cell, not on a header or empty area. The clicked row's
        /// Guid is looked up among the sensors, and nothing more happens when no sensor matches.
        /// </summary>
        private void sensorsGrid_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            DataGridView.HitTestInfo hitTest = dataGridView.HitTest(e.X, e.Y);
            if (hitTest.RowIndex >= 0 && hitTest.ColumnIndex >= 0)
            {
                AlignmentComponent component = this.AlignmentObject.aOSensors.Where(s => s.Guid == (Guid)sensorsGrid.Rows[hitTest.RowIndex].Cells[sensorGuid].Value).FirstOrDefault();
                if (component != null)
                    OnMouseDown(dataGridView, e, component);
            }
        }
        /// <summary>
        /// Same as the sensor handler, but looks the component up among the operators.
        /// </summary>
        private void operatorsGrid_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            DataGridView.HitTestInfo hitTest = dataGridView.HitTest(e.X, e.Y);
            if (hitTest.RowIndex >= 0 && hitTest.ColumnIndex >= 0)
            {
                AlignmentComponent component = this.AlignmentObject.aOOperators.Where(s => s.Guid == (Guid)operatorsGrid.Rows[hitTest.RowIndex].Cells[operatorGuid].Value).FirstOrDefault();
                if (component != null)
                    OnMouseDown(dataGridView, e, component);
            }
        }
        /// <summary>
        /// Same as the sensor handler, but looks the component up among the detectors.
        /// </summary>
        private void detectorsGrid_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            DataGridView.HitTestInfo hitTest = dataGridView.HitTest(e.X, e.Y);
            if (hitTest.RowIndex >= 0 && hitTest.ColumnIndex >= 0)
            {
                AlignmentComponent component = this.alignmentObject.Detectors.Where(s => s.Guid == (Guid)detectorsGrid.Rows[hitTest.RowIndex].Cells[detectorGuid].Value).FirstOrDefault();
                if (component != null)
                    OnMouseDown(dataGridView, e, component);
            }
        }
        /// <summary>
        /// A right-click selects the row under the cursor and opens the context menu. Paste is
        /// enabled only when a cut is pending from this same grid. Any other button records the row
        /// index and the row as the drag candidate and passes the click on to UpdateOnCellClick.
        /// </summary>
        private void OnMouseDown(DataGridView grid, MouseEventArgs e, AlignmentComponent component)
        {
            DataGridView.HitTestInfo hitTest = grid.HitTest(e.X, e.Y);

            // Check if the hit location is a header
            if (hitTest.Type == DataGridViewHitTestType.ColumnHeader)
            {
                // Exit the method if the hit location is a header
                draggedRow = null;
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                if (hitTest.RowIndex != -1)
                {
                    grid.Rows[hitTest.RowIndex].Selected = true;
                }
                else
                {
                    grid.ClearSelection();
                }
                contextMenuStrip1.Visible = true;
                contextMenuStrip1.Show(grid, e.Location);

                if (cutSourceGrid == null || grid != cutSourceGrid)
                {
                    pasteMenuItem.Enabled = false;
                }
                else
                {
                    pasteMenuItem.Enabled = true;
                }
            }
            else
            {
                // rowIndexFromMouseDown is set even when it is -1. OnDragDrop reads it later as
                // the row to remove.
                rowIndexFromMouseDown = hitTest.RowIndex;
                if (rowIndexFromMouseDown != -1)
                {
                    draggedRow = grid.Rows[rowIndexFromMouseDown];
                    UpdateOnCellClick(grid, e, component);
                }
            }
        }
        private void sensorsGrid_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender as DataGridView, e);
        }
        private void operatorsGrid_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender as DataGridView, e);
        }
        private void detectorsGrid_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender as DataGridView, e);
        }
        /// <summary>
        /// Starts a drag only while the left button is held and MouseDown has stored a candidate
        /// row. Moving over a column header clears the candidate, so a drag cannot start from
        /// there.
        /// </summary>
        private void OnMouseMove(DataGridView grid, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hitTest = grid.HitTest(e.X, e.Y);

            // Check if the hit location is a header
            if (hitTest.Type == DataGridViewHitTestType.ColumnHeader)
            {
                // Exit the method if the hit location is a header
                draggedRow = null;
                return;
            }

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && draggedRow != null)
            {
                // DoDragDrop runs a modal loop and returns only when the drop finishes or is
                // cancelled. The DragOver and DragDrop handlers run during this call.
                grid.DoDragDrop(draggedRow, DragDropEffects.Move);
            }
        }
        private void sensorsGrid_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(sender as DataGridView, e);
        }

        private void operatorsGrid_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(sender as DataGridView, e);
        }

        private void detectorsGrid_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(sender as DataGridView, e);
        }
        /// <summary>
        /// Ignores drops whose dragged row belongs to a different grid, so rows never move between
        /// grids. The original row is removed first, so targets below it shift up one place.
        /// Example with A B C D E: dragging B (1) onto E (4) gives A C D B E; dragging E (4) onto B
        /// (1) gives A E B C D. Dropping where there is no row appends the row at the end.
        /// </summary>
        private void OnDragDrop(DataGridView grid, DragEventArgs e)
        {
            if (draggedRow == null || draggedRow.DataGridView != grid)
                return;

            // The drag event gives screen coordinates, so they are converted to grid coordinates
            // before the hit test.
            Point p = grid.PointToClient(new Point(e.X, e.Y));
            rowIndexOfItemUnderMouseToDrop = grid.HitTest(p.X, p.Y).RowIndex;

            if (e.Data.GetDataPresent(typeof(DataGridViewRow)) && rowIndexOfItemUnderMouseToDrop != rowIndexFromMouseDown)
            {
                DataGridViewRow rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                grid.Rows.RemoveAt(rowIndexFromMouseDown);

                // Calculate new index only if the target is in the main list
                rowIndexOfItemUnderMouseToDrop = (rowIndexOfItemUnderMouseToDrop == -1)
                    ? grid.Rows.Count // Insert at the end if dropped outside
                    : ((rowIndexOfItemUnderMouseToDrop > rowIndexFromMouseDown)
                        ? rowIndexOfItemUnderMouseToDrop - 1
                        : rowIndexOfItemUnderMouseToDrop);

                grid.Rows.Insert(rowIndexOfItemUnderMouseToDrop, rowToMove);
            }

            // Auto-scroll is stopped whether or not a row moved. draggedRow is not cleared here.
            scrollManager.StopScrolling(grid); // Stop scrolling after drag and drop
        }
        private void sensorsGrid_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(sender as DataGridView, e);
        }
        private void operatorsGrid_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(sender as DataGridView, e);
        }
        private void detectorsGrid_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(sender as DataGridView, e);
        }
        /// <summary>
        /// Within 20 px of the top or bottom edge the grid auto-scrolls up (-1) or down (+1);
        /// anywhere else scrolling stops. The effect is always Move, even over a different grid,
        /// where OnDragDrop then does nothing.
        /// </summary>
        private void OnDragOver(DataGridView grid, DragEventArgs e)
        {
            Point clientPoint = grid.PointToClient(new Point(e.X, e.Y));

            // Determine scroll direction and intensity
            int scrollZoneHeight = 20; // Height of the band at each edge that scrolls the grid
            if (clientPoint.Y < scrollZoneHeight) // Near top
            {
                scrollManager.StartScrolling(grid, -1);
            }
            else if (clientPoint.Y > grid.Height - scrollZoneHeight) // Near bottom
            {
                scrollManager.StartScrolling(grid, 1);
            }
            else
            {
                scrollManager.StopScrolling(grid); // Stop scrolling if not near edges
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Remembers the first selected row, its index and its grid, and marks it with a green
        /// selection colour. The row stays where it is until Paste.
        /// </summary>
        private void cutMenuItem_Click(object sender, EventArgs e)
        {
            DataGridView dataGridView = contextMenuStrip1.SourceControl as DataGridView;
            if (dataGridView != null && dataGridView.SelectedRows.Count > 0)
            {
                cutRowIndex = dataGridView.SelectedRows[0].Index;
                cutSourceGrid = dataGridView;
                cutRow = dataGridView.Rows[cutRowIndex];
                dataGridView.Rows[cutRowIndex].DefaultCellStyle.SelectionBackColor = Color.Green;
            }

        }

        /// <summary>
        /// Pastes only into the grid the row was cut from. The target is the first selected cell's
        /// row, or Rows.Count - 1 when that cell is on the new-row line or nothing is selected. The
        /// cut row is removed first, and a target after it moves up by one. Example with 5 rows:
        /// cut 1, select 3, and it is inserted at 2, just before the old row 3. Cut 1, select 4,
        /// and the adjusted target 3 reaches Count - 1, so the row is appended instead.
        /// </summary>
        private void pasteMenuItem_Click(object sender, EventArgs e)
        {
            if (cutRow == null || cutSourceGrid == null)
                return;

            DataGridView targetGrid = contextMenuStrip1.SourceControl as DataGridView;
            if (targetGrid != null && cutSourceGrid == targetGrid)
            {
                // Determine the target index where we will paste
                int targetIndex = targetGrid.SelectedCells.Count > 0 && targetGrid.SelectedCells[0].RowIndex != targetGrid.NewRowIndex
                    ? targetGrid.SelectedCells[0].RowIndex
                    : targetGrid.Rows.Count - 1;

                // Check if source and target are the same and cutRowIndex is valid
                if (cutSourceGrid == targetGrid && cutRowIndex < cutSourceGrid.Rows.Count)
                {
                    cutSourceGrid.Rows.RemoveAt(cutRowIndex);

                    // Adjust the targetIndex after row removal if necessary
                    if (targetIndex > cutRowIndex)
                    {
                        targetIndex--;
                    }
                }

                // Insert or add the row to the target grid based on the adjusted targetIndex
                if (targetIndex >= targetGrid.Rows.Count - 1)
                {
                    targetGrid.Rows.Add(cutRow);
                }
                else
                {
                    targetGrid.Rows.Insert(targetIndex, cutRow);
                }

                // Reset cut variables
                cutRow = null;
                // Clearing the cut state disables Paste the next time the context menu opens.
                cutRowIndex = -1;
                cutSourceGrid = null;
            }
        }
        /// <summary>
        /// This handler may be raised off the UI thread, so after the guard checks the update is
        /// posted with BeginInvoke. The lambda checks _isClosing again because the form may start
        /// closing between the post and the run. An InvalidOperationException from BeginInvoke, for
        /// example when the window handle is gone, is ignored.
        /// </summary>
        private void AlignmentObject_ExecutionCompleted(AlignmentObject executedObject)
        {
            if (_isClosing || !_isUiReady || this.IsDisposed || !this.IsHandleCreated || !HasUsableColumns(resultsGrid))
            {
                return;
            }
            Action updateAction = () =>
            {
                // Stop processing if we are closing
                if (_isClosing || !HasUsableColumns(resultsGrid))
                {
                    return;
                }


                UpdateResultsTable(false);
            };
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(updateAction);
                }
                catch (InvalidOperationException)
                {

                }
            }
            else
            {
                updateAction();
            }

        }
        /// <summary>
        /// The flags are set first so that in-flight async continuations stop before touching
        /// controls. Then the pending tokens are cancelled, the strip, execution and database-path
        /// handlers are detached, and execution is cancelled. Last, the edited notification
        /// carrying the object's name is fired asynchronously.
        /// </summary>
        private void AlignmentObjectEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            _isClosing = true;
            _isUiReady = false;
            _playCts?.Cancel();
            _autoRunCts?.Cancel();
            imageDatabaseStripControl.SelectedGroupChanged -= ImageStrip_SelectedGroupChanged;
            alignmentObject.CancelExecution();
            alignmentObject.UpdateComponentAvailableToJob();
            alignmentObject.ExecutionCompleted -= AlignmentObject_ExecutionCompleted;
            if (_subscribedDb != null)
                _subscribedDb.DatabasePathChanged -= AODatabase_DatabasePathChanged;
            EventHelper.AsyncFire(DataInterface.DataInterface.alignmentObjectEdited, alignmentObject.Name);
        }
        /// <summary>
        /// Any resize throws away the collapsed or expanded layout and goes back to equal thirds.
        /// </summary>
        private void AlignmentObjectEditor_Resize(object sender, EventArgs e)
        {
            // Give each panel a third of the available space
            SetEqualSplitterDistances();
        }
        /// <summary>
        /// The two splitter widths are taken from panel3's height and the rest is divided by three
        /// with integer division, e.g. 612 - 4 - 4 = 604 gives 201. Both splitters then get that
        /// same distance.
        /// </summary>
        private void SetEqualSplitterDistances()
        {
            int availableSpace = panel3.Height;

            // Assuming splitContainer1 and splitContainer2 have the same splitter width (usually 4 pixels)
            int sc1SplitterWidth = splitContainer1.SplitterWidth;
            int sc2SplitterWidth = splitContainer2.SplitterWidth;

            // Subtract splitter widths from available space
            int equalPanelHeight = (availableSpace - sc1SplitterWidth - sc2SplitterWidth) / 3;

            // Set splitter distances
            splitContainer1.SplitterDistance = equalPanelHeight;
            splitContainer2.SplitterDistance = equalPanelHeight;
        }

        /// <summary>
        /// The default folder is ImageDatabases under the accessible folder, created if it is
        /// missing. If creating it fails, only a message is shown and the dialog still opens. A
        /// LiteDB log file, or the file already in use, is rejected without any change. The new
        /// database is loaded before the old one is disposed, so a load failure keeps the current
        /// one.
        /// </summary>
        private void btnChooseImageDatabase_Click(object sender, EventArgs e)
        {
            string scanPackHome = HelperMethods.GetAccessibleFolder();
            string defaultDir = scanPackHome + @"\ImageDatabases";
            try
            {
                if (!Directory.Exists(defaultDir))
                {
                    Directory.CreateDirectory(defaultDir);
                }
            }
            catch
            {
                MessageBox.Show(Resources.DirectoryDoesNotExist + ": " + defaultDir);
            }
            using (var dlg = new OpenFileDialog
            {
                Filter = "EVRARIA Image Database Files|*.db",
                InitialDirectory = defaultDir,
                RestoreDirectory = true,
                DefaultExt = "db",
                AddExtension = true,
                CheckFileExists = true,
                Title = "Select Image Database"
            })
            {
                dlg.FileName = string.Empty;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string newPath = dlg.FileName;

                if (HelperMethods.IsLiteDbLogPath(newPath))
                    return;

                var current = alignmentObject?.aODatabase;
                if (current != null && HelperMethods.PathsEqual(current.DbFilePath, newPath))
                    return;

                AODatabase newDb;
                try
                {
                    newDb = new AODatabase(newPath, false);
                    newDb.Load();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.FailedToLoadDatabase + "\n" + ex.Message);
                    return;
                }

                alignmentObject.aODatabase?.Dispose();
                alignmentObject.aODatabase = newDb;
                alignmentObject.ImageDatabasePath = newPath;

                // From here on the new database is installed. It stays assigned even if the
                // configuration below then reports a failed load.
                HookDatabaseEvents();

                var cfg = alignmentObject.ImageDatabaseConfig;
                var loadOutcome = cfg.OnDatabaseLoaded(alignmentObject.aODatabase, alignmentObject.ClearAllDBOverrides);

                if (!loadOutcome.Success)
                {
                    MessageBox.Show(Resources.FailedToLoadDatabase);
                    return;
                }

                if (cfg.Source == AcquisitionSource.ImageDatabase)
                {
                    // If the database source cannot be applied, the radio buttons flip back to
                    // Live. _suppressSourceChanged is held true during the flip and is reset in
                    // finally even if setting a button throws.
                    var applyResult = cfg.ApplyAcquisitionSource(
                        AcquisitionSource.ImageDatabase,
                        alignmentObject.aODatabase,
                        trySetSensorDbOverride: () => alignmentObject.SetSensorDBOverride(),
                        clearAllDBOverrides: alignmentObject.ClearAllDBOverrides);

                    if (!applyResult.Success)
                    {
                        _suppressSourceChanged = true;
                        try { rb_Live.Checked = true; rb_DB.Checked = false; }
                        finally { _suppressSourceChanged = false; }
                    }
                }

                InitializeImageStrip();
                InitSourceToggleFromConfig();
                SetCurrentDbLabel(newPath);

                try
                {
                    var db = alignmentObject.aODatabase;

                    // When the database has groups and is the active source, its first entry is
                    // selected and the strip is synced to it. The sensors' override is then set
                    // for that entry, and the group is marked Skipped if they cannot take it.
                    if (db != null && db.ImageGroupsByTime != null &&
                        db.ImageGroupsByTime.Count > 0 &&
                        alignmentObject.ImageDatabaseConfig.Source == AcquisitionSource.ImageDatabase)
                    {
                        var first = db.GetEntryByIndex(0);
                        db.currDateTime = first;

                        SyncStripSelectionToDb();

                        if (!alignmentObject.SetSensorDBOverride(first))
                        {
                            imageDatabaseStripControl.SetGroupStatus(first,
                                ImageDatabaseStripControl.GroupRunStatus.Skipped);
                        }
                        else
                        {
                            // The run is started without awaiting it, so the surrounding catch
                            // only sees errors thrown before its first await.
                            _ = RunForCurrentEntryAsync(CancellationToken.None);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The handler is removed from the previously subscribed database first, so a database is
        /// never subscribed twice. When aODatabase is null, _subscribedDb becomes null, and the
        /// label and strip keep their old binding.
        /// </summary>
        private void HookDatabaseEvents()
        {
            if (alignmentObject == null)
                return;

            if (_subscribedDb != null)
                _subscribedDb.DatabasePathChanged -= AODatabase_DatabasePathChanged;

            _subscribedDb = alignmentObject.aODatabase;

            if (_subscribedDb != null)
            {
                _subscribedDb.DatabasePathChanged += AODatabase_DatabasePathChanged;

                SetCurrentDbLabel(_subscribedDb.DbFilePath);
                imageDatabaseStripControl.Database = _subscribedDb;
                imageDatabaseStripControl.Rebind();
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, so once the handle exists the work is posted with
        /// BeginInvoke. The strip is rebound to the object's current aODatabase, not to whichever
        /// database raised the event.
        /// </summary>
        private void AODatabase_DatabasePathChanged(string newPath)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    SetCurrentDbLabel(newPath);
                    imageDatabaseStripControl.Database = alignmentObject?.aODatabase;
                    imageDatabaseStripControl.Rebind();
                }));
                return;
            }

            SetCurrentDbLabel(newPath);
            imageDatabaseStripControl.Database = alignmentObject?.aODatabase;
            imageDatabaseStripControl.Rebind();
        }
    }
}
