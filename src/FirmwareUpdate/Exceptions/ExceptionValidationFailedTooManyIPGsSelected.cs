/*
 * Exception with no message or data; its type alone reports this validation failure.
 */
using System;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionValidationFailedTooManyIPGsSelected : Exception
    {
        public ExceptionValidationFailedTooManyIPGsSelected()
        {
        }
    }
}
