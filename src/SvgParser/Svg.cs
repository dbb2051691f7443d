/*
 * Handles an svg element as a container shape. The constructor reads width, height, x, y,
 * transform and id from the reader and registers the node in PointerDict by id; attributes stays
 * null if the reader is on another element. Parse builds no vectors of its own: it fits whatever
 * Vectors holds to the width and height, shifts it by x and negated y, and applies any transform.
 * The helpers read plain numbers from a string and find the side lengths of a four-vector
 * rectangle, and Copy clones the shape on the same reader and node.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using PriraTor;

namespace SvgParser
{
    internal class Svg : SvgShape
    {
        private XmlReader reader;

        public Svg(XmlReader reader, SvgNode node)
        {
            this.node = node;
            this.reader = reader;
            Vectors = new VectorList();
            getAttributes();
        }

        public override void Parse()
        {
            try
            {
                // A null attributes means getAttributes did not see an svg element, and Parse then
                // leaves Vectors unchanged.
                if (attributes != null)
                {
                    attributes.TryGetValue("width", out string sw);
                    attributes.TryGetValue("height", out string sh);
                    attributes.TryGetValue("x", out string sx);
                    attributes.TryGetValue("y", out string sy);
                    // A missing width, height, x or y converts to 0, so an svg without x and y is
                    // not shifted.
                    getUnits(sw, out float w);
                    getUnits(sh, out float h);
                    getUnits(sx, out float x);
                    getUnits(sy, out float y);
                    // Fitting comes before the shift, so x and y move the already fitted result; y
                    // is negated because SVG y grows downward.
                    Vectors.Fit(w, h);
                    Vectors.Shift(x, -y);

                    if (attributes.ContainsKey("transform"))
                        Vectors = Transform.ApplyTransforms(Vectors, attributes["transform"]);
                }
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Svg.Parse(): {0}", ex.Message));
            }
        }

        public override void getAttributes()
        {
            try
            {
                if (reader.Name == "svg")
                {
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "width":
                            case "height":
                            case "x":
                            case "y":
                            case "transform":
                                attributes.Add(reader.LocalName, reader.Value);
                                break;
                            case "id":
                                PointerDict.add(reader.Value, node);
                                attributes.Add(reader.LocalName, reader.Value);
                                break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Svg.getAttributes(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Numbers may start with a decimal point and carry an exponent. They are returned
        /// unscaled, in file units, without the mm conversion.
        /// </summary>
        private List<float> getValues(string vals)
        {
            try
            {
                List<float> values = new List<float>();

                // The pattern splits on anything that is not part of a number: '1e2,.5' gives 100
                // and 0.5.
                MatchCollection numbers = Regex.Matches(vals, "[+-]?(\\d*\\.\\d+|\\d+)([eE][+-]?\\d+)?");
                foreach (var match in numbers)
                {
                    string stringValue = match.ToString();
                    if (!string.IsNullOrEmpty(stringValue))
                        values.Add(Convert.ToSingle(stringValue, System.Globalization.CultureInfo.InvariantCulture));
                }

                return values;
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Svg.getValues(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the Length of the first vertical vector, one with equal X and different Y, and
        /// -1 when the list does not hold exactly four vectors or none is vertical. For a box with
        /// the edge (20,0)-(20,-10) it returns that edge's Length.
        /// </summary>
        private float getRectHeight(VectorList rect)
        {
            try
            {
                if (rect.Count == 4)
                    for (int i = 0; i < rect.Count; i++)
                    {
                        Vector cur = rect.Element(i);
                        // Start and End are compared exactly, so an edge that is only nearly
                        // vertical after rounding does not count.
                        if (cur.Start.X == cur.End.X && cur.Start.Y != cur.End.Y) return cur.Length;
                    }

                return -1F;
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Svg.getRectHeight(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Mirror of getRectHeight: the Length of the first horizontal vector, with equal Y and
        /// different X, or -1 unless there are exactly four vectors and one of them is horizontal.
        /// </summary>
        private float getRectWidth(VectorList rect)
        {
            try
            {
                if (rect.Count == 4)
                    for (int i = 0; i < rect.Count; i++)
                    {
                        Vector cur = rect.Element(i);
                        if (cur.Start.Y == cur.End.Y && cur.Start.X != cur.End.X) return cur.Length;
                    }

                return -1F;
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Svg.getRectWidth(): {0}", ex.Message));
            }
        }

        public override SvgShape Copy()
        {
            try
            {
                // The clone gets its own attribute dictionary after the constructor rereads the
                // reader, or none when this shape has none.
                return new Svg(reader, node)
                {
                    Vectors = new VectorList(Vectors),
                    attributes = attributes != null ? new Dictionary<string, string>(attributes) : null
                };
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Parse(): {0}", ex.Message));
            }
        }
    }
}
