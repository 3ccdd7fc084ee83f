/*
 * Defines only a constructor passing owner, parent and format to LayoutNode.
 */
using Dalronia.Xml.MathML;

namespace Dalronia.Xml.Formula.Layout
{
    class SpacerNode : LayoutNode
    {
        public SpacerNode(MathElement owner, LayoutNode parent, RowBox format)
            : base(owner, parent, format)
        {

        }
    }
}
