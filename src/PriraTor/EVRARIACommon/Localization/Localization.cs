using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace PriraTor.EVRARIACommon.Localization
{
    /// <summary>
    /// Finds the ResourceManager that a strongly typed resource class exposes as a static property
    /// and looks strings up in it.
    /// </summary>
    public static class ResourceLib
    {
        private static readonly ConcurrentDictionary<Type, ResourceManager> managers = new ConcurrentDictionary<Type, ResourceManager>();

        public static void RegisterResource(Type resourceClass) => managers.GetOrAdd(resourceClass, FindManager);

        /// <summary>
        /// Returns null when the key is missing or the class has no ResourceManager.
        /// </summary>
        public static string GetStringResource(Type resourceClass, string key) =>
            managers.GetOrAdd(resourceClass, FindManager)?.GetString(key);

        private static ResourceManager FindManager(Type resourceClass) =>
            resourceClass.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(ResourceManager))
                .Select(p => (ResourceManager)p.GetValue(null, null))
                .FirstOrDefault();
    }
}
