// Stand-in for ScanPackHelper, the scanner controller's native library (a device that can't be had
// here). It holds only the members that the program's code calls.
namespace ScanPackHelper
{
    public static partial class ScanPackLib
    {
        /// <summary>One software component's version as a controller reports it.</summary>
        public struct VersionInformation
        {
            public string description;
            public string part_number;
            public string version_number;
        }
    }
}
