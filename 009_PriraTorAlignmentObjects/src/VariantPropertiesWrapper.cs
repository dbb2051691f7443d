using System.ComponentModel;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Shows in a property grid only the properties of the wrapped object that carry
    /// [VariantProperty], as BasePropertiesWrapper shows the others.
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
