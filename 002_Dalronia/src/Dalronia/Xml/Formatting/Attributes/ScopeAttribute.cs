/*
 * Defines an inherited keyword-only attribute with inherit, none, reference-area and page,
 * defaulting to none. Parse accepts a value only when the keyword table matches it.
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
	internal class ScopeAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int None = 1;
		public const int ReferenceArea = 2;
		public const int Page = 3;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				None, "none",
				ReferenceArea, "reference-area",
				Page, "page"
			)
		;

		internal ScopeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// none is code 1 here, not 0; code 0 belongs to inherit.
			DefaultValue = keywords["none"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// No other reader is tried, so anything outside the table goes to ReportInvalidValue.
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
