/*
 * Stores an attribute's text with its source line and column, and sets one bit in the node's
 * flags.
 */
using System;
using Dalronia.Xml.Parsing.Attributes;
using Dalronia.Xml.Attributes;
using System.Xml;


namespace Dalronia.Xml.Parsing
{
	using ParseHandler = Dalronia.Xml.XmlTree;
	using ParserState = Dalronia.Xml.IXmlNode;
	using TagAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	class FlagAttribute : TagAttribute
	{
		public FlagAttribute()
		{
		}
        public FlagAttribute(Attributes.Tag start, Attributes.Tag end)
            : base(start, end)
        { }
		
		
		public override void Parse(ParseContext context, ParserState state, IXmlLineInfo lineInfo, ParseHandler handler)
		{
            // Keyed by this parser instance; the line and column come from the handler's current
            // location.
            state.Attributes[this] = new Dalronia.Xml.Attributes.LocatedTextAttribute(context.ToString(), handler.LineNumber, handler.LinePosition);
		}

        public override void ApplyFlags(ParserState state)
        {
            // The OR leaves other flag bits set, so repeat calls change nothing.
            state.Flags |= 512;
        }
	}
}
