/*
 * Grid column types whose only work is to install a chosen cell as the column template, so every
 * row the DataGridView adds gets a clone of that cell. The two checkbox columns share one base
 * column and differ only in the cell they install.
 */
namespace FirmwareUpdate.Views
{
    using System.Net.Http;
    using System.Windows.Forms;

    internal class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            // Cells already in rows keep their type if the template changes later, so it is set
            // here before any rows exist.
            this.CellTemplate = new DataGridViewDisableButtonCell();
        }
    }

    public class DataGridViewDisableComboBoxColumn : DataGridViewComboBoxColumn
    {
        public DataGridViewDisableComboBoxColumn()
        {
            this.CellTemplate = new DataGridViewDisableComboBoxCell();
        }
    }

    public class DataGridViewDisableCheckBoxColumnIsSelectedForUpgrade : DataGridViewDisableCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumnIsSelectedForUpgrade()
        {
            // The base constructor runs first, so this replaces any template it set.
            this.CellTemplate = new DataGridViewDisableCheckBoxCellIsSelectedForUpgrade();
        }
    }

    public class DataGridViewDisableCheckBoxColumnIsEngineeringEnabled : DataGridViewDisableCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumnIsEngineeringEnabled()
        {
            this.CellTemplate = new DataGridViewDisableCheckBoxCellIsEngineeringEnabled();
        }
    }
}
