/*
 * Parses an attribute value that must be one of four keywords, mapping blank, drill, formatting
 * and formula to the numbers 0 to 3. When TryReadKeyword finds no match, the value goes to
 * ReportInvalidValue instead.
 */
using Dalronia.Collections;
using Dalronia.Xml;

#pragma warning disable 1591

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class CellDisplayAttribute : EnumAttributeBase
	{
		public const int Blank = 0;
		public const int Drill = 1;
		public const int Formatting = 2;
		public const int Formula = 3;

		/// <summary>
		/// Each number here must equal the constant of the same name above, because the map pairs
		/// every keyword with exactly one number.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
			0, "blank",
			1, "drill",
			2, "formatting",
			3, "formula");

		internal CellDisplayAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values)) ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
