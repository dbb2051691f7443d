using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PriraTor.AlignmentObjects
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public class DisplayNameLocalizedML : DisplayNameAttribute
    {
        public DisplayNameLocalizedML(Type resourceManagerProvider, string resourceKey)
            : base(LookupResource(resourceManagerProvider, resourceKey))

        {
        }

        /// <summary>
        /// The first non-public static ResourceManager property only acts as a check; the text is
        /// always looked up in PriraTor's Resources. Without such a property the key itself is
        /// returned.
        /// </summary>
        internal static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            foreach (PropertyInfo staticPropertyInfo in resourceManagerProvider.GetProperties(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (staticPropertyInfo.PropertyType == typeof(System.Resources.ResourceManager))
                {
                    System.Resources.ResourceManager resourceManager = (System.Resources.ResourceManager)staticPropertyInfo.GetValue(null, null);
                    return EVRARIACommon.Localization.ResourceLib.GetStringResource(typeof(PriraTor.Properties.Resources), resourceKey);
                }
            }
            return resourceKey; // Fallback with the key name
        }
    }

    public class DescriptionLocalizedML : DescriptionAttribute
    {
        public DescriptionLocalizedML(Type resourceManagerProvider, string resourceKey)
            : base(LookupResource(resourceManagerProvider, resourceKey))

        {
        }

        internal static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            foreach (PropertyInfo staticPropertyInfo in resourceManagerProvider.GetProperties(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (staticPropertyInfo.PropertyType == typeof(System.Resources.ResourceManager))
                {
                    System.Resources.ResourceManager resourceManager = (System.Resources.ResourceManager)staticPropertyInfo.GetValue(null, null);
                    return EVRARIACommon.Localization.ResourceLib.GetStringResource(typeof(PriraTor.Properties.Resources), resourceKey);
                }
            }
            return resourceKey; // Fallback with the key name
        }

        /// <summary>
        /// Gets the localized description from a DescriptionLocalizedML attribute for the specified enum value.
        /// </summary>
        /// <param name="value">The enum value</param>
        /// <returns>The localized description, or the enum name if no attribute found</returns>
        public static string GetLocalizedDescription(Enum value)
        {
            // A boxed null enum gives an empty string; values that are not named members fall back
            // to ToString.
            if (value == null)
                return string.Empty;

            var type = value.GetType();
            var name = Enum.GetName(type, value);
            if (name == null)
                return value.ToString();

            var fieldInfo = type.GetField(name);
            if (fieldInfo == null)
                return value.ToString();

            var attribute = fieldInfo.GetCustomAttributes(false).OfType<DescriptionLocalizedML>().FirstOrDefault();
            if (attribute == null)
                return value.ToString();

            return attribute.Description;
        }
    }
}
