/*
 * Two attribute parsers, each running one inherited check on an attribute and passing the
 * attribute, its line information and the error sink to n34C3 only when that check returns false.
 */
#region using...
using System.Xml;
#endregion using...

namespace Dalronia.Schema.Attributes
{
	internal class AnyAttributeParser : AttributeParserBase
	{
		public AnyAttributeParser() { }

		internal AnyAttributeParser(Tag vTagSrc, Tag vTagDst) : base(vTagSrc, vTagDst) { }

		public override void Parse(ParseContext vContext, Xml.AttributeNode vAttr, IXmlLineInfo vLineInfo, Xml.ParseErrorSink vMessageObject)
		{
			// The two parsers differ only in this check, n5060 here and n738F below; both share
			// the n34C3 fallback.
			if (!n5060(vContext, vAttr))
				n34C3(vContext, vAttr, vLineInfo, vMessageObject);
		}
	}

	internal class AttributeGroupParser : AttributeParserBase
	{
		public AttributeGroupParser() { }

		internal AttributeGroupParser(Tag vTagSrc, Tag vTagDst) : base(vTagSrc, vTagDst) { }

		public override void Parse(ParseContext vContext, Xml.AttributeNode vAttr, IXmlLineInfo vLineInfo, Xml.ParseErrorSink vMessageObject)
		{
			if (!n738F(vContext, vAttr))
				n34C3(vContext, vAttr, vLineInfo, vMessageObject);
		}
	}
}
