/*
 * Holds the program's version string as a compile-time constant.
 */
namespace ZenroFen
{
    public static class VersionInfo
    {
        public const string Version = "1.0.0.30511";
    }
}
