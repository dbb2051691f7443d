/*
 * Deep-copies one node of a shape tree. Copy clones the shape, points the cloned shape back at the
 * new node, then copies each child recursively in list order and sets the child's Parent to the
 * new node; the copy's own Parent stays null. Any exception is rethrown as SvgException carrying
 * only its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SvgParser
{
    public class SvgNode
    {
        public SvgShape shape;
        public SvgNode Parent;
        public LinkedList<SvgNode> Children;

        public SvgNode Copy()
        {
            try
            {
                SvgNode node = new SvgNode();
                node.shape = this.shape.Copy();
                // A null Children list stays null in the copy, so a leaf copies as a leaf.
                node.Children = this.Children != null ? new LinkedList<SvgNode>() : null;
                node.shape.node = node;
                int i = 0;
                while (this.Children != null && i < this.Children.Count)
                {
                    SvgNode child = this.Children.ElementAt(i++).Copy();
                    child.Parent = node;
                    // AddLast keeps the children in the order of the source list.
                    node.Children.AddLast(child);
                }
                return node;
            }
            catch (Exception e)
            {
                throw new SvgException($"SvgNode.Copy(): {e.Message}");
            }
        }
    }
}
