using System.Globalization;

namespace FirmwareUpdate.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when value occurs in text under the culture's comparison with the given options.
        /// </summary>
        public static bool Contains(this string text, string value, CultureInfo culture, CompareOptions options)
        {
            return (culture ?? CultureInfo.CurrentCulture).CompareInfo.IndexOf(text, value, options) >= 0;
        }
    }
}
