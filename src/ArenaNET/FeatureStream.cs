/*
 * Holds a native Arena.FeatureStream pointer and releases through ReleaseManaged or
 * ReleaseUnmanaged, chosen by the disposing flag.
 */
using System;

namespace ArenaNET
{
    public partial class FeatureStream : IDisposable
    {
        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                ReleaseManaged();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }
        
        public void Dispose()
        {
            // Passing true means the explicit path always takes the ReleaseManaged branch and
            // never ReleaseUnmanaged.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Vars
        #region Native

        unsafe private Arena.FeatureStream* m_pFeatureStream;

        #endregion // Native
        #endregion // Vars
    }
}
