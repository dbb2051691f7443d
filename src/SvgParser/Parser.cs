/*
 * Turns an SVG document into one VectorList centred on the origin. The file overload checks the
 * path and hands an open stream to the stream overload. That overload reads the XML into an
 * SvgNode tree, then walks the tree bottom-up so that each shape builds its vectors and appends
 * them to its parent. Last, it shifts the result so the centre of the extent sits at the origin.
 * The id dictionary in PointerDict and Global.segments are static, so they are shared by every
 * parse. Every exception leaves as an SvgException that carries only a message.
 */
using PriraTor;
using System;
using System.Collections.Generic;
using System.Linq;
using Xml = System.Xml;
using System.IO;
using System.Xml;

using System.Drawing.Drawing2D;

namespace SvgParser
{
    public class Parser
    {
        #region static members

        /// <summary>
        /// Reset to an empty list by the file overload and then set to its result; the stream
        /// overload never assigns it.
        /// </summary>
        public static VectorList svg;
        private static List<Use> use_elements = new List<Use>();

        #endregion

        #region methods

        /// <summary>
        /// Parse
        /// </summary>
        /// <param name="file">svg file</param>
        /// <param name="segments">segments to describe curves</param>
        /// <returns>VectorList</returns>
        public static VectorList Parse(string file, int segments)
        {
            Global.segments = segments;

            svg = new VectorList();

            try
            {
                // The check is case-sensitive, so "a.SVG" is rejected just like a missing file.
                if (File.Exists(file) && file.EndsWith(".svg"))
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        svg = Parse(stream, segments);
                    }

                    return svg;

                }

                // This is thrown inside the try, so the catch below wraps it again and its message
                // gets the prefix twice.
                throw new SvgException(String.Format("Parser.Parse(): The file {0} either cannot be found or isn't an SVG file.", file));
            }
            catch (Exception ex)
            {
                // No inner exception is passed, so the original exception type and stack trace do
                // not survive.
                throw new SvgException(String.Format("Parser.Parse(): {0}", ex.Message));
            }
        }

        public static VectorList Parse(Stream stream, int segments)
        {
            Global.segments = segments;

            try
            {
                VectorList vectors = new VectorList();
                // Ids left over from a parse that failed before its end would clash with this one.
                PointerDict.newDict();

                // A null XmlResolver stops external resources from being resolved;
                // WhitespaceHandling.None removes whitespace-only nodes; DtdProcessing.Parse lets
                // a DOCTYPE be processed instead of rejected.
                SvgTextReader reader = new SvgTextReader(stream, null);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.DtdProcessing = DtdProcessing.Parse;

                // The root has no parent, and its Parse is never called; its Vectors gather every
                // drawn shape.
                SvgNode root = new SvgNode
                {
                    shape = new Root(),
                    Parent = null,
                    Children = new LinkedList<SvgNode>()
                };

                // All nodes are created before any shape's Parse runs, which happens only in
                // getVectors.
                readSVG(reader, root);

                getVectors(root);

                PointerDict.newDict();
                //shift
                VectorList svg_extent = new VectorList(new ExtentProperties(root.shape.Vectors, 2));
                // Moves the centre of the extent to the origin: a centre of (30, -40) gives
                // Shift(-30, 40), one of (-30, 40) gives Shift(30, -40).
                root.shape.Vectors.Shift(-svg_extent.Center.X, -svg_extent.Center.Y);

                // The caller gets the root's list itself, not a copy and not the static svg field.
                return root.shape.Vectors;
            }
            catch (Exception ex)
            {
                throw new SvgException(String.Format("Parser.Parse(): {0}", ex.Message));
            }
        }


        /// <summary>
        /// Reads the nodes of one level in a loop; only svg, g and defs add a recursion level, so
        /// stack depth grows with the nesting of the document, not with its number of nodes.
        /// </summary>
        private static void readSVG(Xml.XmlReader reader, SvgNode parent)
        {
            while (reader.Read())
            {
                if (reader.NodeType == Xml.XmlNodeType.Element)
                {
                    // Unmatched elements are skipped but not their content. Their child shapes
                    // are read by this same reader and attached to the current parent.
                    switch (reader.Name)
                    {
                        case "svg":
                            SvgNode svg = new SvgNode { Parent = parent, Children = new LinkedList<SvgNode>() };
                            svg.shape = new Svg(reader, svg);
                            // The Svg constructor may leave the reader on an attribute, and
                            // ReadSubtree needs the reader on the element itself.
                            reader.MoveToElement();

                            Xml.XmlReader svgReader = reader.ReadSubtree();
                            // The first Read puts the subtree reader on the svg element itself.
                            // The loop in the recursive call then reads past that element, so it
                            // is not handled again. Reading the subtree also moves the outer
                            // reader forward, so its loop does not see these children a second
                            // time.
                            if (svgReader.Read())
                            {
                                readSVG(svgReader, svg);
                            }
                            // The node is added after its children are read, so sibling order
                            // still follows the document.
                            parent.Children.AddLast(svg);
                            break;
                        case "g":
                            SvgNode g = new SvgNode { Parent = parent, Children = new LinkedList<SvgNode>() };
                            g.shape = new Group(reader, g);
                            reader.MoveToElement();

                            Xml.XmlReader gReader = reader.ReadSubtree();
                            if (gReader.Read())
                            {
                                readSVG(gReader, g);
                            }
                            parent.Children.AddLast(g);
                            break;
                        case "defs":
                            // Shapes inside defs are read, so a use element finds them by id, but
                            // they hang on a node outside the tree and are not drawn.
                            Xml.XmlReader defsReader = reader.ReadSubtree();
                            if (defsReader.Read())
                            {
                                readSVG(defsReader, new SvgNode { shape = new Root(), Children = new LinkedList<SvgNode>() });
                            }
                            break;
                        case "circle":
                            // A null Children marks a leaf, which getVectors uses to stop
                            // descending.
                            SvgNode circle = new SvgNode { Parent = parent, Children = null };
                            circle.shape = new Circle(reader, circle);
                            parent.Children.AddLast(circle);
                            break;
                        case "ellipse":
                            SvgNode ellipse = new SvgNode { Parent = parent, Children = null };
                            ellipse.shape = new Ellipse(reader, ellipse);
                            parent.Children.AddLast(ellipse);
                            break;
                        case "path":
                            SvgNode path = new SvgNode { Parent = parent, Children = null };
                            path.shape = new Path(reader, path);
                            parent.Children.AddLast(path);
                            break;
                        case "rect":
                            SvgNode rect = new SvgNode { Parent = parent, Children = null };
                            rect.shape = new Rect(reader, rect);
                            parent.Children.AddLast(rect);
                            break;
                        case "line":
                            SvgNode line = new SvgNode { Parent = parent, Children = null };
                            line.shape = new Line(reader, line);
                            parent.Children.AddLast(line);
                            break;
                        case "polyline":
                            SvgNode polyline = new SvgNode { Parent = parent, Children = null };
                            polyline.shape = new Polyline(reader, polyline);
                            parent.Children.AddLast(polyline);
                            break;
                        case "polygon":
                            SvgNode polygon = new SvgNode { Parent = parent, Children = null };
                            polygon.shape = new Polygon(reader, polygon);
                            parent.Children.AddLast(polygon);
                            break;
                        case "use":
                            SvgNode use = new SvgNode { Parent = parent, Children = null };
                            use.shape = new Use(reader, use);
                            parent.Children.AddLast(use);
                            break;
                        case "text":
                            SvgNode text = new SvgNode { Parent = parent, Children = null };
                            // The object initializer runs after the constructor, so Text sees its
                            // attributes first. ReadString then gathers the element's text content
                            // up to the first child markup.
                            text.shape = new Text(reader, text) { text = reader.ReadString() };
                            parent.Children.AddLast(text);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree in post-order. For each child, its subtree is collected first, then the
        /// child's Parse runs, and then its Vectors are appended to the parent's. For root → g →
        /// (circle, rect): circle parses and joins g, rect parses and joins g, then g.Parse runs
        /// with both already in g's list, and g's vectors join root. The root's own Parse is never
        /// called.
        /// </summary>
        internal static void getVectors(SvgNode root)
        {
            if (root == null)
            {
                return;
            }
            int index = 0;
            // Leaves have null Children and skip the loop; for inner nodes the loop ends through
            // the break once index reaches the count.
            while (root.Children != null)
            {
                //iterate over children
                if (index >= root.Children.Count)
                {
                    break;
                }
                // ElementAt walks the LinkedList from its head each time, so n children cost about
                // n²/2 steps.
                SvgNode current = root.Children.ElementAt(index++);
                //recursively call on children
                getVectors(current);

                current.shape.Parse();

                root.shape.Vectors.Append(current.shape.Vectors);
            }
            return;
        }
        #endregion
    }

    /// <summary>
    /// A static map from string keys to nodes, shared by the whole process and replaced at the
    /// start and end of each stream parse.
    /// </summary>
    static class PointerDict
    {
        static Dictionary<string, SvgNode> dict = new Dictionary<string, SvgNode>();

        public static void add(string key, SvgNode node)
        {
            // Dictionary.Add throws ArgumentException when a key repeats, and the parse catch
            // turns that into an SvgException.
            dict.Add(key, node);
        }
        public static SvgNode get(string key)
        {
            // A missing key gives a new default SvgNode rather than null.
            SvgNode node = new SvgNode();
            if (dict.ContainsKey(key))
            {
                dict.TryGetValue(key, out node);
            }
            return node;
        }
        public static void newDict()
        {
            // A new dictionary replaces the old one, so nothing from an earlier parse stays
            // reachable through this class.
            dict = new Dictionary<string, SvgNode>();
        }
    } //END CLASS 'PointerDict'
}
