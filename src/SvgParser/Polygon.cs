/*
 * Turns an SVG polygon element into a closed chain of Vector edges. The constructor reads the
 * element's points, transform and id attributes from the XmlReader and registers the node in
 * PointerDict under its id. Parse pairs the numbers in points into consecutive edges, adds an edge
 * back to the first point and then applies any transform. Copy builds a new Polygon on the same
 * reader and node and gives it copies of this shape's vectors and attributes. Each failure is
 * rethrown as SvgException with a method name in its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PriraTor;

namespace SvgParser
{
    internal class Polygon : SvgShape
    {
        private XmlReader reader;

        public Polygon(XmlReader reader, SvgNode node)
        {
            this.node = node;
            this.reader = reader;
            Vectors = new VectorList();
            getAttributes();
        }

        public override void getAttributes()
        {
            try
            {
                if (reader.Name == "polygon")
                {
                    // When the reader is not on a polygon element, attributes keeps its earlier
                    // value, which is null for a new shape, and Parse then fails on it.
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "points":
                            case "transform":
                                attributes.Add(reader.LocalName, reader.Value);
                                break;
                            case "id":
                                // Registering the id lets a use element find this node through
                                // PointerDict.
                                PointerDict.add(reader.Value, node);
                                attributes.Add(reader.LocalName, reader.Value);
                                break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Polygon.getAttributes(): {0}", ex.Message));
            }
        }

        public override void Parse()
        {
            try
            {
                Vectors = new VectorList();
                // A points attribute is required: without it the lookup throws
                // KeyNotFoundException, reported as SvgException.
                MatchCollection numbers = Regex.Matches(attributes["points"], "[-+]?(\\d*\\.\\d+|\\d+)([eE][-+]?\\d+)?");
                List<float> segment = new List<float>(4);
                // segment holds x1, y1, x2, y2 of the pending segment in SVG orientation. y is negated
                // only when a Vector is built.
                foreach (var match in numbers)
                {
                    string stringValue = match.ToString();
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        // Values are divided by 3.7795 just as getUnits does for px, so
                        // coordinates end up in mm.
                        float value = Convert.ToSingle(stringValue, System.Globalization.CultureInfo.InvariantCulture) / 3.7795F;
                        if (segment.Count < 4) segment.Add(value);
                        else
                        {
                            // Reached on each number after a segment is full: the segment becomes
                            // an edge and the new segment starts at that edge's end. For points
                            // '0,0 10,0 10,10' the fifth number yields edge (0,0)-(10,0) and
                            // segment [10,0,10], which the sixth number completes.
                            Vector vector = new Vector(segment.ElementAt(0), -segment.ElementAt(1), segment.ElementAt(2), -segment.ElementAt(3));
                            Vectors.Append(vector);
                            segment = new List<float>(4);
                            segment.Add(vector.End.X);
                            segment.Add(-vector.End.Y);
                            segment.Add(value);
                        }
                    }
                }

                // The final segment must hold four numbers; an odd count of numbers or fewer than
                // two points leaves it short, ElementAt throws and Parse reports SvgException. In
                // the example this edge is (10,0)-(10,-10).
                Vector lastEdge = new Vector(segment.ElementAt(0), -segment.ElementAt(1), segment.ElementAt(2), -segment.ElementAt(3));
                // With only two points Vectors is still empty, so the closing edge runs back to
                // the last edge's own start; otherwise it ends at the first edge's start,
                // (10,-10)-(0,0) in the example.
                Vector closingEdge = new Vector(lastEdge.End, Vectors.Count > 0 ? Vectors.Element(0).Start : lastEdge.Start);
                Vectors.Append(lastEdge);
                Vectors.Append(closingEdge);

                // The transform acts on the whole outline, after the closing edge is added.
                if (attributes.ContainsKey("transform"))
                    Vectors = Transform.ApplyTransforms(Vectors, attributes["transform"]);
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Polygon.Parse(): {0}", ex.Message));
            }
        }

        public override SvgShape Copy()
        {
            try
            {
                // The constructor reruns getAttributes on the stored reader; the initializer then
                // overwrites Vectors and attributes, so the clone holds its own dictionary built
                // from this one's entries.
                return new Polygon(reader, node)
                {
                    Vectors = new VectorList(Vectors),
                    attributes = new Dictionary<string, string>(attributes)
                };
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Parse(): {0}", ex.Message));
            }
        }
    }
}
