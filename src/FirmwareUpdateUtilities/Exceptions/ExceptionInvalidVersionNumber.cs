using System;

namespace FirmwareUpdateUtilities.Exceptions
{
    /// <summary>
    /// Thrown when a text holds fewer version numbers than a CanonicalVersionNumber needs.
    /// </summary>
    public class ExceptionInvalidVersionNumber : Exception
    {
        public ExceptionInvalidVersionNumber(string versionText)
            : base("Invalid version number: " + versionText)
        {
        }
    }
}
