/*
 * Parses an ordering attribute by matching its value against two keywords, each mapped to an index
 * constant. A value matching neither is reported as invalid, and the default is the numeric entry.
 */
using Dalronia.Collections;
using Dalronia.Formatting;
using Tag = Dalronia.Tag;
using System.Xml;
using Dalronia.Xml.Svg;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using KeywordValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	/// <summary>
	/// The value-handler of an ordering attribute.
	/// </summary>
	public class OrderAttributeType : CssValueParser {
		/// <summary>
		/// Index value "lexicographic".
		/// </summary>
		public const int Lexicographic = 1;
		/// <summary>
		/// Index value "numeric".
		/// </summary>
		public const int Numeric = 2;

		/// <summary>
		/// Pairs each constant with its keyword text: 1 with lexicographic, 2 with numeric.
		/// </summary>
		private readonly StringKeyDictionary<KeywordValue> keywords =
			AttributeFactory.CreateAttributeMap(
				Lexicographic,	"lexicographic",
				Numeric,	"numeric");

		internal OrderAttributeType(Tag tag, Tag parentTag)
			: base(tag, parentTag) { }

		public override void Parse(ParseContext context, IXmlNode element, IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(context, element, keywords)) {
				ReportInvalidValue(context, element, lineInfo, tree);
			}
		}

		protected override KeywordValue DefaultValue {
			// The lookup is by keyword text, so it must match the string in the map above.
			get { return keywords["numeric"]; }
		}
	}
}
