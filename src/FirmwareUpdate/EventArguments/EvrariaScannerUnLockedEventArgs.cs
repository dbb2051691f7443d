/*
 * Event payload carrying only a scanner name, which is set once through the constructor because
 * the setter is private.
 */
using System;
using static ScanPackHelper.ScanPackLib;

namespace FirmwareUpdate.EventArguments
{
    public class EvrariaScannerUnLockedEventArgs : EventArgs
    {
        public String ScannerName { get; private set; }

        public EvrariaScannerUnLockedEventArgs(String _name)
        {
            ScannerName = _name;
        }
    }
}
