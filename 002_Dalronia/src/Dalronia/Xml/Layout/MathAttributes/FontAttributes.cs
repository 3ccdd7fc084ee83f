/*
 * Attribute parsers for math layout that map allowed keywords to the integer codes named by their
 * public constants. Parse tries the accepted forms in order and calls ReportInvalidValue when none
 * match; BorderWidthAttribute also reads lengths and plain numbers. The break and display parsers
 * return a map entry as DefaultValue, and BooleanAttribute reports itself as inherited.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.MathAttributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class BorderWidthAttribute : CssValueParser {
		internal BorderWidthAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		/// <summary>
		/// These constants and the codes passed to the map below must stay in step.
		/// </summary>
		public const int Thin = 1;
		public const int Medium = 2;
		public const int Thick = 3;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "thin",
															2, "medium",
															3, "thick");

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			AttributeValue result;
			int pos = 0;
			Dalronia.Xml.Attributes.LengthAttribute length = ReadLength(value, ref pos);
			// A length is stored on the node only if one is read and SkipWhitespace then returns
			// false at pos.
			if ((length != null) && !value.SkipWhitespace(ref pos)) {
				result = length;
				node.Attributes[this] = result;
			}
			// This check runs whether or not a length was stored above; ReportInvalidValue fires
			// only when neither a bare number nor a keyword is read.
			if (!TryReadNumberOnly(value, node) &&
				!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}

	public class BreakAttribute : CssValueParser {
		internal BreakAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		public const int Auto = 1;
		public const int NewLine = 2;
		public const int IndentingNewLine = 3;
		public const int NoBreak = 4;
		public const int GoodBreak = 5;
		public const int BadBreak = 6;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "auto",
															2, "newline",
															3, "indentingnewline",
															4, "nobreak",
															5, "goodbreak",
															6, "badbreak");

		protected override AttributeValue DefaultValue {
			get {
				// The default is the map's own "auto" entry, code 1.
				return values["auto"];
			}
		}

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}

	public class BooleanAttribute : CssValueParser {
		internal BooleanAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		/// <summary>
		/// Overrides Inherited to true; this parser has no DefaultValue override.
		/// </summary>
		public override bool Inherited {
			get { return true; }
		}

		public const int False = 1;
		public const int True = 2;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "false",
															2, "true");

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}

	public class DisplayAttribute : CssValueParser {
		internal DisplayAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag) {
		}

		public const int Block = 1;
		public const int Inline = 2;

		readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "block",
															2, "inline");

		protected override AttributeValue DefaultValue {
			get {
				// Defaults to the "inline" entry, code 2.
				return values["inline"];
			}
		}

		public override void Parse(ParseContext value, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if (!TryReadKeyword(value, node, values))
				ReportInvalidValue(value, node, lineInfo, tree);
		}
	}
}
