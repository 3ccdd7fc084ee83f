/*
 * Reads a sides attribute that is limited to all, left, none and right. Any unmatched value goes
 * to the base class's invalid-value report.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using NamedValueAttribute = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System.Xml;

	public class SidesAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Each number precedes its keyword, and the numbers follow the alphabetical keyword order:
		/// all is 0, left 1, none 2 and right 3, the same values as the constants below.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"all",
			1,
			"left",
			2,
			"none",
			3,
			"right"
		});
		public const int All = 0;
		public const int Left = 1;
		public const int None = 2;
		public const int Right = 3;

		internal SidesAttribute(Tag elementTag, Tag attributeTag) :
			base(elementTag, attributeTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
