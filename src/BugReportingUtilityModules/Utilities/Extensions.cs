using System;

namespace BugReportingUtilityModules.Utilities
{
    public static class Extensions
    {
        public static string TruncateToTwoFiftyFive(this string soi)
        {
            int trLen = Math.Min(soi?.Length ?? 0, 255);

            if (string.IsNullOrEmpty(soi))
            {
                return string.Empty;
            }
            else
            {
                return soi.Substring(0, trLen);
            }
        }
    }
}
