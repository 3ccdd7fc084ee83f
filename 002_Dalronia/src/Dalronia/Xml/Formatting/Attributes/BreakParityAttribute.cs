/*
 * Defines a non-inherited attribute that accepts one of four keywords or an integer, and defaults
 * to auto. Parse checks the keyword table before trying an integer. It reports the value as
 * invalid only when both readers reject it.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class BreakParityAttribute : AttributeBase
    {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int AutoOdd = 2;
		public const int AutoEven = 3;

		/// <summary>
		/// Codes 0 to 3 are local to this attribute. Inherit is given as the literal 0, which
		/// equals Inherit.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				AutoOdd, "auto-odd",
				AutoEven, "auto-even"
			)
		;

		internal BreakParityAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["auto"];
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords) && !TryReadInteger(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
