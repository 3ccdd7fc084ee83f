/*
 * Defines an inherited keyword-only attribute with five codes. The constants are the codes stored
 * against their keyword strings, and the constructor sets the default to the auto entry. Parse
 * accepts a value only when TryReadKeyword matches it against that table, and hands anything else
 * to ReportInvalidValue.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class AlignmentAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Before = 2;
		public const int Center = 3;
		public const int After = 4;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				Auto, "auto",
				Before, "before",
				Center, "center",
				After, "after"
			)
		;

		internal AlignmentAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is the table's own auto entry, so it carries code 1.
			DefaultValue = keywords["auto"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
