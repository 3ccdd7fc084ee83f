/*
 * Defines a non-inherited keyword-only attribute with inherit, auto, absolute and fixed,
 * defaulting to auto. On a keyword match, Parse calls ApplyFlags, which ORs bit 64 into the
 * state's Flags. Invalid values are reported and return before that.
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
	internal class PositionAttribute : AttributeBase
    {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Absolute = 2;
		public const int Fixed = 3;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				Absolute, "absolute",
				Fixed, "fixed"
			)
		;

		internal PositionAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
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
			// Among the bits set by attributes here, 64 is distinct from 4, 8 and 32.
			state.Flags |= 64;
		}
	}
}
