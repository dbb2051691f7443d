/*
 * Turns an SVG polyline element into an open chain of Vector segments. The constructor stores the
 * reader and node and reads points, transform and id through getAttributes, which also registers
 * the node in PointerDict by id. Parse splits points into numbers, converts them to mm, joins each
 * consecutive pair of points with a Vector and then applies any transform; unlike a polygon, no
 * segment is added back to the start. Copy rebuilds a Polyline on the same reader and node with
 * copies of the vectors and attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PriraTor;

namespace SvgParser
{
    internal class Polyline : SvgShape
    {
        private XmlReader reader;

        public Polyline(XmlReader reader, SvgNode node)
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
                if (reader.Name == "polyline")
                {
                    // If the reader is not on a polyline element the dictionary is left as before,
                    // null for a new shape, and Parse then fails.
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "points":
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
                throw new SvgException(string.Format("Polyline.getAttributes(): {0}", ex.Message));
            }
        }

        public override void Parse()
        {
            try
            {
                // Resetting Vectors means a repeated Parse does not append segments to those of an
                // earlier run.
                Vectors = new VectorList();
                // Numbers are found by regex, so commas, spaces or nothing between them all work:
                // '1,2 3-4' yields 1, 2, 3 and -4.
                MatchCollection numbers = Regex.Matches(attributes["points"], "[-+]?(\\d*\\.\\d+|\\d+)([eE][-+]?\\d+)?");
                List<float> segment = new List<float>(4);
                foreach (var match in numbers)
                {
                    string stringValue = match.ToString();
                    if (!string.IsNullOrEmpty(stringValue))
                    {
                        // Scaled by 1/3.7795 like a px length in getUnits, so 37.795 becomes 10.
                        float value = Convert.ToSingle(stringValue, System.Globalization.CultureInfo.InvariantCulture) / 3.7795F;
                        if (segment.Count < 4) segment.Add(value);
                        else
                        {
                            // Once four numbers are held, the next number closes the pending
                            // segment and starts a new one at its end point, so consecutive
                            // segments share end points.
                            Vector vector = new Vector(segment.ElementAt(0), -segment.ElementAt(1), segment.ElementAt(2), -segment.ElementAt(3));
                            Vectors.Append(vector);
                            segment = new List<float>(4);
                            segment.Add(vector.End.X);
                            // Undo the Vector's y flip so segment stays in SVG orientation.
                            segment.Add(-vector.End.Y);
                            segment.Add(value);
                        }
                    }
                }

                // The loop must leave a full four-number segment; an odd count of numbers or a
                // single point makes ElementAt throw, reported as SvgException. Points '0,0 5,5'
                // give exactly one segment, (0,0)-(5,-5) after the y flip.
                Vector lastSegment = new Vector(segment.ElementAt(0), -segment.ElementAt(1), segment.ElementAt(2), -segment.ElementAt(3));
                Vectors.Append(lastSegment);

                // Any transform applies to all segments at once after the chain is built.
                if (attributes.ContainsKey("transform"))
                    Vectors = Transform.ApplyTransforms(Vectors, attributes["transform"]);
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Polyline.Parse(): {0}", ex.Message));
            }
        }

        public override SvgShape Copy()
        {
            try
            {
                // The constructor reruns getAttributes on the stored reader before the initializer
                // replaces Vectors and attributes with new objects built from this shape's.
                return new Polyline(reader, node)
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
