using System;
using System.Diagnostics;

namespace PriraTor.EVRARIACommon.Helpers
{
    public static class TimeKeeper
    {
        /// <summary>
        /// Microseconds from the high-resolution monotonic clock; only differences are meaningful.
        /// </summary>
        public static long GetMicroseconds() =>
            (long)(Stopwatch.GetTimestamp() * (1_000_000.0 / Stopwatch.Frequency));
    }

    public static class EnumHelper
    {
        public static Exception GetEnumNotHandledException(Enum value) =>
            new NotSupportedException($"{value.GetType().Name}.{value} is not handled.");
    }
}
