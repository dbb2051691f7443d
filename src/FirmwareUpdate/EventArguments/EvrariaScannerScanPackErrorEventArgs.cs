/*
 * Event payload pairing a scanner name with a raw unsigned error value from ScanPackLib. Both are
 * set in the constructor and cannot be changed by handlers.
 */
using System;
using ScanPackHelper;
using static ScanPackHelper.ScanPackLib;

namespace FirmwareUpdate.EventArguments
{
    public class EvrariaScannerScanPackErrorEventArgs : EventArgs
    {
        public String ScannerName { get; private set; }
        public UInt32 ScanPackError { get; private set; }

        public EvrariaScannerScanPackErrorEventArgs(String _name, UInt32 _scanPackError)
        {
            ScannerName = _name;
            this.ScanPackError = _scanPackError;
        }
    }
}
