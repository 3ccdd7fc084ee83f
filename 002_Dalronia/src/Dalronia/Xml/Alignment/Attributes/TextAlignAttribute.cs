/*
 * Parses a text-align value by matching it against four keywords, each bound to its own integer
 * type code in the values map. Text that matches none of them is reported as invalid.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Layout.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class TextAlignAttribute: CssValueParser
	{
		#region Declarations
		public const int Center = 2;
		public const int Justify = 4;
		public const int Left = 5;
		public const int Right = 6;

		private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Center, "center",
			Justify, "justify",
			Left, "left",
			Right, "right");
		#endregion
		internal TextAlignAttribute(Tag name, Tag scope): base(name, scope)
		{
		}

		#region IAttribute Members

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Only the four keywords in values are tried. Unlike ParagraphAlignAttribute there is
			// no raw-text fallback, so anything else goes straight to ReportInvalidValue.
			if (!TryReadKeyword(context, node, values))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
		#endregion
	}
}
