/*
 * Accepts only inherit, nonzero or evenodd, and reports any other text as invalid. An unset value
 * defaults to nonzero, and the property is inherited.
 */
using Dalronia;

using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes {
	using PairsAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class FillRuleAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser {

		public const int Inherit = 0;
		public const int NonZero = 1;
		public const int EvenOdd = 2;

		private readonly Dalronia.Collections.StringKeyDictionary<PairsAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", NonZero, "nonzero", EvenOdd, "evenodd");

		public FillRuleAttribute(Tag tag, Tag groupTag)
			: base(tag, groupTag) {
		}

		protected override PairsAttribute DefaultValue {
            // The default is the same map entry that "nonzero" parses to.
            get { return keywords["nonzero"]; }
        }

        public override bool Inherited { get { return true; } }

        public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
			if (TryReadKeyword(value, node, keywords))
				return;

			ReportInvalidValue(value, node, lineInfo, errorHandler);
		} 
	}
}
