/*
 * Defines the base class of every shape here. Subclasses read their XML attributes into the shared
 * attributes dictionary from their constructor through getAttributes, turn them into Vectors in
 * Parse and clone themselves in Copy. The node field ties a shape to its place in the tree and is
 * what gets registered by id. getUnits is the shared converter from SVG length strings to
 * millimetres.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PriraTor;

namespace SvgParser
{
    public abstract class SvgShape
    {
        public PointList Points;
        public VectorList Vectors;
        public string element;
        /// <summary>
        /// The tree node holding this shape; subclasses register it in PointerDict under the
        /// element's id.
        /// </summary>
        internal SvgNode node;
        /// <summary>
        /// Null until a subclass's getAttributes sees its own element name; Parse implementations
        /// read it by key.
        /// </summary>
        protected Dictionary<string, string> attributes;

        public abstract void getAttributes();

        public abstract void Parse();

        public abstract SvgShape Copy();

        /// <summary>
        /// Converts a length string to mm and returns the unit found. For a null string it returns
        /// null and sets millimetres to defaultValue. Suffixes are tested by substring in the order
        /// in, cm, pt, mm, pc. Anything else is treated as px. Numbers use '.' as the decimal point
        /// whatever the machine's locale. An unparsable number gives 0.
        /// </summary>
        internal static string getUnits(string length, out float millimetres, float defaultValue = 0)
        {
            // Each unit branch strips every occurrence of its suffix and parses what is left, so
            // '2in' gives 2 * 96 / 3.7795, about 50.8, and '12pt' about 4.23. Because matching is
            // by substring and 'in' is tried first, any string containing 'in' is read as inches.
            if (length != null)
            {
                float value = 0;
                if (length.Contains("in"))
                {
                    length = length.Replace("in", string.Empty);
                    // AllowThousands treats a comma as a group separator, so '1,000mm' parses as
                    // 1000.
                    float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                    millimetres = value * 96 / 3.7795F;
                    return "in";
                }

                if (length.Contains("cm"))
                {
                    length = length.Replace("cm", string.Empty);
                    float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                    millimetres = value * 10;
                    return "cm";
                }

                if (length.Contains("pt"))
                {
                    length = length.Replace("pt", string.Empty);
                    float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                    millimetres = value * 1.333333333F / 3.7795F;
                    return "pt";
                }

                if (length.Contains("mm"))
                {
                    length = length.Replace("mm", string.Empty);
                    float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                    millimetres = value;
                    return "mm";
                }

                if (length.Contains("pc"))
                {
                    length = length.Replace("pc", string.Empty);
                    float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                    millimetres = value * 16 / 3.7795F;
                    return "pc";
                }

                // The px branch also takes unitless numbers and unknown units: '37.795' gives 10,
                // while '50%' does not parse and gives 0.
                length = length.Replace("px", string.Empty);
                float.TryParse(length, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
                millimetres = value / 3.7795F;
                return "px";
            }

            millimetres = defaultValue;
            return null;
        }
    }
}
