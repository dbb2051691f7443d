/*
 * Cuts a string down to its first 255 characters and returns an empty string for null or empty
 * input; a 300-character text comes back with 255 characters.
 */
using System;

namespace BugReportingUtilityModules.Utilities
{
    public static class Extensions
    {
        public static string TruncateToTwoFiftyFive(this string text)
        {
            int truncatedLength = Math.Min(text?.Length ?? 0, 255);

            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            else
            {
                return text.Substring(0, truncatedLength);
            }
        }
    }
}
