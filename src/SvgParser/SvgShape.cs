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
        internal SvgNode node;
        protected Dictionary<string, string> attributes;

        public abstract void getAttributes();

        public abstract void Parse();

        public abstract SvgShape Copy();

        /// <summary>
        /// Converts a length string to mm and returns the unit found. For a null string it returns
        /// null and sets n to init. Suffixes are tested by substring in the order in, cm, pt, mm,
        /// pc. Anything else is treated as px. Numbers use '.' as the decimal point whatever the
        /// machine's locale. An unparsable number gives 0.
        /// </summary>
        internal static string getUnits(string s, out float n, float init = 0)
        {
            if (s != null)
            {
                float temp = 0;
                if (s.Contains("in"))
                {
                    s = s.Replace("in", string.Empty);
                    float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                    // 1 in = 96 px = 25.4 mm.
                    n = temp * 96 / 3.7795F;
                    return "in";
                }

                if (s.Contains("cm"))
                {
                    s = s.Replace("cm", string.Empty);
                    float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                    n = temp * 10;
                    return "cm";
                }

                if (s.Contains("pt"))
                {
                    s = s.Replace("pt", string.Empty);
                    float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                    // 1 pt = 1.333 px, about 0.3528 mm.
                    n = temp * 1.333333333F / 3.7795F;
                    return "pt";
                }

                if (s.Contains("mm"))
                {
                    s = s.Replace("mm", string.Empty);
                    float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                    n = temp;
                    return "mm";
                }

                if (s.Contains("pc"))
                {
                    s = s.Replace("pc", string.Empty);
                    float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                    // 1 pc = 16 px, about 4.233 mm.
                    n = temp * 16 / 3.7795F;
                    return "pc";
                }

                s = s.Replace("px", string.Empty);
                float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp);
                // Plain numbers count as px: 37.795 gives 10 mm.
                n = temp / 3.7795F;
                return "px";
            }

            n = init;
            return null;
        }
    }
}
