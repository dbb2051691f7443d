using System;
using FirmwareUpdateUtilities;

namespace Utilities
{
    /// <summary>
    /// Base of the dispose pattern: Dispose() calls the virtual Dispose(true) once and suppresses
    /// finalization; derived classes override Dispose(bool) and call the base.
    /// </summary>
    [Serializable]
    public class DisposeBase : IDisposable
    {
        [NonSerialized]
        private bool isDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Runs a derived class's Dispose(bool) once: managed (only when disposing), unmanaged, then
        /// the base class.
        /// </summary>
        protected void PerformDispose(bool disposing, Action unmanaged, Action callBase, Action managed) =>
            UtilityMethods.DisposeImplementation(disposing, ref isDisposed, managed, callBase, unmanaged);

        protected void ThrowIfDisposed()
        {
            if (isDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        protected void DisposeAndNull<T>(ref T value) where T : class
        {
            (value as IDisposable)?.Dispose();
            value = null;
        }
    }
}
