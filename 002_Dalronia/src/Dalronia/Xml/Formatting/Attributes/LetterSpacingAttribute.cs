/*
 * Defines an inherited keyword-only attribute with inherit, auto and character-by-character,
 * defaulting to auto. A matched keyword makes Parse call ApplyFlags, which sets bit 4 in the
 * state's Flags. An unmatched value is reported, and this class sets no bit.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class LetterSpacingAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int CharacterByCharacter = 2;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords =
			PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				CharacterByCharacter, "character-by-character"
			)
		;

		internal LetterSpacingAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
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

			ApplyFlags(state);
		}

		public override void ApplyFlags(FormatState state)
		{
			// WhitespaceTreatmentAttribute also sets bit 4, so a set bit does not show which of
			// the two attributes set it.
			state.Flags |= 4;
		}
	}
}
