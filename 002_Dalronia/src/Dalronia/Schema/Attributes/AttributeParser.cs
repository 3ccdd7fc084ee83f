/*
 * Handles an attribute node by trying two base-class routines in turn, calling a fallback only
 * when both return false.
 */
using System.Security.Permissions;
using Dalronia.n34E6;
using Dalronia.n1A48;
using Dalronia.n1BCA;
using Dalronia.n1646;
using n714A = Dalronia.n714A.n6126;











namespace Dalronia.Schema.Attributes
{
	internal class AttributeParser : AttributeParserBase
	{
		public AttributeParser()
		{
		}

		internal AttributeParser(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.AttributeNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseErrorSink errors)
		{

			// n5060 runs only when n6D22 returns false, so swapping them changes which one handles
			// a node.
			if (!base.n6D22(context, node) && !base.n5060(context, node))
			{
				n34C3(context, node, lineInfo, errors);
			}
		}
	}
}
