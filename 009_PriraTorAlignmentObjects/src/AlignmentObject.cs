using System;
using PriraTor.EVRARIACommon.Events;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// An alignment object: the chain of components that is run to align the scanner.
    /// </summary>
    [Serializable]
    public partial class AlignmentObject
    {
        /// <summary>
        /// Where the sensors take their images from, and what is saved to the image database.
        /// </summary>
        public ImageDatabaseConfig ImageDatabaseConfig { get; set; } = new ImageDatabaseConfig();

        /// <summary>
        /// Warnings for the program's log, such as a disk that is almost full.
        /// </summary>
        public static GenericDelegate<string> LogWarningMessageEvent;
    }
}
