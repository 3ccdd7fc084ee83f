/*
 * Writes an element through a writer: begin, a style block, content, close and end, then visits
 * its children.
 */
using Dalronia.Xml.Elements;

namespace Dalronia.Xml.Elements
{
	using IElementContext = Dalronia.Xml.QualifiedName;
	using INodeInfo = Dalronia.Xml.IXmlNode;
	using IElementSettings = Dalronia.Xml.XmlTree;
    class StyledElement : ElementBase
    {
        private StyledElement(IElementContext context, INodeInfo node, IElementSettings settings) : base(context, node, settings) { }
        internal static IElement Create(IElementContext context, INodeInfo node, IElementSettings settings)
        {
            return new StyledElement(context, node, settings);
        }
        public override void Accept(IElementWriter writer) {
            writer.Begin(this);
            writer.BeginStyle();
            // Fill and stroke receive one default style by reference, so stroke sees any change
            // fill makes.
            Dalronia.Drawing.PaintStyle b = Dalronia.Drawing.PaintStyle.Default;
            writer.ApplyFill(ref b);
            writer.ApplyStroke(ref b);
            writer.EndStyle();
            writer.WriteContent();
            writer.Close();
            writer.End(this);
            // Children are visited only after End has been called for this element.
            AcceptChildren(writer);
        }
    }
}
