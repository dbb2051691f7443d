/*
 * Event payload naming a scanner; unlike the other scanner payloads, ScannerName keeps a public
 * setter.
 */
using System;

namespace FirmwareUpdate.EventArguments
{
    public class EvrariaScannerSelectedEventArgs : EventArgs
    {
        public String ScannerName { get; set; }

        public EvrariaScannerSelectedEventArgs(String _name)
        {
            ScannerName = _name;
        }
    }
}
