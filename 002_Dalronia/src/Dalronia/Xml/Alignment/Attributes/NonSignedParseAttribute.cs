/*
 * Tries to read the attribute value as a color from CssColorTable.Colors, first from the raw input
 * and then from a buffer created from input.Normalize(). If neither read succeeds, the base parser
 * reports the value as invalid.
 */
using System;
using Dalronia.Xml.Html;

namespace Dalronia.Xml.Alignment.Attributes
{
	using HtmlDocument = Dalronia.Xml.XmlTree;
	using HtmlNode = Dalronia.Xml.IXmlNode;
	using ParseBuffer = Dalronia.Xml.ParseContext;
    internal class NonSignedParseAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        internal NonSignedParseAttribute(Tag tag, Tag alternateTag) : base(tag, alternateTag) { }

        public override void Parse(ParseBuffer input, HtmlNode node, System.Xml.IXmlLineInfo lineInfo, HtmlDocument document)
        {
            // The && short-circuits, so the normalized attempt runs only when the raw read fails.
            if (!TryReadColorComplete(input, node, Dalronia.Xml.Styles.CssColorTable.Colors)
                && !TryReadColorComplete(ParseBuffer.Create(input.Normalize()), node, Dalronia.Xml.Styles.CssColorTable.Colors))
            {
                base.ReportInvalidValue(input, node, lineInfo, document);
            }
        }
    }
}
