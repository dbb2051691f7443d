using System;
using Utilities;

namespace PriraTor.AlignmentObjects.HelperClasses
{
    /// <summary>
    /// One lazily created instance of T per process; T may keep its constructor private.
    /// </summary>
    public class Singleton<T> : DisposeBase where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance => instance.Value;
    }
}
