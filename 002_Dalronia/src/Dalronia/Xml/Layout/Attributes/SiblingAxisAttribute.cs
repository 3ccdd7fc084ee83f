/*
 * Defines keyword-driven layout attributes. Each one either looks its text up in a fixed keyword
 * map or, for the sibling axis, falls back to a list of identifiers. Each constructor sets the
 * InitialValue used when the attribute is absent, and two of the attributes mark themselves as
 * Inherited. Text that no rule accepts goes to ReportInvalidValue, and nothing is stored for it.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.Attributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class SiblingAxisAttribute : AttributeBase {
		public const int Preceding = 1;
		public const int Following = 2;
		public const int Any = 3;

		/// <summary>
		/// Each integer key matches the public constant of the same value, so callers can compare a
		/// parsed keyword against Preceding, Following or Any.
		/// </summary>
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMapFromPairs
			(1, "xsl-preceding",
			 2, "xsl-following",
			 3, "xsl-any");

		internal SiblingAxisAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName) {
			InitialValue = keywords["xsl-any"];
		}

		/// <summary>
		/// A keyword match takes priority. Otherwise the text is read as a run of identifiers, and
		/// reading stops at the first position where no identifier can be read.
		/// </summary>
		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			if (TryReadKeyword(value, element, keywords))
				return;

			ListAttribute list = new ListAttribute();

			int index = 0;
			while (index < value.Length) {
				StringAttribute identifier = CssValueParser.ReadIdentifier(value, ref index, element);
				if (identifier == null)
					break;
				list.Items.Add(identifier);
			}

			// The list is stored only when at least one identifier was read and reading reached
			// the end of the text. If reading stops early, the partial list is dropped and the
			// value is reported as invalid.
			if (list.Items.Count > 0 && index == value.Length) {
				element.Attributes[this] = list;
				return;
			}

			ReportInvalidValue(value, element, lineInfo, state);
		}
	}

	/// <summary>
	/// This attribute accepts only its four keywords. When it is absent it starts as max-height,
	/// and Inherited lets a child element take the value from its parent.
	/// </summary>
	public class LineHeightAttribute : AttributeBase {
		public const int Inherit = 0;
        public const int LineHeight = 1;
        public const int FontHeight = 2;
        public const int MaxHeight = 3;

		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMapFromPairs
			(0, "inherit",
			 1, "line-height",
			 2, "font-height",
			 3, "max-height");

		internal LineHeightAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName) {
			InitialValue = keywords["max-height"];
			Inherited = true;
		}

		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			if (!TryReadKeyword(value, element, keywords))
				ReportInvalidValue(value, element, lineInfo, state);
		}
	}

	/// <summary>
	/// Apart from "inherit", the map holds only the listed multiples of 90 as integer values. A
	/// value such as "45" has no entry and is reported as invalid.
	/// </summary>
	public class RotationAttribute : AttributeBase {
		public const int Inherit = 0;
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
			 0, "inherit",
			new IntegerValue(0), "0",
			 new IntegerValue(90), "90",
			 new IntegerValue(180), "180",
			 new IntegerValue(270), "270",
			 new IntegerValue(-90), "-90",
			 new IntegerValue(-180), "-180",
			 new IntegerValue(-270), "-270");

		public RotationAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName) {
			InitialValue = keywords["0"];
		}

		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			if (!TryReadKeyword(value, element, keywords))
				ReportInvalidValue(value, element, lineInfo, state);
		}
	}

	/// <summary>
	/// The initial value is 100 as a Relative2 number. Only a percentage or "inherit" is accepted.
	/// </summary>
	public class FullPercentAttribute : AttributeBase {
		public FullPercentAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName) {
			InitialValue = new LengthValue(100.0d, AttributeKind.Relative2);
			Inherited = true;
		}

		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			if (TryReadPercentage(value, element) || TryReadInherit(value, element))
				return;

			ReportInvalidValue(value, element, lineInfo, state);
		}
	}
}
