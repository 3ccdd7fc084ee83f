/*
 * Checks an XML attribute's value against NodeScopeAttribute.ScopeValues through the base enum
 * matcher, and sends any unmatched value to the base class's fallback handler.
 */
namespace Dalronia.Spreadsheet.Attributes
{
    using System.Xml;
    using Dalronia.n5889.n581C;
    using Dalronia.Xml;

    internal class AttributeParser : EnumAttributeBase
    {
        public AttributeParser() : base()
        {
        }

        internal AttributeParser(Tag Forattr, Tag Forelem) : base(Forattr, Forelem)
        {
        }

        public override void Parse( ParserContext parser, Dalronia.Xml.XmlNode Attr, IXmlLineInfo LineInfo, ParseContext nd )
        {
            // The fallback gets the line info and parse context, which the match attempt does not
            // receive.
            if ( ! base.TryParseEnumValue( parser, Attr, NodeScopeAttribute.ScopeValues ) )
                base.HandleUnmatchedValue( parser, Attr, LineInfo, nd);
        }
    }
}
