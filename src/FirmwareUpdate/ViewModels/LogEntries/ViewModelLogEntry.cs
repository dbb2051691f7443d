using System;
using System.Text;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Interfaces;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels.LogEntries
{
    /// <summary>
    /// One log line: its time, its kind, its text and the controller it comes from.
    /// </summary>
    public class ViewModelLogEntry
    {
        public ViewModelLogEntry(ILoggingWindow source, string text, EventsMsgType messageType)
        {
            TimeStamp = DateTime.Now;
            ControllerName = (source as ViewModelFirmwareRecord)?.Name;
            Text = text;
            MessageType = messageType;
        }

        /// <summary>
        /// The text is the format filled with the arguments; without arguments the format is the
        /// text as it stands.
        /// </summary>
        protected ViewModelLogEntry(ILoggingWindow source, EventsMsgType messageType, string format, object[] args)
            : this(source, args.Length > 0 ? string.Format(format, args) : format, messageType)
        {
        }

        public DateTime TimeStamp { get; private set; }
        public string ControllerName { get; private set; }
        public string Text { get; private set; }
        public EventsMsgType MessageType { get; private set; }

        /// <summary>
        /// The text, led by the time and the controller name where the configuration asks for them.
        /// </summary>
        public string DisplayString(LoggingWindowConfiguration configuration)
        {
            StringBuilder sb = new StringBuilder();
            if (configuration?.IsDisplayTimeStamp == true)
            {
                sb.Append(TimeStamp.ToString("HH:mm:ss")).Append(' ');
            }
            if (configuration?.IsDisplayControllerName == true && !string.IsNullOrEmpty(ControllerName))
            {
                sb.Append(ControllerName).Append(": ");
            }
            return sb.Append(Text).ToString();
        }
    }

    public class ViewModelLogEntryInfo : ViewModelLogEntry
    {
        public ViewModelLogEntryInfo(ILoggingWindow source, string format, params object[] args)
            : base(source, EventsMsgType.Info, format, args)
        {
        }
    }

    public class ViewModelLogEntryWarning : ViewModelLogEntry
    {
        public ViewModelLogEntryWarning(ILoggingWindow source, string format, params object[] args)
            : base(source, EventsMsgType.Warning, format, args)
        {
        }
    }

    public class ViewModelLogEntryFatal : ViewModelLogEntry
    {
        public ViewModelLogEntryFatal(ILoggingWindow source, string format, params object[] args)
            : base(source, EventsMsgType.Fatal, format, args)
        {
        }
    }
}
