/*
 * Image column that installs a progress cell as its template, cloned for each new row.
 */
namespace FirmwareUpdate.Views
{
    using System.Windows.Forms;

    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        public DataGridViewProgressColumn()
        {
            this.CellTemplate = new DataGridViewProgressCell();
        }
    }
}
