/*
 * Event payload with no data; raising the event is itself the signal.
 */
using System;

namespace FirmwareUpdate.EventArguments
{
    public class EventArgsCultureChanged : EventArgs
    {
        public EventArgsCultureChanged()
        {
        }
    }
}
