/*
 * Parses the version keywords v3, v3v4 and v4 into codes 0 to 2 and reports unmatched text as
 * invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class VersionType : EnumAttributeBase
	{
		public const int V3 = 0;
		public const int V3V4 = 1;
		public const int V4 = 2;

		/// <summary>
		/// The combined "v3v4" gets its own code, 1, between the two single versions, rather than a
		/// combination of the other two codes.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "v3",
			1, "v3v4",
			2, "v4"
			);

		internal VersionType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
