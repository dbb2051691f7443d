/*
 * Declares a path-update callback and two flag enums for arc size and sweep direction.
 */
using System;

namespace SvgParser
{
    public interface ISvgPathElement
    {
        void OnPathUpdated();
    }

    [Flags]
    public enum SvgArcSize
    {
        Small = 0,
        Large = 1
    }

    [Flags]
    public enum SvgArcSweep
    {
        Negative = 0,
        Positive = 1
    }
}
