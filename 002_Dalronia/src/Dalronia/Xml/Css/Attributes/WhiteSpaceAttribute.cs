/*
 * Parses the white-space property, mapping four keywords to the Preserve, Collapse, PreserveBreaks
 * and Discard values, with collapse as the default. When Parse reads one of these keywords,
 * ApplyFlags ORs 4 into the element's Depth. Any other text goes to the base ParseValue together
 * with the line info and the error handler.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	/// <summary>
	/// Represents the white-space property.
	/// </summary>
	public class WhiteSpaceAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {
		/// <summary>
		/// Preserve characters.
		/// </summary>
		public const int Preserve = 0;

		/// <summary>
		/// Combine spaces and linefeeds.
		/// </summary>
		public const int Collapse = 1;

		/// <summary>
		/// Preserve linefeeds.
		/// </summary>
		public const int PreserveBreaks = 2;

		/// <summary>
		/// Discard spaces and linefeeds.
		/// </summary>
		public const int Discard = 3;

		private readonly IAttribute defaultValue;
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
			0, "preserve",
			1, "collapse",
			2, "preserve-breaks",
			3, "discard");

		public WhiteSpaceAttribute(Tag name, Tag alias)
			: base(name, alias) {
			// The default is looked up in the keyword map, so it is the same IAttribute object
			// that a parsed "collapse" gives.
			defaultValue = keywords["collapse"];
		}

		public override void Parse(ParseContext context, ElementNode element, IXmlLineInfo lineInfo, ErrorHandler handler) {
			if (!TryReadKeyword(context, element, keywords)) {
				ParseValue(context, element, lineInfo, handler);
			}
			else {
				ApplyFlags(element);
			}
		}

		public override void ApplyFlags(ElementNode element) {
			element.Depth |= 4;
		}

		protected override IAttribute DefaultValue {
			get { return defaultValue; }
		}
	}
}
