/*
 * Builds the property-grid view of a component's variant settings: GetProperties takes the
 * descriptors that the base wrapper lets through Shows, and, for components other than sensors,
 * puts one or two input descriptors in front of them. Each InputProperty reads and writes one slot
 * of the wrapped component's InputComponents list. InputConverter turns the grid's text into
 * components and back, and offers only sensors and operators of the same alignment object. Editing
 * an input changes the component in place, then asks its parent to recompute which components are
 * in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Shows in a property grid only the properties of the wrapped object that carry
    /// [VariantProperty], as BasePropertiesWrapper shows the others. For an operator or detector it
    /// adds its inputs ("Input", or "Input 1" and "Input 2" for Add, Subtract and Correlation, whose
    /// second input is its pattern), each chosen among the alignment object's other sensors and
    /// operators.
    /// </summary>
    public class VariantPropertiesWrapper : BasePropertiesWrapper
    {
        public VariantPropertiesWrapper(object wrappedObject)
            : base(wrappedObject)
        {
        }

        /// <summary>
        /// Inverts the base rule, so this wrapper and BasePropertiesWrapper split a component's
        /// properties between them without overlap.
        /// </summary>
        protected override bool Shows(PropertyDescriptor property) => !base.Shows(property);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var properties = base.GetProperties(attributes);
            // Objects that are not alignment components, and every sensor, get no input rows.
            if (!(WrappedObject is AlignmentComponent component) || component is SensorComponent)
            {
                return properties;
            }
            var inputs = component is OperatorAdd || component is OperatorSubtract || component is DetectorCorrelation
                ? new[] { Resources.Input1, Resources.Input2 }
                : new[] { Resources.Input };
            // Input rows come first, in slot order: label i edits InputComponents[i], so "Input 2"
            // edits slot 1.
            return new PropertyDescriptorCollection(inputs.Select((label, i) => (PropertyDescriptor)new InputProperty(label, i))
                .Concat(properties.Cast<PropertyDescriptor>()).ToArray());
        }

        private sealed class InputProperty : PropertyDescriptor
        {
            /// <summary>
            /// Position in the owner's InputComponents list that this row reads and writes.
            /// </summary>
            private readonly int index;

            public InputProperty(string label, int index)
                : base(label, new Attribute[] { new TypeConverterAttribute(typeof(InputConverter)) })
            {
                this.index = index;
            }

            public override Type ComponentType => typeof(VariantPropertiesWrapper);
            public override bool IsReadOnly => false;
            public override Type PropertyType => typeof(AlignmentComponent);

            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;

            /// <summary>
            /// When the list has no entry at index, this gives null, which the grid shows as an
            /// empty cell rather than an error.
            /// </summary>
            public override object GetValue(object component) =>
                Component(component).InputComponents.ElementAtOrDefault(index);

            /// <summary>
            /// Missing inputs before this one stay empty (null); the alignment object then finds
            /// the new users of each component.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                var owner = Component(component);
                while (owner.InputComponents.Count <= index) owner.InputComponents.Add(null);
                // With index 1 and an empty list, the loop above adds two nulls and slot 1 then
                // takes the value. A null value, such as an unmatched name from
                // InputConverter.ConvertFrom, clears the slot.
                owner.InputComponents[index] = (AlignmentComponent)value;
                // A component without a parent keeps the new input, but nothing is recomputed.
                owner.Parent?.UpdateAllComponentsUsedInAO(false);
            }

            private static AlignmentComponent Component(object component) => (AlignmentComponent)((VariantPropertiesWrapper)component).WrappedObject;
        }

        /// <summary>
        /// Offers the sensors and operators of the component's alignment object (not the component
        /// itself) by name.
        /// </summary>
        private sealed class InputConverter : TypeConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
            /// <summary>
            /// Exclusive standard values make the grid offer only a drop-down of the candidates,
            /// with no free text.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
                new StandardValuesCollection(Candidates(context).ToArray());

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
                value is string name ? Candidates(context).FirstOrDefault(c => c.Name == name) : base.ConvertFrom(context, culture, value);

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
                destinationType == typeof(string) ? (value as AlignmentComponent)?.Name ?? string.Empty : base.ConvertTo(context, culture, value, destinationType);

            private static IEnumerable<AlignmentComponent> Candidates(ITypeDescriptorContext context)
            {
                var component = ((context?.Instance as VariantPropertiesWrapper)?.WrappedObject) as AlignmentComponent;
                var parent = component?.Parent;
                // Without a context instance, a wrapped component or a parent, there is nothing to
                // choose from.
                if (parent == null) return Enumerable.Empty<AlignmentComponent>();
                return parent.aOSensors.Cast<AlignmentComponent>().Concat(parent.aOOperators).Where(c => c != component);
            }
        }
    }
}
