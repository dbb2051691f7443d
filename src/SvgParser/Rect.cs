/*
 * Turns an SVG rect element into Vector outlines in mm, with y negated. The constructor reads the
 * geometry, corner radii, transform and id through getAttributes and registers the node in
 * PointerDict by id. Parse converts each length with getUnits, treating missing ones as 0; with no
 * radius it builds a plain box and centres it on the rectangle, otherwise it appends four straight
 * edges and then four corner arcs from SvgArcSegment, and in both cases it ends by applying any
 * transform. Copy creates a Rect on the same reader and node and gives it copies of the vectors
 * and attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using PriraTor;


namespace SvgParser
{
    public class Rect : SvgShape
    {
        private XmlReader reader;

        public Rect(XmlReader reader, SvgNode node)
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
                // Attributes are collected only when the reader sits on a rect element; otherwise
                // the dictionary is left as it was.
                if (reader.Name == "rect")
                {
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "width":
                            case "height":
                            case "rx":
                            case "ry":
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
                throw new SvgException(string.Format("Rect.getAttribute(): {0}", ex.Message));
            }
        }


        public override void Parse()
        {
            try
            {
                Vectors = new VectorList();
                // TryGetValue leaves the string null for a missing attribute, and getUnits then
                // gives the default 0, so an absent x, y, width or height counts as 0.
                attributes.TryGetValue("x", out string sx);
                attributes.TryGetValue("y", out string sy);
                attributes.TryGetValue("width", out string sw);
                attributes.TryGetValue("height", out string sh);
                getUnits(sx, out float x, 0);
                getUnits(sy, out float y, 0);
                getUnits(sw, out float w, 0);
                getUnits(sh, out float h, 0);
                attributes.TryGetValue("rx", out string srx);
                attributes.TryGetValue("ry", out string sry);
                getUnits(srx, out float rx, 0);
                getUnits(sry, out float ry, 0);
                // Only when both radii are 0, including when both are absent, is the
                // square-cornered box used.
                if (rx == 0 && ry == 0)
                {

                    Vectors = new VectorList(new BoxProperties(w, h));
                    // Puts the box centre at x + w/2 and -(y + h/2), negated because SVG y grows
                    // downward. With x=5, y=10, w=20, h=4 that is (15, -12).
                    Vectors.Shift(x + w / 2, -y - h / 2);
                }
                else
                {
                    // A single given radius is used for both axes, so rx=3 alone gives ry=3.
                    rx = (rx == 0 ? ry : rx);
                    ry = (ry == 0 ? rx : ry);
                    // These RectangleF values act only as X/Y holders for edge end points, in SVG
                    // orientation; y is negated when each Vector and arc is made.
                    RectangleF rect, horizontalStart, verticalStart, horizontalEnd, verticalEnd;
                    rect = new RectangleF();
                    horizontalStart = new RectangleF();
                    verticalStart = new RectangleF();
                    horizontalEnd = new RectangleF();
                    verticalEnd = new RectangleF();
                    // From here rx and ry hold the full width and height of a corner's ellipse
                    // box, twice the radius, capped at w and h so that opposite corners cannot
                    // overlap; their halves are the radii again. With w=20, h=10 and rx=2 both
                    // become 4.
                    rx = Math.Min(rx * 2, w);
                    ry = Math.Min(ry * 2, h);
                    PointF topLeft = new PointF(x, y);
                    // The Min and Max against the midpoint keep each straight edge from reversing;
                    // when rx equals w the top edge shrinks to a single point at x + w/2.
                    // Continuing the example with x=y=0, the top edge is (2,0)-(18,0).
                    horizontalStart.X = Math.Min(topLeft.X + rx / 2, topLeft.X + w * 0.5F);
                    horizontalStart.Y = topLeft.Y;
                    horizontalEnd.X = Math.Max((topLeft.X + w) - rx / 2, topLeft.X + w * 0.5F);
                    horizontalEnd.Y = horizontalStart.Y;
                    Vectors.Append(new Vector(horizontalStart.X, -horizontalStart.Y, horizontalEnd.X, -horizontalEnd.Y));
                    // Right edge, top to bottom: (20,-2)-(20,-8) in the example.
                    verticalStart.X = (topLeft.X + w);
                    verticalStart.Y = Math.Min(topLeft.Y + ry / 2, topLeft.Y + h * 0.5F);
                    verticalEnd.X = verticalStart.X;
                    verticalEnd.Y = Math.Max((topLeft.Y + h) - ry / 2, topLeft.Y + h * 0.5F);
                    Vectors.Append(new Vector(verticalStart.X, -verticalStart.Y, verticalEnd.X, -verticalEnd.Y));
                    // Bottom edge, right to left: (18,-10)-(2,-10) in the example.
                    horizontalStart.X = Math.Max((topLeft.X + w) - rx / 2, topLeft.X + w * 0.5F);
                    horizontalStart.Y = topLeft.Y + h;
                    horizontalEnd.X = Math.Min(topLeft.X + rx / 2, topLeft.X + w * 0.5F);
                    horizontalEnd.Y = horizontalStart.Y;
                    Vectors.Append(new Vector(horizontalStart.X, -horizontalStart.Y, horizontalEnd.X, -horizontalEnd.Y));
                    // Left edge, bottom to top: (0,-8)-(0,-2) in the example. The corner arcs are
                    // appended only after all four edges, so the list does not run as one
                    // continuous path.
                    verticalStart.X = topLeft.X;
                    verticalStart.Y = Math.Max(topLeft.Y + h - ry / 2, topLeft.Y + h * 0.5F);
                    verticalEnd.X = verticalStart.X;
                    verticalEnd.Y = Math.Min(topLeft.Y + ry / 2, topLeft.Y + h * 0.5F);
                    Vectors.Append(new Vector(verticalStart.X, -verticalStart.Y, verticalEnd.X, -verticalEnd.Y));

                    PointF corner = topLeft;
                    rect.Width = rx;
                    rect.Height = ry;
                    // Top-left arc, from the left edge's upper end (0,-2) to the top edge's start
                    // (2,0) in the example, with radii rx/2 and ry/2.
                    SvgArcSegment arc = new SvgArcSegment(new PointF(corner.X, -corner.Y - ry / 2), rx / 2, ry / 2, 0,
                                                          SvgArcSize.Small, SvgArcSweep.Negative,
                                                          new PointF(corner.X + rx / 2, -corner.Y), Global.segments);

                    Vectors.Append(arc.Vector_List);
                    // corner is the top-left corner of the arc's rx by ry bounding box in SVG
                    // orientation, not the arc's centre.
                    corner = new PointF(topLeft.X + w - rx, topLeft.Y);
                    // Top-right arc on corner (16,0): from the top edge's end (18,0) to the right
                    // edge's start (20,-2).
                    arc = new SvgArcSegment(new PointF(corner.X + rx / 2, -corner.Y), rx / 2, ry / 2, 0,
                                                          SvgArcSize.Small, SvgArcSweep.Negative,
                                                          new PointF(corner.X + rx, -corner.Y - ry / 2), Global.segments);

                    Vectors.Append(arc.Vector_List);
                    corner = new PointF(topLeft.X + w - rx, topLeft.Y + h - ry);
                    // Bottom-right arc on corner (16,6): from (20,-8) to (18,-10).
                    arc = new SvgArcSegment(new PointF(corner.X + rx, -corner.Y - ry / 2), rx / 2, ry / 2, 0,
                                                          SvgArcSize.Small, SvgArcSweep.Negative,
                                                          new PointF(corner.X + rx / 2, -corner.Y - ry), Global.segments);

                    Vectors.Append(arc.Vector_List);
                    corner = new PointF(topLeft.X, topLeft.Y + h - ry);
                    // Bottom-left arc on corner (0,6): from (2,-10) to (0,-8).
                    arc = new SvgArcSegment(new PointF(corner.X + rx / 2, -corner.Y - ry), rx / 2, ry / 2, 0,
                                                          SvgArcSize.Small, SvgArcSweep.Negative,
                                                          new PointF(corner.X, -corner.Y - ry / 2), Global.segments);

                    Vectors.Append(arc.Vector_List);
                }

                // The transform is applied to the finished outline, after conversion to mm and the
                // y flip.
                if (attributes.ContainsKey("transform"))
                    Vectors = Transform.ApplyTransforms(Vectors, attributes["transform"]);
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Parse(): {0}", ex.Message));
            }
        }

        public override SvgShape Copy()
        {
            try
            {
                // The constructor reruns getAttributes on the stored reader; the initializer then
                // replaces Vectors and attributes with new objects made from this shape's.
                return new Rect(reader, node)
                {
                    Vectors = new VectorList(Vectors),
                    attributes = new Dictionary<string, string>(attributes)
                };
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Copy(): {0}", ex.Message));
            }
        }
    }
}
