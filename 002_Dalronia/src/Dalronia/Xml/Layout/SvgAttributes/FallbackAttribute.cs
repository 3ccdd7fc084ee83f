/*
 * Adds a lookup through the DefaultAttribute delegate for ContentElement nodes. The element-code
 * defaults of ContextualAttribute do not apply here, because the override does not call the base
 * method.
 */
using System.Xml;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using ElementNode = Dalronia.Xml.IXmlNode;
	using DefaultAttribute = Dalronia.Xml.Svg.Attributes.DefaultAttribute;
	internal class FallbackAttribute : ContextualAttribute {
        private readonly DefaultAttribute defaultProvider;

		internal FallbackAttribute(Tag localName, Tag namespaceName, IAttribute defaultValue, DefaultAttribute defaultProvider)
			: base(localName, namespaceName, defaultValue) {
            this.defaultProvider = defaultProvider;
		}

		/// <summary>
		/// The lookup order is the element's own value, then the delegate's result when the element
		/// is a ContentElement, and then the constructor default if both of those give null.
		/// </summary>
		public override IAttribute GetEffectiveValue(ElementNode element) {
			IAttribute attribute = element.Attributes.Get(this);

			if (attribute == null && element is ContentElement)
                attribute = defaultProvider(element, this);

			if (attribute == null)
				attribute = defaultValue;
			return attribute;
		}
	}
}
