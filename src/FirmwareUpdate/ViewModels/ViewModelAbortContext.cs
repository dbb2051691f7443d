/*
 * Turns abort requests and token cancellation into ExceptionOperationCancelled, which unwinds a
 * running firmware operation. Every public Abort overload and CheckCancellation funnel into one
 * private method. That method records isAbort and throws only when an abort was asked for or the
 * token is cancelled.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using FirmwareUpdate.Exceptions;
using FirmwareUpdate.Properties;
using FirmwareUpdate.Resources;
using Utilities;

namespace FirmwareUpdate.ViewModels
{
    public class ViewModelAbortContext : ViewModelBase
    {
        private ViewModelFirmwareRecord parent;

        private bool isAbort;
        private CancellationToken cancellationToken;

        public ViewModelAbortContext(ViewModelFirmwareRecord parent, CancellationToken cancellationToken)
        {
            this.parent = parent;
            this.cancellationToken = cancellationToken;
        }

        public void Abort()
        {
            Abort(string.Empty);
        }

        public void Abort(string abortReason)
        {
            Abort(isAbort: true, abortReason: abortReason);
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Abort(bool isAbort, string abortReason)
        {
            Abort(isAbort, cancellationToken.IsCancellationRequested, abortReason);
        }

        /// <summary>
        /// Cancellation overrides the caller's reason: Abort with reason timeout on a cancelled
        /// token throws with the cancelled text formatted into the aborted message. A null or empty
        /// reason gives an empty message, and Abort(false, reason) on a live token returns without
        /// throwing.
        /// </summary>
        private void Abort(bool isAbort, bool cancellationRequested, string abortReason)
        {
            this.isAbort = isAbort;
            if (cancellationRequested || isAbort)
            {
                if (cancellationRequested)
                {
                    abortReason = ResourceSharedControls.UpgradeOperationCancelled;
                }
                if (abortReason == null)
                {
                    abortReason = string.Empty;
                }
                throw new ExceptionOperationCancelled(
                    cancellationRequested,
                    isAbort,
                    !string.IsNullOrEmpty(abortReason) ? string.Format(ResourceSharedControls.FormatUpgradeOperationAborted, abortReason) : string.Empty);
            }
        }

        /// <summary>
        /// Throws with isAbort false, so callers can tell a cancellation from an explicit abort.
        /// </summary>
        public void CheckCancellation()
        {
            if (cancellationToken.IsCancellationRequested)
            {
                Abort(isAbort: false, cancellationRequested: true, abortReason: string.Empty);
            }
        }
    }
}
