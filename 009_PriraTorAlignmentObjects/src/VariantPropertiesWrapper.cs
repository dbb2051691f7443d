using System;
using System.ComponentModel;
using System.Linq;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Shows in a property grid only the properties of the wrapped object that carry
    /// [VariantProperty].
    /// </summary>
    public class VariantPropertiesWrapper : CustomTypeDescriptor
    {
        public VariantPropertiesWrapper(object wrappedObject)
            : base(TypeDescriptor.GetProvider(wrappedObject).GetTypeDescriptor(wrappedObject))
        {
            WrappedObject = wrappedObject;
        }

        public object WrappedObject { get; }

        public override PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
            new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>()
                .Where(p => p.Attributes[typeof(VariantPropertyAttribute)] != null).ToArray());

        public override object GetPropertyOwner(PropertyDescriptor pd) => WrappedObject;
    }
}
