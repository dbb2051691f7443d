/*
 * Keeps the editor's sensor, operator and detector grids in step with the alignment object's
 * components, and shows how those components feed each other. Add, copy, edit and delete actions
 * change the alignment object, often after a modal component editor. They then write a matching
 * row into the right grid and finish with ReloadAllGrids. When a grid's selection changes, the
 * component is found through the Guid cell of the current row. Every grid's colours and markers
 * are wiped, then input components and output users are walked recursively to colour rows and set
 * arrow markers in the first column. Collapse buttons toggle a grid's visibility and its flag
 * field, then recompute the splitter layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.EVRARIACommon.Factories;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.UIControls
{
    public partial class AlignmentObjectEditor : Form
    {
        /// <summary>
        /// Opens the component editor modally, and only for a component whose parent is this
        /// alignment object; any other component is ignored. If the editor hands back a component
        /// with a different Guid, the old one is deleted without a prompt and the new one is
        /// inserted at the same row index, in both the grid and the alignment object. Otherwise the
        /// existing row is refreshed in place. Both paths end with a reload of all grids.
        /// </summary>
        private void UpdateComponent(DataGridView grid, AlignmentComponent component, int rowIndex)
        {
            if (ComponentIsInSameAO(component))
            {
                AlignmentComponentEditorForm acEditor = new AlignmentComponentEditorForm(component, alignmentObject, this);
                acEditor.ShowDialog();
                // The Guid comparison decides between replacing the component and updating it in
                // place.
                if (component.Guid != acEditor.AlignmentComponent.Guid)
                {
                    // Passing false skips the confirmation box; DeleteComponent also removes the
                    // old row, reloads the grids and clears the selection before the new row goes
                    // in.
                    DeleteComponent(grid, rowIndex, component, false);
                    component = acEditor.AlignmentComponent;
                    if (grid == sensorsGrid)
                    {
                        // Values fill cells in column order: marker, status icon, name, Guid, tool
                        // description, execution time; the operator and detector rows add an
                        // input-names column after the description.
                        grid.Rows.Insert(rowIndex, blankMarker, GetComponentStatusIcon(component.AlignmentComponentStatus), component.Name,
                            component.Guid, DescriptionLocalizedML.GetLocalizedDescription(component.Tool),
                            component.ComponentResults?.ComponentExecutionTimeMs);

                        // Inserting at rowIndex in the alignment object as well keeps the
                        // component list order matching the grid row order.
                        alignmentObject.InsertComponent(rowIndex, component as SensorComponent);
                    }
                    else if (grid == operatorsGrid)
                    {
                        grid.Rows.Insert(rowIndex, blankMarker, GetComponentStatusIcon(component.AlignmentComponentStatus), component.Name,
                            component.Guid, DescriptionLocalizedML.GetLocalizedDescription(component.Tool),
                            string.Join(",", component.InputComponents.Select(ip => ip?.Name).ToList()), component.ComponentResults?.ComponentExecutionTimeMs);

                        alignmentObject.InsertComponent(rowIndex, component as OperatorComponent);
                    }
                    else if (grid == detectorsGrid)
                    {
                        // Detector rows need detector-specific results; when ComponentResults is
                        // not DetectorComponentResults, the pose and metric cells get null.
                        var detectorComponent = component as DetectorComponent;
                        grid.Rows.Insert(rowIndex, blankMarker, GetComponentStatusIcon(detectorComponent.AlignmentComponentStatus), detectorComponent.Name,
                            detectorComponent.Guid, DescriptionLocalizedML.GetLocalizedDescription(detectorComponent.Tool),
                            string.Join(",", detectorComponent.InputComponents.Select(ip => ip?.Name).ToList()),
                            "A",
                            (detectorComponent.ComponentResults as DetectorComponentResults)?.ResultPoseToString(),
                            detectorComponent.ComponentResults?.ComponentExecutionTimeMs,
                            (detectorComponent.ComponentResults as DetectorComponentResults)?.CalculatedMetric.ToString("0.###"));

                        alignmentObject.InsertComponent(rowIndex, detectorComponent);
                    }
                    // Selecting the row comes before ClearSelection, which turns every row of
                    // every grid white and blanks its marker, so the selection colour is set on
                    // this row after that wipe.
                    grid.Rows[rowIndex].Selected = true;
                    ClearSelection();
                    grid.Rows[rowIndex].DefaultCellStyle.SelectionBackColor = selectionColor;
                }
                else
                {
                    // Same Guid: the row is refreshed from the component returned by the editor,
                    // not from the one passed in.
                    component = acEditor.AlignmentComponent;
                    if (grid == sensorsGrid)
                    {
                        UpdateSensor(component as SensorComponent, rowIndex);
                    }
                    else if (grid == operatorsGrid)
                    {
                        UpdateOperator(component as OperatorComponent, rowIndex);
                    }
                    else if (grid == detectorsGrid)
                    {
                        UpdateDetector(component as DetectorComponent, rowIndex);
                    }
                }
                // The editor is disposed only after its component has been read.
                acEditor.Dispose();

                ReloadAllGrids();
            }
        }

        /// <summary>
        /// Only the status and time cells are always rewritten. A name change also reloads the
        /// operators grid, because operator rows show their inputs' names, and then restores the
        /// selection and highlights on this row.
        /// </summary>
        private void UpdateSensor(SensorComponent sensor, int rowIndex)
        {
            DataGridViewRow row = sensorsGrid.Rows[rowIndex];
            if (row.Cells[sensorName].Value.ToString() != sensor.Name)
            {
                row.Cells[sensorName].Value = sensor.Name;
                LoadOperatorsGrid();
                ResetSelection(sensorsGrid, sensor, rowIndex);
            }
            row.Cells[sensorStatus].Value = GetComponentStatusIcon(sensor.AlignmentComponentStatus);
            row.Cells[sensorTime].Value = sensor.ComponentResults?.ComponentExecutionTimeMs;
        }

        /// <summary>
        /// A name change reloads the detectors grid, since detector rows list operator names as
        /// inputs; the status, input list and time cells are always rewritten.
        /// </summary>
        private void UpdateOperator(OperatorComponent op, int rowIndex)
        {
            DataGridViewRow row = operatorsGrid.Rows[rowIndex];
            if (row.Cells[operatorName].Value.ToString() != op.Name)
            {
                row.Cells[operatorName].Value = op.Name;
                LoadDetectorsGrid();
                ResetSelection(operatorsGrid, op, rowIndex);
            }

            row.Cells[operatorStatus].Value = GetComponentStatusIcon(op.AlignmentComponentStatus);
            row.Cells[operatorInput].Value = string.Join(",", op.InputComponents.Select(ip => ip?.Name).ToList());
            row.Cells[operatorTime].Value = op.ComponentResults?.ComponentExecutionTimeMs;
        }

        /// <summary>
        /// No other grid is reloaded here, so every detector cell is simply overwritten from the
        /// component.
        /// </summary>
        private void UpdateDetector(DetectorComponent detector, int rowIndex)
        {
            DataGridViewRow row = detectorsGrid.Rows[rowIndex];
            row.Cells[detectorStatus].Value = GetComponentStatusIcon(detector.AlignmentComponentStatus);
            row.Cells[detectorName].Value = detector.Name;
            row.Cells[detectorInput].Value = string.Join(",", detector.InputComponents.Select(ip => ip?.Name).ToList());
            // The "0.###" format keeps at most three decimals and drops trailing zeros, so 0.12345
            // shows as "0.123" and 2 as "2".
            row.Cells[detectorMetric].Value = (detector.ComponentResults as DetectorComponentResults)?.CalculatedMetric.ToString("0.###");
            row.Cells[detectorResult].Value = (detector.ComponentResults as DetectorComponentResults)?.ResultPoseToString();
            row.Cells[detectorTime].Value = detector.ComponentResults?.ComponentExecutionTimeMs;
        }

        /// <summary>
        /// Wipes all highlights, colours and scrolls to the given row, then re-highlights its
        /// dependencies. The highlighting must come after ClearSelection, or the wipe would erase
        /// it.
        /// </summary>
        private void ResetSelection(DataGridView grid, AlignmentComponent component, int rowIndex)
        {
            grid.Rows[rowIndex].Selected = true;
            ClearSelection();
            grid.Rows[rowIndex].DefaultCellStyle.SelectionBackColor = selectionColor;
            grid.FirstDisplayedScrollingRowIndex = rowIndex;
            HighlightDependentRows(component);
        }

        /// <summary>
        /// The alignment object makes the duplicate and its parent is set to this alignment object;
        /// a row for it is appended at the end of the grid, then all grids reload.
        /// </summary>
        private void CopyComponent(DataGridView grid, AlignmentComponent component, int rowIndex)
        {
            if (ComponentIsInSameAO(component))
            {
                AlignmentComponent duplicate = alignmentObject.DuplicateComponent(component);
                duplicate.Parent = alignmentObject;
                if (grid == sensorsGrid)
                {
                    grid.Rows.Add(blankMarker, GetComponentStatusIcon(duplicate.AlignmentComponentStatus), duplicate.Name,
                        duplicate.Guid, DescriptionLocalizedML.GetLocalizedDescription(duplicate.Tool),
                         duplicate.ComponentResults?.ComponentExecutionTimeMs);
                }
                else if (grid == operatorsGrid)
                {
                    operatorsGrid.Rows.Add(blankMarker, GetComponentStatusIcon(duplicate.AlignmentComponentStatus), duplicate.Name,
                        duplicate.Guid, DescriptionLocalizedML.GetLocalizedDescription(duplicate.Tool),
                        string.Join(",", duplicate.InputComponents.Select(ip => ip?.Name).ToList()), duplicate.ComponentResults?.ComponentExecutionTimeMs);
                }
                else if (grid == detectorsGrid)
                {
                    detectorsGrid.Rows.Add(blankMarker,
                        GetComponentStatusIcon(duplicate.AlignmentComponentStatus), duplicate.Name,
                        duplicate.Guid, DescriptionLocalizedML.GetLocalizedDescription(duplicate.Tool),
                        string.Join(",", duplicate.InputComponents.Select(ip => ip?.Name).ToList()),
                        "A",
                        (duplicate.ComponentResults as DetectorComponentResults)?.ResultPoseToString(),
                        duplicate.ComponentResults?.ComponentExecutionTimeMs,
                        (duplicate.ComponentResults as DetectorComponentResults)?.CalculatedMetric.ToString("0.###"));
                }
                ReloadAllGrids();
            }
        }

        /// <summary>
        /// With showDialog true the component is removed only if the user answers Yes; with false
        /// it is removed at once. It leaves the alignment object before its row is taken out at
        /// rowIndex.
        /// </summary>
        private void DeleteComponent(DataGridView grid, int rowIndex, AlignmentComponent component, bool showDialog = true)
        {
            if (ComponentIsInSameAO(component))
            {
                if ((showDialog && MessageBox.Show(string.Format(Resources.DeleteComponentMessage, component.Name), "Delete " + component.ComponentType,
                             MessageBoxButtons.YesNo) == DialogResult.Yes) || !showDialog)
                {
                    alignmentObject.DeleteComponent(component);
                    if (grid == sensorsGrid)
                    {
                        grid.Rows.RemoveAt(rowIndex);
                    }
                    else if (grid == operatorsGrid)
                    {
                        grid.Rows.RemoveAt(rowIndex);
                    }
                    else if (grid == detectorsGrid)
                    {
                        grid.Rows.RemoveAt(rowIndex);
                    }
                    ReloadAllGrids();
                }

                // This runs even when the user answers No, so any highlights are cleared in either
                // case.
                ClearSelection();
            }
        }

        /// <summary>
        /// True only when the component's parent has the same Guid as the edited alignment object;
        /// edit, copy and delete do nothing otherwise.
        /// </summary>
        internal bool ComponentIsInSameAO(AlignmentComponent component)
        {
            if (component.Parent.Guid == AlignmentObject.Guid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a click in the detail column opens the metric details window.
        /// </summary>
        private void MetricsGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (metricsGrid.Columns[e.ColumnIndex].Name == detailColumn)
            {
                MetricDetailsWindow detailsWindow = new MetricDetailsWindow()
                {
                    AlignmentObject = this.AlignmentObject
                };
                // The FormClosed handler refreshes the metrics table before the modal ShowDialog
                // returns; the window is then disposed.
                detailsWindow.FormClosed += MetricWindow_FormClosed;
                detailsWindow.ShowDialog(this);
                detailsWindow.Dispose();
            }
        }

        private void MetricWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            UpdateMetricsTable();
        }

        /// <summary>
        /// Each grid's handler passes its own component list and Guid column name to the shared
        /// routine.
        /// </summary>
        private void SensorsGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateGridOnSelectionChanged(sensorsGrid, alignmentObject.aOSensors, sensorGuid);
        }

        private void OperatorsGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateGridOnSelectionChanged(operatorsGrid, alignmentObject.aOOperators, operatorGuid);
        }

        private void DetectorsGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateGridOnSelectionChanged(detectorsGrid, alignmentObject.Detectors, detectorGuid);
        }

        /// <summary>
        /// guidColumn is the name of the Guid column. The component is found by that cell's Guid,
        /// so the cell must hold a Guid.
        /// </summary>
        private void UpdateGridOnSelectionChanged<T>(DataGridView grid, IReadOnlyList<T> list, string guidColumn)
            where T : AlignmentComponent
        {
            // Does nothing when no row is selected. The highlighting itself is keyed to CurrentRow
            // rather than to the first selected row.
            if (grid.SelectedRows.Count > 0 && grid.SelectedRows[0] != null)
            {
                ClearSelection();
                grid.CurrentRow.DefaultCellStyle.SelectionBackColor = selectionColor;
                // The "as Guid?" cast turns a non-Guid cell into null, which matches no component;
                // null list entries are skipped and the first Guid match is used.
                AlignmentComponent selectedComponent = list.Where(s => (s != null) && (s.Guid == grid.CurrentRow.Cells[guidColumn].Value as Guid?)).FirstOrDefault();
                if (selectedComponent != null)
                {
                    HighlightDependentRows(selectedComponent);
                }
            }
        }

        /// <summary>
        /// Turns every row in allGrids white and puts the blank marker in column 0, removing all
        /// input and output highlights and arrows.
        /// </summary>
        private void ClearSelection()
        {
            foreach (DataGridView grid in allGrids)
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    row.DefaultCellStyle.BackColor = Color.White;
                    row.DefaultCellStyle.SelectionBackColor = Color.White;
                    row.Cells[0].Value = blankMarker;
                }
            }
        }

        private void HighlightDependentRows(AlignmentComponent ac)
        {
            //highlight everything that is used by this component as an input
            HighlightInputRows(ac);
            //highlight everything that uses this component as an input
            HighlightOutputRows(ac);
        }

        /// <summary>
        /// Walks upstream: each input is coloured in the grid for its type, then its own inputs are
        /// visited, so the whole chain shows. For example, selecting detector D fed by operator O,
        /// which is fed by sensor S, highlights O and then S. A null component or input list ends
        /// that branch.
        /// </summary>
        private void HighlightInputRows(AlignmentComponent ac)
        {
            //highlight everything that is used by this component as an input
            if (ac?.InputComponents != null)
            {
                foreach (AlignmentComponent input in ac.InputComponents)
                {
                    if (input is SensorComponent)
                    {
                        HighlightRows(sensorsGrid, input, sensorGuid);
                    }
                    else if (input is OperatorComponent)
                    {
                        HighlightRows(operatorsGrid, input, operatorGuid);
                    }
                    else if (input is DetectorComponent)
                    {
                        HighlightRows(detectorsGrid, input, detectorGuid);
                    }
                    HighlightInputRows(input);
                }
            }
        }

        /// <summary>
        /// Walks downstream through components that use this one's output. Only operator and
        /// detector users are coloured here, each with the output colour, and the walk then
        /// continues through their own users.
        /// </summary>
        private void HighlightOutputRows(AlignmentComponent ac)
        {
            if (ac.OutputUsers != null)
            {
                foreach (AlignmentComponent user in ac.OutputUsers)
                {
                    if (user is OperatorComponent)
                    {
                        HighlightRows(operatorsGrid, user, operatorGuid, true);
                    }
                    else if (user is DetectorComponent)
                    {
                        HighlightRows(detectorsGrid, user, detectorGuid, true);
                    }
                    HighlightOutputRows(user);
                }
            }
        }

        /// <summary>
        /// Scans every row and compares the Guid cell; the unboxing cast requires a non-null cell
        /// to hold a Guid. Output rows get outputsColor and a left arrow, input rows inputsColor
        /// and a right arrow. A visible grid is scrolled to each match in turn, so it ends at the
        /// last one found.
        /// </summary>
        private void HighlightRows(DataGridView grid, AlignmentComponent ac, string guidColumn, bool output = false)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Cells[guidColumn].Value != null && (Guid)row.Cells[guidColumn].Value == ac.Guid)
                {
                    grid.Rows[row.Index].DefaultCellStyle.SelectionBackColor = output ? outputsColor : inputsColor;
                    grid.Rows[row.Index].DefaultCellStyle.BackColor = output ? outputsColor : inputsColor;
                    if (grid.Visible)
                    {
                        grid.FirstDisplayedScrollingRowIndex = row.Index;
                    }
                    grid.Rows[row.Index].Cells[0].Value = output ? Resources.arrow_left : Resources.arrow_right;
                }
            }
        }

        /// <summary>
        /// A single style object is built and shared by all four grids, for both normal and
        /// selected cells.
        /// </summary>
        private void SetDefaultStyle()
        {
            DataGridViewCellStyle defaultStyle = new DataGridViewCellStyle();
            defaultStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultStyle.BackColor = SystemColors.Window;
            defaultStyle.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultStyle.ForeColor = Color.Black;
            defaultStyle.SelectionBackColor = Color.White;
            defaultStyle.SelectionForeColor = Color.Black;
            defaultStyle.WrapMode = DataGridViewTriState.False;

            sensorsGrid.DefaultCellStyle = defaultStyle;
            operatorsGrid.DefaultCellStyle = defaultStyle;
            detectorsGrid.DefaultCellStyle = defaultStyle;
            metricsGrid.DefaultCellStyle = defaultStyle;
        }

        /// <summary>
        /// A new sensor starts as a camera sensor, is named by the alignment object, then goes
        /// through the editor in AddComponent.
        /// </summary>
        private void addSensorBtn_Click(object sender, EventArgs e)
        {
            SensorComponent component = (SensorComponent)Factory.Construct<AlignmentComponentTools>(AlignmentComponentTools.SensorCamera, AlignmentComponentTypes.Sensor.ToString());
            component.Name = alignmentObject.GetNameForComponent(component);
            AddComponent(sensorsGrid, component);
        }

        private void addOperatorBtn_Click(object sender, EventArgs e)
        {
            OperatorComponent component = (OperatorComponent)Factory.Construct<AlignmentComponentTools>(AlignmentComponentTools.OperatorSubtract, AlignmentComponentTypes.Operator.ToString());
            component.Name = alignmentObject.GetNameForComponent(component);
            AddComponent(operatorsGrid, component);
        }

        private void addDetectorBtn_Click(object sender, EventArgs e)
        {
            // The factory can return null for this detector tool; the user is then told and
            // nothing is added.
            DetectorComponent component = (DetectorComponent)Factory.Construct<AlignmentComponentTools>(AlignmentComponentTools.DetectorCognexPatMax, AlignmentComponentTypes.Detector.ToString());

            if (component == null)
            {
                MessageBox.Show(Resources.CognexNotInstalledCouldNotCreateDetector, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            component.Name = alignmentObject.GetNameForComponent(component);
            AddComponent(detectorsGrid, component);
        }

        /// <summary>
        /// The parent is set before the editor opens, so the editor works with a component owned by
        /// this alignment object. The component read back from the editor is the one added to the
        /// alignment object and appended as a new row, before all grids reload.
        /// </summary>
        private void AddComponent(DataGridView grid, AlignmentComponent component)
        {
            component.Parent = alignmentObject;
            AlignmentComponentEditorForm acEditor = new AlignmentComponentEditorForm(component, alignmentObject, this);
            acEditor.ShowDialog();
            component = acEditor.AlignmentComponent;
            acEditor.Dispose();
            if (grid == sensorsGrid)
            {
                alignmentObject.AddComponent(component as SensorComponent);
                grid.Rows.Add(blankMarker, GetComponentStatusIcon(component.AlignmentComponentStatus), component.Name,
                        component.Guid, DescriptionLocalizedML.GetLocalizedDescription(component.Tool),
                        component.ComponentResults?.ComponentExecutionTimeMs);
            }
            else if (grid == operatorsGrid)
            {
                alignmentObject.AddComponent(component);
                grid.Rows.Add(blankMarker, GetComponentStatusIcon(component.AlignmentComponentStatus), component.Name,
                        component.Guid, DescriptionLocalizedML.GetLocalizedDescription(component.Tool),
                        string.Join(",", component.InputComponents.Select(ip => ip?.Name).ToList()), component.ComponentResults?.ComponentExecutionTimeMs);
            }
            else if (grid == detectorsGrid)
            {
                var detectorComponent = component as DetectorComponent;
                alignmentObject.AddComponent(detectorComponent);
                grid.Rows.Add(blankMarker, GetComponentStatusIcon(detectorComponent.AlignmentComponentStatus), detectorComponent.Name,
                        detectorComponent.Guid, DescriptionLocalizedML.GetLocalizedDescription(detectorComponent.Tool),
                        string.Join(",", detectorComponent.InputComponents.Select(ip => ip?.Name).ToList()),
                        "A",
                        (detectorComponent.ComponentResults as DetectorComponentResults)?.ResultPoseToString(),
                        detectorComponent.ComponentResults?.ComponentExecutionTimeMs,
                        (detectorComponent.ComponentResults as DetectorComponentResults)?.CalculatedMetric.ToString("0.###"));
            }
            ReloadAllGrids();
        }

        /// <summary>
        /// Hides or shows the sensors grid, flips its flag and sets a chevron-down image while
        /// hidden and chevron-up while shown; UpdateSplitterDistance then recomputes the layout.
        /// </summary>
        private void collapseSensorGridBtn_Click(object sender, EventArgs e)
        {
            if (!isSensorMinimized)
            {
                sensorsGrid.Visible = false;
                isSensorMinimized = true;
                collapseSensorGridBtn.Image = Resources.chevrons_down;
            }
            else
            {
                sensorsGrid.Visible = true;
                isSensorMinimized = false;
                collapseSensorGridBtn.Image = Resources.chevrons_up;
            }
            UpdateSplitterDistance();
        }

        /// <summary>
        /// Same toggle for the operators grid, with its own flag and button image.
        /// </summary>
        private void collapseOperatorGridBtn_Click(object sender, EventArgs e)
        {

            if (!isOperatorMinimized)
            {
                operatorsGrid.Visible = false;
                isOperatorMinimized = true;
                collapseOperatorGridBtn.Image = Resources.chevrons_down;
            }
            else
            {
                operatorsGrid.Visible = true;
                isOperatorMinimized = false;
                collapseOperatorGridBtn.Image = Resources.chevrons_up;
            }
            UpdateSplitterDistance();
        }

        /// <summary>
        /// Same toggle for the detectors grid, followed by the same layout update.
        /// </summary>
        private void collapseDetectorGridBtn_Click(object sender, EventArgs e)
        {
            if (!isDetectorMinimized)
            {
                isDetectorMinimized = true;
                detectorsGrid.Visible = false;
                collapseDetectorGridBtn.Image = Resources.chevrons_down;
            }
            else
            {
                detectorsGrid.Visible = true;
                isDetectorMinimized = false;
                collapseDetectorGridBtn.Image = Resources.chevrons_up;
            }
            UpdateSplitterDistance();
        }
    }
}
