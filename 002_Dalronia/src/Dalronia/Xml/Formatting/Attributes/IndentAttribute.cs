/*
 * Defines an inherited length attribute defaulting to a scaled 24.0. Parse accepts a length or
 * inherit, trying the length first, and reports any other value.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class IndentAttribute : AttributeBase
	{
		public IndentAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// This is 24.0 with AttributeKind.Scale; compare the 0.0 in LengthOrPercentAttribute.
			DefaultValue = new NumberAttribute(24.0, AttributeKind.Scale);
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if(!TryReadLength(context, state) && !TryReadInherit(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
