/*
 * Parses an attribute as plain text, storing the context's text as a string attribute on the node
 * with no source position recorded.
 */
using Dalronia.Xml.Parsing;
using Dalronia.Xml.Parsing.Attributes;
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Schema.Attributes
{
	using ParseHandler = Dalronia.Xml.XmlTree;
	using ParserState = Dalronia.Xml.IXmlNode;
	using TagAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	class TextAttribute : TagAttribute
	{
		public TextAttribute()
		{
		}
        public TextAttribute(Tag start, Tag end)
            : base(start, end)
        { }
		
		
		public override void Parse(ParseContext context, ParserState state, IXmlLineInfo lineInfo, ParseHandler handler)
		{
            // Keyed by this parser instance, as in the flag attribute's parse.
            state.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(context.ToString());
		}
	}
}
