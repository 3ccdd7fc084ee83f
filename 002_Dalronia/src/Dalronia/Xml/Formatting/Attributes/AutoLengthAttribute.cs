/*
 * Defines an attribute whose value is either the keyword auto, which is also its default, or raw
 * text. Parse tries the keyword table first and falls back to raw text only when no keyword
 * matches.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class AutoLengthAttribute : AttributeBase
	{
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords = PropertyDefinition.CreateKeywords
		(
			Auto, "auto"
		)
		;

		public const int Auto = 1;

		internal AutoLengthAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// Short-circuit order matters here: raw text is read only after the keyword check
			// fails.
			if (!TryReadKeyword(context, state, keywords) && !TryReadRawText(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
