/*
 * Parses a break attribute from six keywords and defaults to "auto". A valid value also sets the
 * 32 bit of the node's Depth through ApplyFlags; an invalid one is reported and sets no flag.
 */
using Dalronia.Xml;
using Tag = Dalronia.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	using PropertyValue = Dalronia.Xml.IAttribute;
	public class BreakAttribute2 : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Column = 2;
		public const int Page = 3;
		public const int EvenPage = 4;
		public const int OddPage = 5;
		
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMap(0, "inherit", 1, "auto", 2, "column", 3, "page", 4, "even-page", 5, "odd-page");

		internal BreakAttribute2(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			defaultValue = values["auto"];
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
				// The early return keeps ApplyFlags from marking a node whose value was rejected.
				return;
			}
			ApplyFlags(node);
		}

		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth |= 32;
		}
	}
}
