using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FirmwareUpdate.EventArguments;
using FirmwareUpdate.Resources;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// A controller record's log: keeps the latest entries and tells the log control of each new one.
    /// </summary>
    public class ViewModelLogControl
    {
        private ViewModelFirmwareRecord owner;

        public ViewModelLogControl(ViewModelFirmwareRecord owner)
        {
            this.owner = owner;
            LogEntries = new Queue<ViewModelLogEntry>();
            MaximumDisplayableLogEntries = 1000;
        }

        /// <summary>
        /// Raised on the thread that logs.
        /// </summary>
        public event EventHandler<EventArgsLogEntryAdded> LogEntryAdded;

        public Queue<ViewModelLogEntry> LogEntries { get; private set; }

        public int MaximumDisplayableLogEntries { get; private set; }

        public LoggingWindowsConfigurationSet LoggingWindowsConfigurationSet => owner.LoggingWindowsConfigurationSet;

        public void Error(string message)
        {
            LogMsg(new ViewModelLogEntryFatal(owner, message));
        }

        public void Error(string format, params object[] args)
        {
            LogMsg(new ViewModelLogEntryFatal(owner, format, args));
        }

        public void LogMsg(string msg, EventsMsgType msgType)
        {
            LogMsg(new ViewModelLogEntry(owner, msg, msgType));
        }

        /// <summary>
        /// Keeps at most MaximumDisplayableLogEntries, dropping the oldest.
        /// </summary>
        public void LogMsg(ViewModelLogEntry logEntry)
        {
            lock (LogEntries)
            {
                LogEntries.Enqueue(logEntry);
                while (LogEntries.Count > MaximumDisplayableLogEntries)
                {
                    LogEntries.Dequeue();
                }
            }
            LogEntryAdded?.Invoke(this, new EventArgsLogEntryAdded(logEntry));
        }

        public void ClearLogEntries()
        {
            lock (LogEntries)
            {
                LogEntries.Clear();
            }
        }

        /// <summary>
        /// Writes the entries, each with its time and controller name, to a file named for the time
        /// in the controller's folder under SPK_DATA_DIR (beside its upgrade scratch folder), and
        /// logs where they went or why not.
        /// </summary>
        public void SaveToFile()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("SPK_DATA_DIR") ?? string.Empty, owner.Name);
            try
            {
                Directory.CreateDirectory(folder);
                var configuration = new LoggingWindowConfiguration(true, true);
                string[] lines;
                lock (LogEntries)
                {
                    lines = LogEntries.Select(x => x.DisplayString(configuration)).ToArray();
                }
                File.WriteAllLines(Path.Combine(folder, string.Format("{0:yyyyMMdd-HHmmss}.log", DateTime.Now)), lines);
                LogMsg(string.Format(ResourceSharedControls.LogsSavedToFile, folder), EventsMsgType.Info);
            }
            catch (Exception)
            {
                LogMsg(string.Format(ResourceSharedControls.LogsSavedToFileException, folder), EventsMsgType.Warning);
            }
        }
    }
}
