/*
 * Event data carrying a client exception and the connection's open time.
 */
using System;

namespace ZenroFen.Model
{
    public class SftpErrorEventArgs : EventArgs
    {
        public TimeSpan TotalConnectionOpenTime { get; set; }
        public Exception Exception { get; set; }
    }
}
