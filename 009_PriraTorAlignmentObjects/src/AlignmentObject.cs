using System;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// An alignment object: the chain of components that is run to align the scanner.
    /// </summary>
    [Serializable]
    public partial class AlignmentObject
    {
    }
}
