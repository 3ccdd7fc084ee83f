/*
 * Defines a non-inherited attribute that defaults to a scaled zero and accepts a length or
 * inherit. It tries the length first and reports anything else through ReportInvalidValue.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class LengthOrPercentAttribute : AttributeBase
	{
		public LengthOrPercentAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// This is the same default as ContentWidthAttribute, which, unlike this class, also
			// sets IsInherited.
			DefaultValue = new NumberAttribute(0.0, AttributeKind.Scale);
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadLength(context, state) && !TryReadInherit(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
