/*
 * Defines an inherited keyword-only attribute that chooses between auto, column and page, with
 * auto as the default. Parse accepts only a match in the keyword table and passes anything else to
 * ReportInvalidValue.
 */
using System.Xml;
using System.Xml.Schema;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    internal class BreakTargetAttribute : AttributeBase
    {
        public const int Inherit = 0;
		public const int Auto = 1;
		public const int Column = 2;
		public const int Page = 3;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				Column, "column",
				Page, "page"
			)
		;

		internal BreakTargetAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
			// Set to true here, unlike BreakParityAttribute, which leaves IsInherited untouched.
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// No number or length reader is tried, so only the four keywords pass.
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
