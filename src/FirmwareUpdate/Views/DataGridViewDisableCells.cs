/*
 * Grid cells that gray out and lock themselves when their data says they should not be used. The
 * button cell reads its own value, a ViewModelDisableButtonCell, and draws the enabled or disabled
 * label itself. The combo box and checkbox cells look up the row's bound ViewModelFirmwareRecord
 * in Paint, set the live cell's ReadOnly flag from it, and gray the cell out. The abstract
 * checkbox cell leaves the column-specific rule to IsThisColumnEnabled in its subclasses. Because
 * this happens in Paint, a cell's locked state is brought up to date each time the cell is
 * repainted.
 */
using FirmwareUpdate.ViewModels;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareUpdate.Views
{
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                ViewModelDisableButtonCell buttonCell = value as ViewModelDisableButtonCell;

                if(buttonCell != null)
                {
                    if (!buttonCell.IsEnabled)
                    {
                        // The style passed in is changed in place, so the gray background reaches
                        // the base painter called next.
                        cellStyle.BackColor = Color.LightGray;
                    }

                    // Pass the modified paintParts to the base class, excluding the content foreground
                    base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

                    var textBrush = new SolidBrush(cellStyle.ForeColor);

                    // The base has drawn everything except the content foreground, so the label is
                    // drawn here, 2 pixels in from the cell's top-left corner.
                    g.DrawString(buttonCell.IsEnabled == true ? buttonCell.ButtonText : buttonCell.ButtonTextDisabled, cellStyle.Font, textBrush, cellBounds.X + 2, cellBounds.Y + 2);
                    textBrush.Dispose();
                }
                else
                {
                    // Pass the modified paintParts to the base class, excluding the content foreground
                    base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
                }




            }
            catch (Exception)
            {
                // Any exception while painting is swallowed, leaving the cell partly drawn instead
                // of stopping the grid's paint.
                ;
            }
        }

    }

    public class DataGridViewDisableComboBoxCell : DataGridViewComboBoxCell
    {
        public DataGridViewDisableComboBoxCell()
        {
        }


        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            ;
            DataGridView dataGridView = OwningColumn?.DataGridView;

            // A row index at or past the row count, or a row not bound to a
            // ViewModelFirmwareRecord, gives a null record.
            ViewModelFirmwareRecord record = dataGridView.Rows != null && rowIndex < dataGridView.Rows.Count ? dataGridView.Rows[rowIndex]?.DataBoundItem as ViewModelFirmwareRecord : null;
            int colIndex = OwningColumn.Index;


            // With no record the combo is disabled; otherwise it needs the record's combo flag
            // set, the row not disabled, and the record not a scanner emulator.
            bool isEnabled = record != null ? record.IsAvailableVersionsComboBoxEnabled && !record.IsRowDisabled && !record.IsScannerEmulator : false;

            if (rowIndex >= 0 && colIndex >= 0)
            {
                // ReadOnly is set on the grid's cell in that row, so disabling blocks editing as
                // well as changing the look.
                dataGridView.Rows[rowIndex].Cells[this.ColumnIndex].ReadOnly = !isEnabled;
            }

            if (!isEnabled)
            {
                // Both background and text become light gray for disabled cells.
                cellStyle.BackColor = Color.LightGray;
                cellStyle.ForeColor = Color.LightGray;
            }

            // Pass the modified paintParts to the base class, excluding the content foreground when disabled
            DataGridViewPaintParts passingParts = isEnabled ? DataGridViewPaintParts.All : ~DataGridViewPaintParts.ContentForeground;
            // When disabled, only ContentForeground is removed from paintParts, so background and
            // borders are drawn but the selected value is not; when enabled, paintParts pass
            // unchanged.
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & passingParts);
        }

    }

    public class DataGridViewDisableCheckBoxCellIsSelectedForUpgrade : DataGridViewDisableCheckBoxCell
    {
        public DataGridViewDisableCheckBoxCellIsSelectedForUpgrade()
        {
            ValueType = typeof(bool);
        }

        protected override bool IsThisColumnEnabled(ViewModelFirmwareRecord row)
        {
            // A row with no bound record reports this column as disabled.
            if (row == null)
            {
                return false;
            }
            else
            {
                return row.IsUpgradeCheckBoxEnabled && !row.IsScannerEmulator;
            }
        }
    }

    public class DataGridViewDisableCheckBoxCellIsEngineeringEnabled : DataGridViewDisableCheckBoxCell
    {
        public DataGridViewDisableCheckBoxCellIsEngineeringEnabled()
        {
            ValueType = typeof(bool);
        }

        protected override bool IsThisColumnEnabled(ViewModelFirmwareRecord row)
        {
            // A row with no bound record reports this column as disabled.
            if (row == null)
            {
                return false;
            }
            else
            {
                return row.IsEngineeringVersionSelectedCheckBoxEnabled && !row.IsScannerEmulator;
            }
        }
    }

    public abstract class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        /// <summary>
        /// Paint calls this with the row's record, or null when there is none, and combines the
        /// answer with the row-disabled and emulator checks.
        /// </summary>
        protected abstract bool IsThisColumnEnabled(ViewModelFirmwareRecord row);

        public DataGridViewDisableCheckBoxCell()
        {
            ValueType = typeof(bool);
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            ;
            DataGridView dataGridView = OwningColumn?.DataGridView;

            ViewModelFirmwareRecord record = dataGridView.Rows != null && rowIndex < dataGridView.Rows.Count ? dataGridView.Rows[rowIndex]?.DataBoundItem as ViewModelFirmwareRecord : null;
            int colIndex = OwningColumn.Index;


            bool isThisScannerEmulator = record?.IsScannerEmulator ??  false;
            // Example: column rule true, IsRowDisabled false and not an emulator gives true; if
            // any one of them fails, the result is false.
            bool isEnabled = IsThisColumnEnabled(record)  && record?.IsRowDisabled != true && !isThisScannerEmulator;

            if (rowIndex >= 0 && colIndex >= 0)
            {
                dataGridView.Rows[rowIndex].Cells[this.ColumnIndex].ReadOnly = !isEnabled;
            }

            if (!isEnabled)
            {
                cellStyle.BackColor = Color.LightGray;
                cellStyle.ForeColor = Color.LightGray;
            }

            // Pass the modified paintParts to the base class, excluding the content foreground when disabled
            DataGridViewPaintParts passingParts = isEnabled ? DataGridViewPaintParts.All : ~DataGridViewPaintParts.ContentForeground;
            // A disabled checkbox keeps its background and border but loses its check glyph, so a
            // stored true value is not shown.
            base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & passingParts);
        }
    }
}
