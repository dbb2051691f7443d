using System;
using PriraTor.AlignmentObjects;

namespace PriraTor.EVRARIACommon.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The extension form of DescriptionLocalizedML.GetLocalizedDescription.
        /// </summary>
        public static string GetLocalizedDescription(this Enum value) => DescriptionLocalizedML.GetLocalizedDescription(value);
    }
}
