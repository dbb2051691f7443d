using System;
using System.ComponentModel;
using System.Linq;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.HelperClasses;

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

    /// <summary>
    /// Offers a component's tool among the tools of its own kind: a sensor the sensors, a detector
    /// the detectors, an operator the operators of its category.
    /// </summary>
    public class ToolDataConverter : EnumDataConverter
    {
        public ToolDataConverter(Type type) : base(type)
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (!((context?.Instance as BasePropertiesWrapper)?.WrappedObject is AlignmentComponent component))
            {
                return base.GetStandardValues(context);
            }
            var tools = component is OperatorComponent op
                ? HelperMethods.GetSimilarComponentToolsForOperatorCategory(op.OperatorCategory)
                : Enum.GetValues(typeof(AlignmentComponentTools)).Cast<AlignmentComponentTools>()
                    .Where(t => t.ToString().StartsWith(component.ComponentType.ToString(), StringComparison.Ordinal)).ToArray();
            return new StandardValuesCollection(tools);
        }
    }
}
