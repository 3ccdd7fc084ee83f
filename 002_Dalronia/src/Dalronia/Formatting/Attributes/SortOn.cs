/*
 * Parses a sort-criterion keyword (cellColor, fontColor, icon or value) into codes 0 to 3 and
 * reports others as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class SortOn : EnumAttributeBase
	{
		public const int CellColor = 0;
		public const int FontColor = 1;
		public const int Icon = 2;
		public const int Value = 3;

		/// <summary>
		/// Each number here must equal the constant of the same name, so "icon" yields 2 just as
		/// Icon does.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "cellColor",
			1, "fontColor",
			2, "icon",
			3, "value"
			);

		internal SortOn(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
