namespace Dalronia.Xml.Svg.Elements {
	using KeywordFactory = Dalronia.Xml.AttributeFactory;
    using System;
    using System.Xml;
    using Dalronia.Formatting;
    using Dalronia.Formatting.Layout;
    using Dalronia.Drawing;
    using Dalronia.Xml.Svg.Elements;
    using Dalronia.Xml.Markup.Core;
    using Dalronia.Formatting.Contents.Positions;

    internal class ContentElement : RenderableElement {

        private ContentElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : 
            base(context, parent, document) {
        }
        internal static ISvgElement Create(SvgElementContext context, SvgNode parent, SvgDocumentContext document) {
            return new ContentElement(context, parent, document);
        }

        /// <summary>
        /// Dispatches on the length of the local name, not its text. Any length other than the two
        /// handled throws ArgumentException.
        /// </summary>
        public static AttributeEntry ResolveAttribute(SvgNode node, KeywordFactory tag) {
            switch (tag.LocalName.Length) {
                case 0x2A6:
                    return node.Attributes.Get((KeywordFactory)ISvgElement.names.Ry);
                case 0x2A7:
                    return node.Attributes.Get((KeywordFactory)ISvgElement.names.Rx);
                default:
                    throw new ArgumentException("Unknown tag", "tagA");
            }
        }

        /// <summary>
        /// The far corner is x+width, y+height, so x 10 with width 30 gives a right edge of 40. Rx
        /// and ry are passed through as given.
        /// </summary>
        public override void DefineAttributes() {
            styleList.AddRoundedRect(
                Get(ISvgElement.names.X),
                Get(ISvgElement.names.Y),
                Get(ISvgElement.names.X)+Get(ISvgElement.names.Width),
                Get(ISvgElement.names.Y)+Get(ISvgElement.names.Height),
                Get(ISvgElement.names.Rx),
                Get(ISvgElement.names.Ry)
            );
        }

    }
}
