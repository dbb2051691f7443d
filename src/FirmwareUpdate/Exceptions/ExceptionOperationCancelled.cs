/*
 * Exception carrying two independent flags, IsCancelled and IsAborted, along with a message and an
 * optional inner exception. The two shorter constructors chain to the four-argument one, which
 * defaults the message to a localized resource string and the inner exception to null.
 */
using FirmwareUpdate.Resources;
using System;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionOperationCancelled : Exception
    {
        public bool IsAborted { get; private set; }
        public bool IsCancelled { get; private set; }

        public ExceptionOperationCancelled(bool isCancelled, bool isAborted)
            : this(isCancelled, isAborted, ResourceSharedControls.OperationCancelled, null)
        {
        }

        public ExceptionOperationCancelled(bool isCancelled, bool isAborted, string message)
            : this(isCancelled, isAborted, message, null)
        {
        }

        public ExceptionOperationCancelled(bool isCancelled, bool isAborted, string message, Exception inner)
            : base(message, inner)
        {
            IsCancelled = isCancelled;
            IsAborted = isAborted;
        }
    }
}
