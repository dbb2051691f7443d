/*
 * List row for one log entry, colored by its message type and showing the text DisplayString
 * builds with the window configuration, which LogControl passes as null when none is set.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities.Extensions;
using FirmwareUpdateUtilities;

namespace FirmwareUpdate.Views
{
    public class LogControlListViewItem : ListViewItem
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public LogControlListViewItem(ViewModelLogEntry logEntry, LoggingWindowConfiguration loggingWindowConfiguration)
        {
            ForeColor = logEntry.MessageType.TranslateToColor();
            Text = logEntry.DisplayString(loggingWindowConfiguration);
        }
    }
}
