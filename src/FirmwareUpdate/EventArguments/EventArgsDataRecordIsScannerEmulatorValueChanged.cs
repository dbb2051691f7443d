/*
 * Event payload passing one firmware record view model to handlers; Record is set only in the
 * constructor because its setter is private.
 */
using System;
using FirmwareUpdate.ViewModels;

namespace FirmwareUpdate.EventArguments
{
    public class EventArgsDataRecordIsScannerEmulatorValueChanged : EventArgs
    {
        public ViewModelFirmwareRecord Record { get; private set; }

        public EventArgsDataRecordIsScannerEmulatorValueChanged(ViewModelFirmwareRecord record)
        {
            Record = record;
        }
    }
}
