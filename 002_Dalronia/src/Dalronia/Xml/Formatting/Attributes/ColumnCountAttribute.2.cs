/*
 * Defines a non-inherited attribute that defaults to the number 1.0 and otherwise keeps its value
 * as raw text. It reports the value as invalid only when TryReadRawText refuses it.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ColumnCountAttribute : AttributeBase
    {
        public ColumnCountAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// This NumberAttribute is built with no kind argument, unlike the scaled defaults
			// elsewhere.
			DefaultValue = new NumberAttribute(1.0);
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadRawText(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
