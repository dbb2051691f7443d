using System;
using System.ComponentModel;
using System.Globalization;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Wrappers;

namespace PriraTor.AlignmentObjects.TypeEditors
{
    /// <summary>
    /// Shows a reference offset (its use and transform) as sub-properties in the grid.
    /// </summary>
    public class TransformsConverter : ExpandableObjectConverter
    {
    }

    /// <summary>
    /// Shows a Cognex toolset in the grid by the name of its tool.
    /// </summary>
    public class CognexTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CognexToolsetWrapper wrapper)
            {
                return wrapper.CognexToolset?.CognexDriver.CogTool?.GetType().Name ?? string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
