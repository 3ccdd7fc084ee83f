/*
 * Parses a text extent value. A length is tried first, then the keywords inherit or
 * use-font-metrics, and anything else is reported as invalid. The default is use-font-metrics, and
 * this constructor leaves Inherited as the base sets it.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	public class TextExtentAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int UseFontMetrics = 1;
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", UseFontMetrics, "use-font-metrics");

		internal TextExtentAttribute(Tag ownerTag, Tag tag) : base(ownerTag, tag)
		{
			InitialValue = keywords["use-font-metrics"];
		}

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadLength(data, context))
			{
				if (TryReadKeyword(data, context, keywords))
				{
					return;
				}
				ReportInvalidValue(data, context, line, tree);
			}
		}
	}
}
