/*
 * Parses an attribute value by passing it, along with a named color table, to the inherited
 * ReadColorCore reader. A non-null result is stored on the element under this attribute; otherwise
 * the value is reported as invalid.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes
{
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using CompositeStringAttribute = Dalronia.Xml.IAttribute;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class LookupAttribute : NamedAttributeParser
	{
		public LookupAttribute(Tag tag, Tag parent) : base(tag, parent)
		{
		}

		public override void Parse(FormatTemplate value, IXmlNode element, IXmlLineInfo lineInfo, XmlTree parser)
		{
			// Reading starts at the first character with prevResource at -1; both are passed by
			// reference so the reader can update them.
			int index = 0;
			int prevResource = -1;
			CompositeStringAttribute refAttr = ReadColorCore(value, ref index, ref prevResource, element, Dalronia.Xml.Styles.CssColorTable.Colors);
			if (refAttr != null)
			{
				element.Attributes[this] = refAttr;
				return;
			}

			ReportInvalidValue(value, element, lineInfo, parser);
		}
	}
}
