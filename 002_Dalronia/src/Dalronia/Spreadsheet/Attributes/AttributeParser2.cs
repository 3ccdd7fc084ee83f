/*
 * Subclasses EnumAttributeBase and overrides Parse to try the inherited n3F84 and n3F96 on a node
 * in turn, falling back to n23AB.
 */
using Dalronia.n5619.n8DC4;

namespace Dalronia.Spreadsheet.Attributes
{
	internal class AttributeParser2 : EnumAttributeBase
	{
		public AttributeParser2()
		{
		}

		internal AttributeParser2(Tag firstTag, Tag secondTag)
			: base(firstTag, secondTag)
		{
		}

		public override void Parse(ParserContext context, Dalronia.Xml.XmlNode node,
			System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext)
		{
			// n3F96 runs only when n3F84 returns false, and n23AB runs only when both return
			// false.
			if (!n3F84(context, node) && !n3F96(context, node))
			{
				n23AB(context, node, lineInfo, parseContext);
			}
		}
	}
}
