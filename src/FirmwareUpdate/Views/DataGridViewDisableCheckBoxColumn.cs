using FirmwareUpdate.ViewModels;
using System.Windows.Forms;


namespace FirmwareUpdate.Views

{
    // basically a container for the "Cell Template"
    public abstract class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        /// <summary>
        /// Adds no behaviour to DataGridViewCheckBoxColumn; greying and locking are done by the
        /// cell classes.
        /// </summary>
        public DataGridViewDisableCheckBoxColumn()
            : base()
        {
        }

    }
}
