/*
 * Turns an SVG text element into Vector outlines. The constructor reads position, offset,
 * rotation, font and length attributes plus id through getAttributes, and the caller must set the
 * text field before Parse. Parse builds vectors for the text through TextProperties, measures them
 * with getDim, rotates them, moves them to the x and y position and by dx and dy, and then applies
 * any transform. Copy clones the shape, its text included, on the same reader and node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PriraTor;


namespace SvgParser
{
    internal class Text : SvgShape
    {
        /// <summary>
        /// Text content. The constructor never sets it, so it must be assigned before Parse; Copy
        /// carries it over.
        /// </summary>
        public string text;
        private XmlReader reader;

        public Text(XmlReader reader, SvgNode node)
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
                // Times New Roman is used only when font-family is absent; any given name is
                // passed through unchanged.
                if (!attributes.TryGetValue("font-family", out string fontFamily))
                    fontFamily = "Times New Roman";
                attributes.TryGetValue("x", out string sx);
                attributes.TryGetValue("y", out string sy);
                attributes.TryGetValue("dx", out string sdx);
                attributes.TryGetValue("dy", out string sdy);
                attributes.TryGetValue("font-size", out string sFontSize);
                attributes.TryGetValue("textLength", out string slength);
                attributes.TryGetValue("rotate", out string srotate);
                // Each value becomes 0 when its attribute is missing, font-size included, which is
                // then passed to TextProperties as 0.
                getUnits(sx, out float x);
                getUnits(sy, out float y);
                getUnits(sdx, out float dx);
                getUnits(sdy, out float dy);
                getUnits(sFontSize, out float fontSize);
                getUnits(slength, out float length);
                getUnits(srotate, out float rotate);

                VectorList textVectors = new VectorList(new TextProperties(this.text, fontFamily, fontSize, length));
                // The measurement is taken before rotation, giving width, height and centre x and
                // y.
                float[] dim = getDim(textVectors);
                // A textLength of 0, whether given or missing, is replaced by the measured width.
                length = (length == 0 ? dim[0] : length);
                // Rotation, converted from degrees to radians, happens before any shift, so it
                // acts on the vectors as TextProperties placed them.
                textVectors.Rotate(rotate * Math.PI / 180);
                // With x=10, y=20, length 30, a centre y of 0 and font size 4 the shift is (25,
                // -18).
                textVectors.Shift((x + length / 2), -y + dim[3] + fontSize / 2);
                // dx and dy are applied as a separate relative move, with dy negated like y.
                textVectors.Shift(dx, -dy);
                Vectors = textVectors;

                if (attributes.ContainsKey("transform"))
                    Vectors = Transform.ApplyTransforms(Vectors, attributes["transform"]);
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Text.Parse(): {0}", ex.Message));
            }
        }

        public override void getAttributes()
        {
            try
            {
                // Vectors is reset here as well as in the constructor, so a repeated getAttributes
                // clears any parsed outline.
                Vectors = new VectorList();
                if (reader.Name == "text")
                {
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "x":
                            case "y":
                            case "dx":
                            case "dy":
                            case "rotate":
                            case "font-family":
                            case "font-size":
                            case "transform":
                            case "textLength":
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
                throw new SvgException(string.Format("Text.getAttributes(): {0}", ex.Message));
            }
        }


        public override SvgShape Copy()
        {
            try
            {
                // text is copied explicitly because the constructor does not set it; Vectors and
                // attributes are replaced with new objects made from this shape's.
                return new Text(reader, node)
                {
                    text = this.text,
                    Vectors = new VectorList(Vectors),
                    attributes = new Dictionary<string, string>(attributes)
                };
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Rect.Parse(): {0}", ex.Message));
            }
        }

        private float[] getDim(VectorList vectors)
        {
            try
            {
                // Width and height are taken as twice the distance from the extent's centre to its
                // first vector's start. A centre (5,2) with that point at (0,0) gives {10, 4, 5,
                // 2}.
                VectorList extent = new VectorList(new ExtentProperties(vectors, 2));
                float cx = extent.Center.X;
                float cy = extent.Center.Y;
                float w = Math.Abs((cx - extent.Element(0).Start.X)) * 2;
                float h = Math.Abs((cy - extent.Element(0).Start.Y)) * 2;
                return new float[] {w, h, cx, cy};
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Text.getWidth(): {0}", ex.Message));
            }
        }
    }
}
