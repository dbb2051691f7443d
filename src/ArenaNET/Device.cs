/*
 * Wraps a native Arena.IDevice pointer and keeps a dictionary from IDevice.del delegates to IntPtr
 * handles. Dispose() calls Dispose(true), which runs ReleaseManaged, then suppresses finalization;
 * Dispose(false) runs only ReleaseUnmanaged.
 */
using System;
using System.Collections.Generic;

namespace ArenaNET
{
    partial class Device : IDevice
    {
        unsafe public Device(Arena.IDevice* pDevice)
        {
            m_pDevice = pDevice;
            m_cbDict = new Dictionary<IDevice.del, IntPtr>();
        }

        unsafe public virtual Arena.IDevice* GetCore()
        {
            return m_pDevice;
        }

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
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region variables

        unsafe private Arena.IDevice* m_pDevice;

        /// <summary>
        /// Starts empty for each instance and is keyed by delegate, so each delegate maps to at
        /// most one IntPtr.
        /// </summary>
        private Dictionary<IDevice.del, IntPtr> m_cbDict;

        #endregion
    }
}
