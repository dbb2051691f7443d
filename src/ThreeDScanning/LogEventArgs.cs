using System;

namespace ThreeDScanning
{
    /// <summary>
    /// Holds a message and its type; both are set only by the constructor and never change.
    /// </summary>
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
}
