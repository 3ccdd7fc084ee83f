/*
 * Defines an inherited keyword-only attribute that chooses between consider-shifts and
 * disregard-shifts, defaulting to consider-shifts. Parse rejects any text not in the three-entry
 * keyword table.
 */
using System.Xml;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ShiftHandlingAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int ConsiderShifts = 1;
		public const int DisregardShifts = 2;

		/// <summary>
		/// Codes 0, 1 and 2 match Inherit, ConsiderShifts and DisregardShifts, so code that
		/// inspects a value's Type can use those names.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				ConsiderShifts, "consider-shifts",
				DisregardShifts, "disregard-shifts"
			)
		;

		internal ShiftHandlingAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is code 1, consider-shifts.
			DefaultValue = keywords["consider-shifts"];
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
