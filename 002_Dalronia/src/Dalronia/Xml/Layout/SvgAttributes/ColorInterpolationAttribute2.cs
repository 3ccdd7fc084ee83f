/*
 * Parser for the SVG color-interpolation style attribute: it accepts only the keywords inherit,
 * auto, sRGB and linearRGB, and reports anything else through ReportInvalidValue.
 */
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	class ColorInterpolationAttribute2 : StyleAttributeBase {
		internal ColorInterpolationAttribute2(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		/// <summary>
		/// Codes start at 0 for inherit and match the map entries below.
		/// </summary>
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int SRgb = 2;
		public const int LinearRgb = 3;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(0, "inherit",
															1, "auto",
															2, "sRGB",
															3, "linearRGB");

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}

}
