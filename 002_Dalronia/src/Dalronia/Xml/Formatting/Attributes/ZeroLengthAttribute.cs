/*
 * Defines a non-inherited attribute that defaults to a scaled 0.0 and accepts only what
 * TryReadNumber reads. No inherit reader is tried, and rejected text goes to ReportInvalidValue.
 */
using System.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ZeroLengthAttribute : AttributeBase
	{
		public ZeroLengthAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = new NumberAttribute(0.0, AttributeKind.Scale);
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// Only one reader is tried, so there is no fallback before the value is reported.
			if (!TryReadNumber(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
