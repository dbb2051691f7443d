/*
 * Holds the native Arena.DeviceInfo pointer given to the constructor and disposes like Device:
 * true calls ReleaseManaged, false calls ReleaseUnmanaged.
 */
using System;

namespace ArenaNET
{
    partial class DeviceInfo : IDeviceInfo
    {

        unsafe public DeviceInfo(Arena.DeviceInfo* pDeviceInfo)
        {
            m_pDeviceInfo = pDeviceInfo;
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
            // After Dispose has run, the garbage collector skips this object's finalizer.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region variables

        unsafe private Arena.DeviceInfo* m_pDeviceInfo;

        #endregion
    }
}
