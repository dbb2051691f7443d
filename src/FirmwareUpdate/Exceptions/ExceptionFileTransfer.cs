/*
 * Base file transfer exception, so one catch block also handles every derived transfer exception.
 */
using System;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionFileTransfer : Exception
    {
        public ExceptionFileTransfer(string message)
            : base(message)
        {
        }
    }
}
