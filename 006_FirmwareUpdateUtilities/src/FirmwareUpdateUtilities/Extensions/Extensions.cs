using System.Globalization;

namespace FirmwareUpdateUtilities.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// True when the whole text is a non-negative whole number; the number is given out.
        /// </summary>
        public static bool IsNumeric(string text, out int number)
        {
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }
    }
}
