/*
 * Builds an element whose geometry comes from its x, y, width, height, rx and ry attributes, and
 * maps a tag to its rx or ry attribute; instances are made only through the static factory, since
 * the constructor is private.
 */
namespace Dalronia.Xml.Svg.Elements {
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using AttributeEntry = Dalronia.Xml.IAttribute;
	using KeywordFactory = Dalronia.Xml.AttributeFactory;
    using System;
    using System.Xml;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Layout;
    using Dalronia.Drawing;
    using Dalronia.Xml.Svg.Elements;
    using Dalronia.Xml.Markup.Core;

    internal class ContentElement : RenderableElement {

        private ContentElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : 
            base(context, parent, document) {
        }
        internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document) {
            return new ContentElement(context, parent, document);
        }

        public static AttributeEntry ResolveAttribute(SvgNode node, KeywordFactory tag) {
            // The choice rests only on the length of the tag's local name, not its text; one
            // length selects Ry, the next selects Rx, and every other length throws.
            switch (tag.LocalName.Length) {
                case 0x2A6:
                    return node.Attributes.Get((KeywordFactory)ISvgElement.Schema.Ry);
                case 0x2A7:
                    return node.Attributes.Get((KeywordFactory)ISvgElement.Schema.Rx);
                default:
                    throw new ArgumentException("Unknown tag", "tagA");
            }
        }

        public override void DefineAttributes() {
            // The third and fourth arguments are the far corner, not the size: x 10 with width 30
            // gives 40.
            styleList.CubicCurveTo(
                Get(ISvgElement.Schema.X),
                Get(ISvgElement.Schema.Y),
                Get(ISvgElement.Schema.X)+Get(ISvgElement.Schema.Width),
                Get(ISvgElement.Schema.Y)+Get(ISvgElement.Schema.Height),
                Get(ISvgElement.Schema.Rx),
                Get(ISvgElement.Schema.Ry)
            );
        }

    }
}
