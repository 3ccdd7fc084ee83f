/*
 * Defines an inherited attribute whose default is 100 percent. Parse accepts a percentage or
 * inherit, trying the percentage first, and reports any other input.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class LineHeightAttribute : AttributeBase
	{
		public LineHeightAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// Uses AttributeKind.Percent with 100.0, rather than the scaled number that most other
			// defaults here use.
			DefaultValue = new NumberAttribute(100.0, AttributeKind.Percent);
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if(!TryReadPercentage(context, state) && !TryReadInherit(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
