/*
 * Carries log messages to handlers: LogEventArgs holds a text and its EventsMsgType, fixed at
 * construction and read only through getters, and LogEventHandler is the signature subscribers
 * implement.
 */
using System;

namespace ThreeDScanning
{
    public class LogEventArgs : EventArgs
    {
        private string LogText;
        private EventsMsgType MessageType;

        public LogEventArgs(string msg, EventsMsgType msgType)
        {
            LogText = msg;
            MessageType = msgType;
        }

        public string GetLogText()
        {
            return LogText;
        }

        public EventsMsgType GetMessageType()
        {
            return MessageType;
        }
    }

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
        /// <summary>
        /// Aliases share one value, so Error, ERROR and Fatal compare equal and cannot be told
        /// apart.
        /// </summary>
        ERROR = Fatal,
        WARNING = Warning
    }

    public delegate void LogEventHandler(object source, LogEventArgs e);
}
