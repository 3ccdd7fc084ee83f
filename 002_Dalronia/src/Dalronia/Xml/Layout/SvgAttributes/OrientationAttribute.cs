/*
 * Parses an orientation attribute whose value must be the keyword h or v, mapped to H (1) or V
 * (2); any other value is reported as invalid.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Svg;
using Tag = Dalronia.Tag;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using KeywordValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// The class-handler of an orientation attribute with the values "h" and "v".
	/// </summary>
	internal class OrientationAttribute : StyleAttributeBase {
		public const int H = 1;
		public const int V = 2;

		private readonly StringKeyDictionary<KeywordValue> keywords =
			AttributeFactory.CreateAttributeMap(
				H, "h",
				V, "v");

		internal OrientationAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag) { }

		public override void Parse(ParseContext context, IXmlNode element, IXmlLineInfo lineInfo, XmlTree tree) {
			// The value is reported as invalid only when TryReadKeyword returns false.
			if (!TryReadKeyword(context, element, keywords)) {
				ReportInvalidValue(context, element, lineInfo, tree);
			}
		}
	}
}
