/*
 * Shows one alignment object's latest pose and its run history in three grids: the last result,
 * every past run, and min, max, average and standard deviation per axis over those runs. On load,
 * the destination transform (when its index is not negative) is turned into a pose for the top
 * grid, and then the past-runs and analysis tables are rebuilt from AlignmentObject.PastRuns.
 * Favorite statistics live in AlignmentObject.FavoriteMetrics under keys such as "Min(label)".
 * Cells whose key is present are shaded gray, and the right-click menu adds or removes the current
 * cell's key. AlignmentObject must be set before the form loads; when it is null, Load fills
 * nothing.
 */
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using PriraTor.AlignmentObjects.DataInterface;


namespace PriraTor.AlignmentObjects.UIControls
{
    public partial class MetricDetailsWindow : Form
    {
        /// <summary>
        /// Read once by Load to fill the grids; the favorite and clear handlers later read it
        /// directly.
        /// </summary>
        public AlignmentObject AlignmentObject { get; set; }

        public MetricDetailsWindow()
        {
            InitializeComponent();
        }

        private void MetricDetailsWindow_Load(object sender, EventArgs e)
        {
            if (AlignmentObject != null)
            {
                BindableTransform transform = null;

                // A negative index means there is no destination transform, and the last-result
                // grid then stays empty.
                if (AlignmentObject.DestinationTransform >= 0)
                {
                    transform = Singleton<DataInterface.DataInterface>.Instance.Configuration.Transforms[AlignmentObject.DestinationTransform];
                }

                if (transform != null)
                {
                    // Values go in the designer's column order X, Y, Z, RX, RY, RZ, time, with
                    // three decimals; RX and RY are filled even though those columns are hidden.
                    Pose pose = HelperMethods.CalculatePose(transform.Value);

                    // Clearing first keeps the last-result grid at exactly one row.
                    resultsGrid.Rows.Clear();
                    resultsGrid.Rows.Add(
                        pose.X.ToString("0.000"),
                        pose.Y.ToString("0.000"),
                        pose.Z.ToString("0.000"),
                        pose.RX.ToString("0.000"),
                        pose.RY.ToString("0.000"),
                        pose.RZ.ToString("0.000"),
                        AlignmentObject.ExecutionTimeMs.ToString("0.000")
                    );
                }

                UpdatePastRunsTable();
                UpdateAnalysisTable();
            }
        }


        private void UpdatePastRunsTable()
        {
            // Initialize PastRuns if null
            if (AlignmentObject.PastRuns == null)
            {
                // Creating the list here leaves PastRuns non-null for the analysis table and the
                // clear handler.
                AlignmentObject.PastRuns = new List<RunData>();
            }

            if (AlignmentObject.PastRuns.Count == 0)
            {
                // Returning before the Clear leaves the table untouched, which is empty when the
                // form has just loaded.
                return;
            }

            // Clear rows
            pastRunsTable.Rows.Clear();

            // Runs are numbered from 0 in list order and stored as ints, so the Run column keeps
            // numeric values.
            int counter = 0;
            foreach (var result in AlignmentObject.PastRuns)
            {
                pastRunsTable.Rows.Add(
                    counter,
                    result.X.ToString("0.000"),
                    result.Y.ToString("0.000"),
                    result.Z.ToString("0.000"),
                    result.RX.ToString("0.000"),
                    result.RY.ToString("0.000"),
                    result.RZ.ToString("0.000"),
                    result.Displacement.ToString("0.000"),
                    result.ExecutionTime
                );
                counter++;
            }

            // Clearing the selection stops the first row from showing as selected when the window
            // opens.
            pastRunsTable.ClearSelection();
        }

        private void UpdateAnalysisTable()
        {
            analysisTable.Rows.Clear();

            var runs = AlignmentObject.PastRuns;
            if (runs == null || runs.Count == 0) return;

            // Each axis yields a label and a selector; the selector projects one value from every
            // run, and the four statistics of those values fill one row.
            foreach (var axis in MetricAnalysisHelper.GetAxes())
            {
                var (label, selector) = axis;
                var values = MetricAnalysisHelper.GetValues(runs, selector);

                int rowIndex = analysisTable.Rows.Add(
                    label,
                    MetricAnalysisHelper.Min(values).ToString("0.000"),
                    MetricAnalysisHelper.Max(values).ToString("0.000"),
                    MetricAnalysisHelper.Avg(values).ToString("0.000"),
                    MetricAnalysisHelper.StdDev(values).ToString("0.000")
                );

                var row = analysisTable.Rows[rowIndex];
                // These keys must match the ones the menu handlers build from the column header
                // text ("Min", "Max", "Avg", "StdDev") and the row's first cell; changing a header
                // breaks the match.
                HighlightIfFavorite(row.Cells[1], $"Min({label})");
                HighlightIfFavorite(row.Cells[2], $"Max({label})");
                HighlightIfFavorite(row.Cells[3], $"Avg({label})");
                HighlightIfFavorite(row.Cells[4], $"StdDev({label})");
            }

            analysisTable.ClearSelection();
        }



        // Helper for cleaner code
        private void HighlightIfFavorite(DataGridViewCell cell, string metricKey)
        {
            // Only the presence of the key counts; the stored value is not read here.
            if (AlignmentObject.FavoriteMetrics != null && AlignmentObject.FavoriteMetrics.ContainsKey(metricKey))
            {
                cell.Style.BackColor = Color.Gray;
            }
        }

        private void addToFavoriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (analysisTable.CurrentCell != null)
            {
                var currentRow = analysisTable.Rows[analysisTable.CurrentCell.RowIndex];
                // For example, the Avg cell in a row labeled L gives the key "Avg(L)"; the stored
                // value is that cell's formatted text at the moment it is added.
                var metricKey = $"{analysisTable.Columns[analysisTable.CurrentCell.ColumnIndex].HeaderText}({currentRow.Cells[0].Value})";
                // Adding a key that is already present does nothing.
                if (!AlignmentObject.FavoriteMetrics.Keys.Contains(metricKey))
                {
                    AlignmentObject.FavoriteMetrics.Add(metricKey, currentRow.Cells[analysisTable.CurrentCell.ColumnIndex].Value.ToString());
                    // SelectionBackColor is set as well so the gray also shows while the cell is
                    // selected.
                    analysisTable.CurrentCell.Style.BackColor = Color.Gray;
                    analysisTable.CurrentCell.Style.SelectionBackColor = Color.Gray;
                }
            }
        }

        private void removeFavoriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (analysisTable.CurrentCell != null)
            {
                var currentRow = analysisTable.Rows[analysisTable.CurrentCell.RowIndex];
                var metricKey = $"{analysisTable.Columns[analysisTable.CurrentCell.ColumnIndex].HeaderText}({currentRow.Cells[0].Value})";
                if (AlignmentObject.FavoriteMetrics.Keys.Contains(metricKey))
                {
                    AlignmentObject.FavoriteMetrics.Remove(metricKey);
                    analysisTable.CurrentCell.Style.BackColor = Color.White;
                    // An empty SelectionBackColor lets the cell fall back to the grid's normal
                    // selection color.
                    analysisTable.CurrentCell.Style.SelectionBackColor = Color.Empty;
                }
            }
        }

        private void analysisTable_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only set selection for right-clicks (doesn't affect left-click selection normally)
            if (e.Button == MouseButtons.Right && e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // Moving the current cell on a right-click makes the context menu act on the cell
                // under the pointer instead of the last left-clicked one.
                analysisTable.CurrentCell = analysisTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            }
        }

        private void clearPastRunsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only a Yes answer clears anything. Both run lists and both tables are emptied, but
            // the last-result grid keeps its row.
            if (MessageBox.Show(
            Resources.ClearPastResults,
            "Clear Results",
            MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                AlignmentObject.PastRuns.Clear();
                AlignmentObject.PastRunsResults.Clear();

                pastRunsTable.Rows.Clear();
                analysisTable.Rows.Clear();
            }
        }

        private void PastRunsTable_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            SortByValue(e);
        }

        /// <summary>
        /// The columns after Run hold numbers as formatted text; they are compared as numbers, so
        /// 10 sorts after 9 rather than between 1 and 2, and -1.000 before 0.500. Run keeps the
        /// grid's default comparison of its whole numbers.
        /// </summary>
        private void SortByValue(DataGridViewSortCompareEventArgs e)
        {
            if (e.Column != runColumn)
            {
                // The cells hold text written with "0.000" in the current culture, and Parse reads
                // it in that same culture, so the text maps back to the same number.
                double val1 = double.Parse(e.CellValue1.ToString());
                double val2 = double.Parse(e.CellValue2.ToString());
                e.SortResult = val1.CompareTo(val2);
                e.Handled = true;
            }
        }

        private void exportToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        { 
            
        }
    }
}
