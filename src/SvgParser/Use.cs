/*
 * Expands an SVG use element by reusing the geometry of another element found by id.
 * getAttributes, run from the constructor, keeps href, transform, x, y, width and height and
 * registers this node under its own id. Parse looks up the href target in PointerDict, attaches a
 * copy of it as the only child of this use's node, lets Parser.getVectors process that node,
 * detaches the child again, then shifts by x and negated y and applies the transform. The target
 * must already be registered in PointerDict when Parse runs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PriraTor;


namespace SvgParser
{
    internal class Use : SvgShape
    {
        private XmlReader reader;

        public Use(XmlReader reader, SvgNode node)
        {
            this.reader = reader;
            this.node = node;
            Vectors = new VectorList();
            getAttributes();
        }

        public override void Parse()
        {
            try
            {
                // A copy of a use parsed before carries its vectors; they are built again here.
                Vectors = new VectorList();
                attributes.TryGetValue("href", out string href);
                // A missing href leaves the string null, so Replace throws and Parse reports
                // SvgException; every '#' is removed, so '#logo' looks up 'logo'.
                href = href.Replace("#", string.Empty);
                attributes.TryGetValue("x", out string sx);
                attributes.TryGetValue("y", out string sy);
                attributes.TryGetValue("transform", out string transform);
                getUnits(sx, out float x);
                getUnits(sy, out float y);
                // Only ids registered by an earlier getAttributes can be found here.
                SvgNode referenced = PointerDict.get(href).Copy();
                referenced.Parent = node;
                // Any children this node had are replaced, so the copied target is the only
                // subtree Parser.getVectors walks.
                node.Children = new LinkedList<SvgNode>();
                node.Children.AddFirst(referenced);
                Parser.getVectors(node);
                // After Parse the node has no children, whatever it held before.
                node.Children = null;
                // The x and y offset comes before the transform, with y negated because SVG y
                // grows downward.
                Vectors.Shift(x, -y);
                if (!string.IsNullOrEmpty(transform))
                    Vectors = Transform.ApplyTransforms(Vectors, transform);
            }
            catch (Exception ex)
            {
                throw new SvgException(string.Format("Use.Parse(): {0}", ex.Message));
            }
        }

        public override void getAttributes()
        {
            try
            {
                if (reader.Name == "use")
                {
                    attributes = new Dictionary<string, string>();
                    while (reader.MoveToNextAttribute())
                        switch (reader.LocalName)
                        {
                            case "href":
                            case "transform":
                            case "x":
                            case "y":
                            case "width":
                            case "height":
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
                throw new SvgException(string.Format("Use.getAttributes(): {0}", ex.Message));
            }
        }


        public override SvgShape Copy()
        {
            try
            {
                // The constructor reruns getAttributes on the stored reader before the initializer
                // replaces Vectors and attributes with new objects made from this shape's.
                return new Use(reader, node)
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
