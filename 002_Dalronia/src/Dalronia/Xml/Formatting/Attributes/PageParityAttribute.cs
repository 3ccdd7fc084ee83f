/*
 * Defines a non-inherited keyword-only attribute for parity and multiple-of rules, defaulting to
 * auto. Parse accepts only matches from its keyword table.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class PageParityAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int Even = 2;
        public const int Odd = 3;
        public const int EndOnEven = 4;
        public const int EndOnOdd = 5;
        public const int NoForce = 6;
        public const int MultipleOfOne = 7;

        /// <summary>
        /// Starts the second numbered run, matching the keyword end-on-multiple-of(1).
        /// </summary>
        public const int EndOnMultipleOfOne = 17;
        
        /// <summary>
        /// Codes follow a fixed pattern for n from 1 to 9: multiple-of(n) maps to 6 + n, and
        /// end-on-multiple-of(n) maps to 16 + n. For example, multiple-of(4) is 10 and
        /// end-on-multiple-of(4) is 20. No keyword takes 16, and n above 9 is not listed, so
        /// multiple-of(10) has no entry.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				Auto, "auto",
				Even, "even",
				Odd, "odd",
				EndOnEven, "end-on-even",
				EndOnOdd, "end-on-odd",
				NoForce, "no-force",
				MultipleOfOne, "multiple-of(1)",
				8, "multiple-of(2)",
				9, "multiple-of(3)",
				10, "multiple-of(4)",
				11, "multiple-of(5)",
				12, "multiple-of(6)",
				13, "multiple-of(7)",
				14, "multiple-of(8)",
				15, "multiple-of(9)",
				EndOnMultipleOfOne, "end-on-multiple-of(1)",
				18, "end-on-multiple-of(2)",
				19, "end-on-multiple-of(3)",
				20, "end-on-multiple-of(4)",
				21, "end-on-multiple-of(5)",
				22, "end-on-multiple-of(6)",
				23, "end-on-multiple-of(7)",
				24, "end-on-multiple-of(8)",
				25, "end-on-multiple-of(9)"
			)
		;

        internal PageParityAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
