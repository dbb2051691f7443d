/*
 * Version is a const, so any assembly that references it copies the value in when that assembly is
 * built.
 */
namespace FirmwareUpdate
{
    public static class VersionInfo
    {
        public const string Version = "1.0.0.30640";
    }
}
