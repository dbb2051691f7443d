using System;
using System.Collections.Concurrent;

namespace PriraTor.EVRARIACommon.Factories
{
    /// <summary>
    /// A factory that builds objects from the member names of its enum.
    /// </summary>
    public abstract class BaseFactory<T> where T : Enum
    {
        public abstract object Construct(string szType, params object[] param);
    }

    /// <summary>
    /// The registry through which callers reach a factory by the enum type of its tools. The
    /// program registers each factory at start-up.
    /// </summary>
    public static class Factory
    {
        private static readonly ConcurrentDictionary<Type, object> factories = new ConcurrentDictionary<Type, object>();

        public static void Register<T>(BaseFactory<T> factory) where T : Enum => factories[typeof(T)] = factory;

        /// <summary>
        /// Throws InvalidOperationException when no factory is registered for T.
        /// </summary>
        public static object Construct<T>(T type, params object[] param) where T : Enum
        {
            if (!factories.TryGetValue(typeof(T), out object factory))
            {
                throw new InvalidOperationException($"No factory is registered for {typeof(T).Name}.");
            }
            return ((BaseFactory<T>)factory).Construct(type.ToString(), param);
        }
    }
}
