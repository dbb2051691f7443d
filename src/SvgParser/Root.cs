/*
 * Provides a shape with no element behind it: it starts with an empty VectorList, reads no
 * attributes and parses nothing, so attributes stays null, and Copy returns a fresh Root without
 * this one's vectors.
 */
using System;

namespace SvgParser
{
    internal class Root : SvgShape
    {
        public Root()
        {
            Vectors = new PriraTor.VectorList();
        }

        public override void Parse()
        {
        }

        public override void getAttributes()
        {
        }

        public override SvgShape Copy()
        {
            try
            {
                return new Root();
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Parse(): {0}", ex.Message));
            }
        }
    }
}
