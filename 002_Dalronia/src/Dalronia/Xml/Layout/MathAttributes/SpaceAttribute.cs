/*
 * Parser for a math space attribute that accepts a number first and otherwise one of two keywords,
 * defaulting to the "infinity" entry; anything else is reported as invalid.
 */
using System.ComponentModel;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.MathAttributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	  public class SpaceAttribute : CssValueParser {
  
		internal SpaceAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		public const int NamedSpace = 1;
		/// <summary>
		/// Both constants and both keywords use code 1.
		/// </summary>
		public const int Infinity = 1;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "namedspace",
															1, "infinity");

		protected override AttributeValue DefaultValue {
			get {
				return values["infinity"];
			}
		}

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			// Order matters: a number is tried before the keywords, and ReportInvalidValue runs
			// only if both attempts fail.
			if (!TryReadNumber(value, node) &&
				!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}
}
