/*
 * Keeps the wrapped object's property descriptors that pass Shows and replaces each with a
 * WrappedProperty whose component type is the wrapper. When the grid hands that wrapper to a
 * property, Owner unwraps it back to WrappedObject before the call reaches the original
 * descriptor.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Shows in a property grid the properties of the wrapped object that do not carry
    /// [VariantProperty] (VariantPropertiesWrapper shows those). The grid sees the wrapper as their
    /// owner (a type editor finds the wrapped object through it); reading and writing them reaches
    /// the wrapped object.
    /// </summary>
    public class BasePropertiesWrapper : CustomTypeDescriptor
    {
        /// <summary>
        /// The base descriptor comes from the wrapped object's own provider, so attribute,
        /// converter and event queries answer for the wrapped object, not the wrapper.
        /// </summary>
        public BasePropertiesWrapper(object wrappedObject)
            : base(TypeDescriptor.GetProvider(wrappedObject).GetTypeDescriptor(wrappedObject))
        {
            WrappedObject = wrappedObject;
        }

        public object WrappedObject { get; }

        /// <summary>
        /// Virtual, so a derived wrapper can choose a different set of properties.
        /// </summary>
        protected virtual bool Shows(PropertyDescriptor property) => !property.Attributes.OfType<VariantPropertyAttribute>().Any();

        /// <summary>
        /// Null applies no attribute filter in the base lookup.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
            new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>()
                .Where(Shows)
                .Select(p => (PropertyDescriptor)new WrappedProperty(p)).ToArray());

        public override object GetPropertyOwner(PropertyDescriptor pd) => this;

        private sealed class WrappedProperty : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;

            /// <summary>
            /// base(inner) copies the inner descriptor's name and attributes.
            /// </summary>
            public WrappedProperty(PropertyDescriptor inner)
                : base(inner)
            {
                this.inner = inner;
            }

            /// <summary>
            /// Matches GetPropertyOwner returning the wrapper, so the grid passes the wrapper as
            /// the component.
            /// </summary>
            public override Type ComponentType => typeof(BasePropertiesWrapper);
            public override bool IsReadOnly => inner.IsReadOnly;
            public override Type PropertyType => inner.PropertyType;

            public override bool CanResetValue(object component) => inner.CanResetValue(Owner(component));
            public override object GetValue(object component) => inner.GetValue(Owner(component));
            public override void ResetValue(object component) => inner.ResetValue(Owner(component));
            public override void SetValue(object component, object value) => inner.SetValue(Owner(component), value);
            public override bool ShouldSerializeValue(object component) => inner.ShouldSerializeValue(Owner(component));

            /// <summary>
            /// Unwraps a wrapper; any other component passes through unchanged, and null stays
            /// null.
            /// </summary>
            private static object Owner(object component) => (component as BasePropertiesWrapper)?.WrappedObject ?? component;
        }
    }
}
