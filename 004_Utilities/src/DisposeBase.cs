using System;

namespace Utilities
{
    /// <summary>
    /// Base of the dispose pattern: Dispose() calls the virtual Dispose(true) once and suppresses
    /// finalization; derived classes override Dispose(bool) and call the base.
    /// </summary>
    public class DisposeBase : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
