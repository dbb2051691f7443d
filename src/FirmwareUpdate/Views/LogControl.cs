/*
 * Shows the entries of a ViewModelLogControl in a single-column list view and keeps it in step as
 * entries are added. SetDataContext moves the LogEntryAdded subscription to the new view model and
 * refills the list from its queue. Each new entry is then appended through InvokeAction, and the
 * oldest rows are trimmed to MaximumDisplayableLogEntries. The context menu either clears both the
 * list and the view model's entries or saves them to a file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FirmwareUpdate.ViewModels;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities.Interfaces;
using FirmwareUpdateUtilities.Extensions;
using FirmwareUpdate.EventArguments;

namespace FirmwareUpdate.Views
{
    public partial class LogControl : UserControl
    {
        public ViewModelLogControl DataContext { get; set; }
        public ILoggingWindow LoggingWindow { get; set; }

        public LogControl()
        {
            InitializeComponent();
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clearing the view model as well keeps the entries from coming back the next time
            // SetDataContext refills the list.
            listViewLogs.Items.Clear();
            DataContext.ClearLogEntries();
        }

        private void LogsWindow_Load(object sender, EventArgs e)
        {            
        }

        private void LogsWindow_TextChanged(object sender, EventArgs e)
        {
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataContext.SaveToFile();
        }

        private void Subscribe(ViewModelLogControl dataContext, bool subscribe = true)
        {
            if (dataContext != null)
            {
                if (subscribe)
                {
                    dataContext.LogEntryAdded += DataContext_LogEntryAdded;
                }
                else
                {
                    dataContext.LogEntryAdded -= DataContext_LogEntryAdded;
                }
            }
        }

        void DataContext_LogEntryAdded(object sender, EventArgsLogEntryAdded e)
        {
            AddListViewItem(e.LogEntry);
        }

        public void SetDataContext(ViewModelLogControl dataContext)
        {
            // Unsubscribing the old context first keeps its entries out of this list, and passing
            // the same context again leaves one handler, not two.
            Subscribe(DataContext, false);
            DataContext = dataContext;
            Subscribe(DataContext);
            if (DataContext != null)
            {
                this.InvokeAction(() =>
                {
                    listViewLogs.Items.Clear();
                    AddListViewItems(DataContext.LogEntries);
                });
            }
        }

        /// <summary>
        /// A bulk refill does not trim to MaximumDisplayableLogEntries; only AddListViewItem does.
        /// </summary>
        private void AddListViewItems(Queue<ViewModelLogEntry> logEntries)
        {
            ListViewItem lastItem = null;

            listViewLogs.BeginUpdate();

            foreach (var item in logEntries)
            {
                lastItem = new LogControlListViewItem(item, DataContext?.LoggingWindowsConfigurationSet?.ConfigurationFirmwareStatusWindow);
                listViewLogs.Items.Add(lastItem);
            }

            if (listViewLogs.Columns.Count > 0)
            {
                // A width of -1 sizes the column to its longest item.
                listViewLogs.Columns[0].Width = -1;
            }
            if (lastItem != null)
            {
                lastItem.EnsureVisible();
            }

            listViewLogs.EndUpdate();
        }

        private void AddListViewItem(ViewModelLogEntry logEntry)
        {
            this.InvokeAction(() =>
            {
                // BeginUpdate and EndUpdate bracket the add, resize and trim, so the list redraws
                // once.
                listViewLogs.BeginUpdate();

                ListViewItem listViewItem = new LogControlListViewItem(logEntry, DataContext?.LoggingWindowsConfigurationSet?.ConfigurationFirmwareStatusWindow);
                listViewLogs.Items.Add(listViewItem);

                if (listViewLogs.Columns.Count > 0)
                {
                    listViewLogs.Columns[0].Width = -1;
                }

                listViewItem.EnsureVisible();

                // Trims from the front, so with a limit of 500 a 501st entry removes the oldest
                // row.
                while (listViewLogs.Items.Count > DataContext.MaximumDisplayableLogEntries)
                {
                    listViewLogs.Items[0].Remove();
                }

                listViewLogs.EndUpdate();
            });
        }
    }
}
