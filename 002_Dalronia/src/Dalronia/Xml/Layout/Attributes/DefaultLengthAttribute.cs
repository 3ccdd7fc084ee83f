/*
 * Defines a length-valued attribute that starts at zero and whose parser accepts a length, then an
 * inherit value, and reports anything else as invalid.
 */
using System.Xml;
using Dalronia.Formatting;
using Dalronia.Xml.Attributes;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.Attributes
{
	public class DefaultLengthAttribute : AttributeBase
	{
		public DefaultLengthAttribute(Tag tag, Tag owner)
			: base(tag, owner)
		{
			InitialValue = new Dalronia.Xml.Attributes.NumberAttribute(0d, Dalronia.Xml.Attributes.AttributeKind.Absolute2);
		}

		public override void Parse(ParseContext text, IXmlNode context, IXmlLineInfo info, XmlTree source)
		{
			if (TryReadLength(text, context))
				return;

			if (TryReadInherit(text, context))
				return;

			ReportInvalidValue(text, context, info, source);
		}
	}
}
