using System;

namespace ThreeDScanning
{
    /// <summary>
    /// Text and category are set only in the constructor, so a raised message never changes.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        private String LogText;
        private EventsMsgType MessageType;

        public LogEventArgs(String msg, EventsMsgType msgType)
        {
            this.LogText = msg;
            this.MessageType = msgType;
        }

        public String GetLogText()
        {
            return (this.LogText);
        }
        public EventsMsgType GetMessageType()
        {
            return (this.MessageType);
        }
    }

    /// <summary>
    /// The numbers are explicit; keep them unchanged where they are stored or compared as integers.
    /// </summary>
    public enum EventsMsgType
    {
        Title = 0,
        Info = 1,
        Warning = 2,
        Fatal = 3,
        JobExecution = 4,
        LaserStatus = 5,
        AlarmManager = 6,
        // Other spellings that callers use for the same two kinds.
        Error = Fatal,
        ERROR = Fatal,
        WARNING = Warning
    }

    public delegate void LogEventHandler(object source, LogEventArgs e);
}
