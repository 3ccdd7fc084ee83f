/*
 * Maps the keywords begin, end and separate to 1, 2 and 3, and reports any other attribute value
 * through ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml;

#pragma warning disable 1591

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class FieldCharAttribute : EnumAttributeBase
	{
		public const int Begin = 1;
		public const int End = 2;
		public const int Separate = 3;

		/// <summary>
		/// The map starts at 1, so no keyword yields 0; keep each number equal to the matching
		/// constant above.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
			1, "begin",
			2, "end",
			3, "separate");

		internal FieldCharAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values)) ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
