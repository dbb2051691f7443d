/*
 * Event payload handing one log entry view model to handlers; the entry can only be set through
 * the constructor.
 */
using System;
using FirmwareUpdate.ViewModels.LogEntries;

namespace FirmwareUpdate.EventArguments
{
    public class EventArgsLogEntryAdded : EventArgs
    {
        public ViewModelLogEntry LogEntry { get; private set; }

        public EventArgsLogEntryAdded(ViewModelLogEntry logEntry)
        {
            LogEntry = logEntry;
        }
    }
}
