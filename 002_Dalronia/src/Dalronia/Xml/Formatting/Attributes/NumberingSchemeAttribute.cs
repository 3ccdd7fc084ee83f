/*
 * Defines a non-inherited keyword-only attribute with codes 1 to 3 for auto, alphabetic and
 * traditional, defaulting to auto. Parse rejects any text outside that table.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class NumberingSchemeAttribute : AttributeBase
    {
		public const int Auto = 1;
		public const int Alphabetic = 2;
		public const int Traditional = 3;

		/// <summary>
		/// No code 0 and no inherit keyword are defined, so inherit has no entry and fails like any
		/// unknown word.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Auto, "auto",
				Alphabetic, "alphabetic",
				Traditional, "traditional"
			)
		;

		internal NumberingSchemeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if(!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
