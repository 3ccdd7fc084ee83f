/*
 * Defines an inherited keyword-only attribute with five whitespace keywords, defaulting to
 * treat-as-space. A matched keyword makes Parse call ApplyFlags, which ORs bit 4 into the state's
 * Flags. Unmatched input is reported and returns before that.
 */
using System;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class WhitespaceTreatmentAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Ignore = 1;
		public const int Preserve = 2;
		public const int TreatAsSpace = 3;
		public const int TreatAsZeroWidthSpace = 4;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				Ignore, "ignore",
				Preserve, "preserve",
				TreatAsSpace, "treat-as-space",
				TreatAsZeroWidthSpace, "treat-as-zero-width-space"
			)
		;

		internal WhitespaceTreatmentAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is code 3, treat-as-space.
			DefaultValue = keywords["treat-as-space"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}

			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			// LetterSpacingAttribute sets this same bit, so either attribute alone turns it on.
			state.Flags |= 4;
		}
	}
}
