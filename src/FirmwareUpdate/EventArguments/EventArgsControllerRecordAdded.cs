/*
 * Event payload that hands one firmware record view model to handlers; Record is fixed by the
 * constructor.
 */
using System;
using FirmwareUpdate.ViewModels;

namespace FirmwareUpdate.EventArguments
{
    public class EventArgsControllerRecordAdded : EventArgs
    {
        public ViewModelFirmwareRecord Record { get; private set; }

        public EventArgsControllerRecordAdded(ViewModelFirmwareRecord record)
        {
            Record = record;
        }
    }
}
