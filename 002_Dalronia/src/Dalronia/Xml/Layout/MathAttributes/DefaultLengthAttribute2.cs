/*
 * Defines CSS-style value parsers whose value for an absent attribute comes from the DefaultValue
 * override. The two simple parsers take that value from their constructor and accept a single
 * number or integer. AlignmentAttribute2 and BorderStyleAttribute read lists of keywords through
 * ReadKeyedList. A value that fails to parse is reported through ReportInvalidValue, and nothing
 * is stored for it.
 */
using System.Xml;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using Collections = Dalronia.Collections;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// The default is whatever length the creator passes in, so one class serves attributes with
    /// different defaults.
    /// </summary>
    public class DefaultLengthAttribute2 : CssValueParser {
        private readonly LengthValue defaultValue;

		internal DefaultLengthAttribute2(Tag localName, Tag namespaceName, LengthValue defaultValue)
			: base(localName, namespaceName) {
            this.defaultValue = defaultValue;
		}

        protected override IAttribute DefaultValue {
            get { return defaultValue; }
        }

		/// <summary>
		/// Only a number is accepted; text that TryReadNumber rejects is reported as invalid.
		/// </summary>
		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
            if (!TryReadNumber(value, element)) {
                ReportInvalidValue(value, element, lineInfo, state);
            }
		}
	}

    /// <summary>
    /// Works the same way as DefaultLengthAttribute2 but reads an integer; the default comes from
    /// the constructor.
    /// </summary>
    public class DefaultIntegerAttribute : CssValueParser {
        private readonly IntegerValue defaultValue;

        internal DefaultIntegerAttribute(Tag localName, Tag namespaceName, IntegerValue defaultValue)
            : base(localName, namespaceName) {
            this.defaultValue = defaultValue;
        }

        protected override IAttribute DefaultValue {
            get { return defaultValue; }
        }

        public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
            if (!TryReadInteger(value, element)) {
                ReportInvalidValue(value, element, lineInfo, state);
            }
        }
    }

    public class AlignmentAttribute2 : CssValueParser {
        public const int Left = 1;
        public const int Right = 2;
        public const int Center = 3;
        public const int DecimalPoint = 4;

        /// <summary>
        /// The default is a one-item list holding the "left" keyword. It is built once in the
        /// constructor and the same instance is returned every time.
        /// </summary>
        private readonly ListAttribute defaultValue;
        private readonly Collections.StringKeyDictionary<IAttribute> keywords =
			AttributeFactory.CreateAttributeMap(1, "left",2, "right",3, "center",4, "decimalpoint");

        public AlignmentAttribute2(Tag localName, Tag namespaceName)
            : base(localName, namespaceName) {
            defaultValue = new ListAttribute(1);
            defaultValue.Items.Add(keywords["left"]);
        }

        protected override IAttribute DefaultValue {
            get { return defaultValue; }
        }

        /// <summary>
        /// The text must be a keyword list wrapped in braces, with optional whitespace around each
        /// part, for example "{ left center }". Each of the checks below returns at the first
        /// failure.
        /// </summary>
        public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			int position = 0;
			value.SkipWhitespace(ref position);
			if (value[position] != '{') {
				ReportInvalidValue(value, element, lineInfo, state);
				return;
			}

			// This step skips past the '{' so that ReadKeyedList starts reading at the first
			// keyword.
			position++;
			ListAttribute list = ReadKeyedList(value, ref position, element, keywords);
			value.SkipWhitespace(ref position);
			if (value[position] != '}') {
				ReportInvalidValue(value, element, lineInfo, state);
				return;
			}
			// This step skips past the '}'. The trailing SkipWhitespace call must return false for
			// the list to be stored; otherwise the value is reported as invalid.
			position++;

			if (list != null && !value.SkipWhitespace(ref position))
				element.Attributes[this] = list;
			else
				ReportInvalidValue(value, element, lineInfo, state);
        }
    }

    /// <summary>
    /// The keyword list is read without braces, and the integer keys match the None, Solid and
    /// Dashed constants.
    /// </summary>
    public class BorderStyleAttribute : CssValueParser {
		public const int None = 1;
		public const int Solid = 2;
		public const int Dashed = 3;

		private readonly Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMapFromPairs
			(1, "none", 
			 2, "solid",
			 3, "dashed");

        public BorderStyleAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName) {
        }

		/// <summary>
		/// The default is the single "none" keyword value, whereas a parsed value is stored as a
		/// list.
		/// </summary>
		protected override IAttribute DefaultValue {
			get { return keywords["none"]; }
		}

		/// <summary>
		/// Parsing starts at the first character. As in AlignmentAttribute2, the value is stored
		/// only when the list is non-null and the trailing SkipWhitespace call returns false.
		/// </summary>
		public override void Parse(ParseContext value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree state) {
			int position = 0;
			ListAttribute list = ReadKeyedList(value, ref position, element, keywords);
			if (list != null && !value.SkipWhitespace(ref position))
				element.Attributes[this] = list;
			else
				ReportInvalidValue(value, element, lineInfo, state);
		}
	}
}
