/*
 * Reads a direction attribute that accepts one of eight short keywords or, failing those, whatever
 * ParseHex accepts. The value is reported invalid only when both readers reject it.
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

	public class DirectionAttribute3 : EnumAttributeBase
	{
		/// <summary>
		/// Entries alternate number then keyword: l, u, r and d, followed by the four two-letter
		/// corner combinations.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"l",
			0,
			"u",
			0,
			"r",
			0,
			"d",
			0,
			"lu",
			0,
			"ru",
			0,
			"ld",
			0,
			"rd"
		});
		public const int Left = 0;
		public const int Up = 0;
		public const int Right = 0;
		public const int Down = 0;
		public const int UpLeft = 0;
		public const int UpRight = 0;
		public const int DownLeft = 0;
		public const int DownRight = 0;

		internal DirectionAttribute3(Tag elementTag, Tag attributeTag) :
			base(elementTag, attributeTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The && short-circuits, so ParseHex runs only after the keyword lookup fails. A text
			// that matches a keyword is never handed to ParseHex.
			if (!TryReadKeyword(context, node, values) && !ParseHex(context, node))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
