using System;
using System.ComponentModel;
using System.Linq;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Shows an object in a property grid with only some of its properties: this one hides the
    /// [VariantProperty] ones. Edits go to the wrapped object.
    /// </summary>
    public class BasePropertiesWrapper : ICustomTypeDescriptor
    {
        public BasePropertiesWrapper(object wrappedObject)
        {
            WrappedObject = wrappedObject;
        }

        public object WrappedObject { get; }

        protected virtual bool Shows(PropertyDescriptor property) => property.Attributes[typeof(VariantPropertyAttribute)] == null;

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
            new PropertyDescriptorCollection(TypeDescriptor.GetProperties(WrappedObject, attributes).Cast<PropertyDescriptor>().Where(Shows).ToArray());

        public PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public object GetPropertyOwner(PropertyDescriptor pd) => WrappedObject;

        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(WrappedObject);

        public string GetClassName() => TypeDescriptor.GetClassName(WrappedObject);

        public string GetComponentName() => TypeDescriptor.GetComponentName(WrappedObject);

        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(WrappedObject);

        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(WrappedObject);

        public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(WrappedObject);

        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(WrappedObject, editorBaseType);

        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(WrappedObject);

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(WrappedObject, attributes);
    }

    /// <summary>
    /// Shows only the [VariantProperty] properties of the wrapped object.
    /// </summary>
    public class VariantPropertiesWrapper : BasePropertiesWrapper
    {
        public VariantPropertiesWrapper(object wrappedObject)
            : base(wrappedObject)
        {
        }

        protected override bool Shows(PropertyDescriptor property) => !base.Shows(property);
    }
}
