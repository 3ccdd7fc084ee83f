/*
 * Parses an attribute by trying two checks in order, passing it to a third handler only when
 * neither returns true.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Schema.Attributes
{
	internal class FallbackAttributeParser : AttributeParserBase
	{
		public FallbackAttributeParser()
		{
		}

		internal FallbackAttributeParser(Tag ownerTag, Tag targetTag) : base(ownerTag, targetTag)
		{
		}

		public override void Parse(ParseContext context, AttributeNode attribute, IXmlLineInfo lineInfo, ParseErrorSink errorSink)
		{
			// Short-circuiting means n6D22 runs only after n504E returns false.
			if (!n504E(context, attribute) && !n6D22(context, attribute))
			{
				n34C3(context, attribute, lineInfo, errorSink);
			}
		}
	}
}
