/*
 * ExceptionFileTransfer subtype; catch blocks written for the base type also catch this one.
 */
using FirmwareUpdate.Exceptions;

namespace FirmwareUpdate.Exceptions
{
    public class ExceptionFileTransferUpgradeFailed : ExceptionFileTransfer
    {
        public ExceptionFileTransferUpgradeFailed(string message) : base (message)
        {
        }
    }
}
