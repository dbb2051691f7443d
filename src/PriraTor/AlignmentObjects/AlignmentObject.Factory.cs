using PriraTor.AlignmentObjects.Factories;
using PriraTor.EVRARIACommon.Factories;

namespace PriraTor.AlignmentObjects
{
    public partial class AlignmentObject
    {
        /// <summary>
        /// The editor builds the components of an alignment object through the Factory registry,
        /// so the component factory is registered before the first alignment object exists.
        /// </summary>
        static AlignmentObject()
        {
            Factory.Register(ComponentFactory.GetInstance());
        }
    }
}
