/*
 * Reads an alignment keyword from a node and turns it into one of six integer codes. Parse hands
 * the keyword map to the base lookup and reports the value as invalid when no keyword matches.
 */
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class Alignment : EnumAttributeBase
	{
		public const int Bottom = 0;
		public const int Center = 1;
		public const int Left = 2;
		public const int Middle = 3;
		public const int Right = 4;
		public const int Top = 5;

		/// <summary>
		/// Each number here equals the constant with the same meaning, so "middle" yields 3, the
		/// same as Middle.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "bottom",
			1, "center",
			2, "left",
			3, "middle",
			4, "right",
			5, "top"
			);

		internal Alignment(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
