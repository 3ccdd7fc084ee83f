/*
 * Defines a length property with an initial value of 12 in the unit kind Absolute2, and accepts
 * either a length or a percentage when parsed.
 */
using Dalronia.Xml.Attributes;
using System.Xml;
namespace Dalronia.Xml.Fo.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using PropertyAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	class DefaultLengthAttribute : PropertyAttributeBase
	{
		public DefaultLengthAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			InitialValue = new NumberAttribute(12d, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
		}

		public override void Parse(CharCursor input, XmlNode element, IXmlLineInfo lineInfo, XmlTree errors)
		{
			// A length is tried before a percentage; only when neither matches is the value
			// reported as invalid.
			if (!TryParseLength(input, element)
				&& !TryReadPercentage(input, element))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}
	}
}
