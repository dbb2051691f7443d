/*
 * Exception with no message or data, so its type alone reports the failure.
 */
using System;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionHingeVersionNotPresent : Exception
    {
        public ExceptionHingeVersionNotPresent()
        {
        }
    }
}
