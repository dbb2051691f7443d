/*
 * Event payload bundling a scanner name, an unsigned sync domain handle and the
 * SyncDomainInformation type from ScanPackLib. All three are set once in the constructor and are
 * read-only to handlers.
 */
using System;
using ScanPackHelper;
using static ScanPackHelper.ScanPackLib;

namespace FirmwareUpdate.EventArguments
{
    public class EvrariaScannerLockedEventArgs : EventArgs
    {
        public String ScannerName { get; private set; }
        public UInt32 SyncDomainHandle { get; private set; }
        public SyncDomainInformation ScannerInfo { get; private set; }

        public EvrariaScannerLockedEventArgs(String _name, UInt32 _handle, SyncDomainInformation _scannerInfo)
        {
            ScannerName = _name;
            SyncDomainHandle = _handle;
            ScannerInfo = _scannerInfo;
        }
    }
}
