using System.Threading;

namespace PriraTor.EVRARIACommon.Events
{
    public delegate void GenericDelegate<T>(T t);

    public static class EventHelper
    {
        /// <summary>
        /// Calls each subscriber on the thread pool, so the caller never waits on a handler. A
        /// delegate with no subscribers (null) does nothing.
        /// </summary>
        public static void AsyncFire<T>(this GenericDelegate<T> handler, T value)
        {
            if (handler == null) return;
            foreach (GenericDelegate<T> subscriber in handler.GetInvocationList())
            {
                ThreadPool.QueueUserWorkItem(_ => subscriber(value));
            }
        }
    }
}
