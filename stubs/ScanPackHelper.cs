// Stand-in for ScanPackHelper, the scanner controller's native library (a device that can't be had
// here). It holds only the members that the program's code calls. The firmware part (005, 006) is
// in this file; the capture part that 009 calls is in ScanPackHelper.Capture.cs.
namespace ScanPackHelper
{
    /// <summary>
    /// Return codes. Two versions of the library name success differently; both names are 0.
    /// </summary>
    public enum SPK_RC : uint
    {
        SPK_OK = 0,
        SPK_RC_OK = 0,
        SPK_RC_INVALID_DIRECTION = 1,
        SPK_RC_UNABLE_TO_REMOVE_LOCK = 2,
        SPK_RC_LOCKED_ALREADY = 0x73,
    }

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
