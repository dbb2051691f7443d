/*
 * ExceptionFileTransfer subtype that only forwards its message to the base constructor.
 */
namespace FirmwareUpdate.Exceptions
{
    public class ExceptionFileTransferFailed : ExceptionFileTransfer
    {
        public ExceptionFileTransferFailed(string message)
            : base(message)
        {
        }
    }
}
