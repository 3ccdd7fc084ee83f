/*
 * Defines a non-inherited attribute that accepts only what TryReadNumberOnly reads and defaults to
 * the number 1. Any other input goes to ReportInvalidValue.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class LineCountAttribute : AttributeBase
    {
        public LineCountAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// Passed as the integer literal 1, unlike the 1.0 in ColumnCountAttribute.
			DefaultValue = new NumberAttribute(1);
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadNumberOnly(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
