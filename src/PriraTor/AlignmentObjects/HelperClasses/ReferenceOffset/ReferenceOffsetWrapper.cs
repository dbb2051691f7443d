using System;

namespace PriraTor.AlignmentObjects.HelperClasses.ReferenceOffset
{
    /// <summary>
    /// Whether a detector's result is taken relative to one of the shared transforms
    /// (DataInterface's Configuration.Transforms), and which.
    /// </summary>
    [Serializable]
    public class ReferenceOffsetWrapper
    {
        public bool UseReferenceOffset { get; set; }

        /// <summary>
        /// The index of the transform in Configuration.Transforms.
        /// </summary>
        public int ReferenceOffset { get; set; }

        public override string ToString() => UseReferenceOffset ? "T" + ReferenceOffset : "-";
    }
}
