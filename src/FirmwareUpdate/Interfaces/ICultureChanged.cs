/*
 * Contract for types that raise CultureChanged; the event arguments carry no data.
 */
using System;
using FirmwareUpdate.EventArguments;

namespace FirmwareUpdate.Interfaces
{
    public interface ICultureChanged
    {
        event EventHandler<EventArgsCultureChanged> CultureChanged;
    }
}
