/*
 * Exception that adds no state; it offers three constructors (none, message, and message plus
 * inner), so only its type tells it apart.
 */
using System;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionUserCancelledOperation : Exception
    {
        public ExceptionUserCancelledOperation()
        {
        }

        public ExceptionUserCancelledOperation(string message)
            : base(message)
        {
        }

        public ExceptionUserCancelledOperation(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
