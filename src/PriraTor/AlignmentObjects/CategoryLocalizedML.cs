using System;
using System.ComponentModel;
using System.Reflection;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Localizes Category attributes using resource files  
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public class CategoryLocalizedML : CategoryAttribute
    {
        public CategoryLocalizedML(Type resourceManagerProvider, string resourceKey)
            : base(LookupResource(resourceManagerProvider, resourceKey))
        {
        }

        /// <summary>
        /// Unlike the other attributes, this lookup uses the provider's own ResourceManager.
        /// Without a manager, or when the key is missing from it, the key itself is returned.
        /// </summary>
        internal static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            foreach (PropertyInfo staticPropertyInfo in resourceManagerProvider.GetProperties(BindingFlags.NonPublic | BindingFlags.Static))
            {
                if (staticPropertyInfo.PropertyType == typeof(System.Resources.ResourceManager))
                {
                    System.Resources.ResourceManager resourceManager = (System.Resources.ResourceManager)staticPropertyInfo.GetValue(null, null);

                    return resourceManager.GetString(resourceKey) ?? resourceKey;
                }
            }
            return resourceKey; // Fallback with the key name
        }
    }

    /// <summary>
    /// Custom attribute that attaches a strongly typed enum resource to the EnumEditor class which can
    /// generate a list of localized strings to an enum for the enum editor, which must be attached
    /// to a CustomEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class EnumLocalizerAttributeML : Attribute
    {
        private Type m_EnumType;
        private Type m_ResourceClassType;

        /// <summary>
        /// Constructs the UI enum editor using language strings from resource files to display in a drop-down
        /// </summary>
        /// <param name="enumType">Enum Value</param>
        /// <param name="stronglyTypedResourceClass">Class name</param>
        public EnumLocalizerAttributeML(Type enumType, Type stronglyTypedResourceClass)
        {
            m_EnumType = enumType;
            m_ResourceClassType = stronglyTypedResourceClass;
            // Registers the resource class when the attribute is constructed, so the lookups in
            // ToString can find it.
            PriraTor.EVRARIACommon.Localization.ResourceLib.RegisterResource(stronglyTypedResourceClass);
        }

        /// <summary>
        /// Looks up the localized string for an enum value
        /// </summary>
        /// <param name="enumValue">Enum value name to localize</param>
        /// <returns></returns>
        internal string ToString(string enumValue)
        {
            // A missing string falls back to the raw enum member name.
            string localized = EVRARIACommon.Localization.ResourceLib.GetStringResource(m_ResourceClassType, enumValue);
            if (localized == null)
            {
                return enumValue;
            }
            return localized;
        }
    }
}
