using System;
using System.ComponentModel;

namespace PriraTor.AlignmentObjects.DataConverters
{
    /// <summary>
    /// Shows a composite value (a size) as expandable sub-properties in the grid.
    /// </summary>
    public class CommonDataConverter : ExpandableObjectConverter
    {
    }

    /// <summary>
    /// Offers an enum property's values as a drop-down list in the grid.
    /// </summary>
    public class EnumDataConverter : EnumConverter
    {
        public EnumDataConverter(Type type) : base(type)
        {
        }
    }
}
