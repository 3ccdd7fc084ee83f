/*
 * Defines an inherited attribute that accepts only what TryReadNumber reads, with a scaled 1 as
 * the default. Other input is reported through ReportInvalidValue.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class TabPositionAttribute : AttributeBase
    {
        public TabPositionAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The integer literal 1 is given with AttributeKind.Scale, so the default is a scaled
			// value rather than a plain count.
			DefaultValue = new NumberAttribute(1, AttributeKind.Scale);
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadNumber(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
