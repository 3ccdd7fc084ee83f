/*
 * Defines a length attribute whose effective value, when an element does not set it, can depend on
 * which attribute and which element are involved. Parse accepts only a length. GetEffectiveValue
 * returns the element's own value first, then a fixed relative number for certain pairs of
 * attribute and element codes, and then the constructor default.
 */
using System.Xml;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	internal class ContextualAttribute : StyleAttributeBase {
        protected readonly IAttribute defaultValue;

		internal ContextualAttribute(Tag localName, Tag namespaceName, IAttribute defaultValue)
			: base(localName, namespaceName) {
            this.defaultValue = defaultValue;
		}

		public override void Parse(ParseContext value, ElementNode element, IXmlLineInfo lineInfo, ParseSettings state) {
            if (!TryReadLength(value, element)) {
                ReportInvalidValue(value, element, lineInfo, state);
            }
		}

		/// <summary>
		/// The explicit value always wins. Only when it is absent does the element name matter.
		/// </summary>
		public override IAttribute GetEffectiveValue(ElementNode element) {
			IAttribute attribute = element.Attributes.Get(this);

			if (attribute == null) {
                // For either of these two attribute codes, an element with code 775 gets 100 and
                // one with code 476 gets 120, both as Relative2 numbers. A new instance is created
                // on each call.
                if (LocalName.Code == 868 || LocalName.Code == 339) {
                    switch ((int)element.Name.LocalName.Code) {
                        case 775:
                            return new Dalronia.Xml.Attributes.NumberAttribute(100d, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                        case 476:
                            return new Dalronia.Xml.Attributes.NumberAttribute(120d, Dalronia.Xml.Attributes.AttributeKind.Relative2);
                    }
                }
                // This default is returned for every other attribute and element code.
                return defaultValue;
            }

			return attribute;
		}
	}
}
