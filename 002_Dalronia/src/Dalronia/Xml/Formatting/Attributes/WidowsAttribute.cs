/*
 * Defines an inherited integer attribute with a default of 2. Parse tries inherit first, then an
 * integer, and reports the value when both fail.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class WidowsAttribute : AttributeBase
    {
        public WidowsAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = new IntegerAttribute(2);
			IsInherited = true;
		}

        public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
        {
			// Inherit is checked before the integer, the reverse of the order IndentAttribute uses
			// for its length.
			if (!TryReadInherit(context, state) && !TryReadInteger(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
