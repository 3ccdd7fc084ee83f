/*
 * Defines a non-inherited attribute whose keyword table maps the strings of seven angles to
 * IntegerAttribute values and maps inherit to code 0. It defaults to the 0 entry, and Parse
 * accepts only those table entries.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class ReferenceOrientationAttribute : AttributeBase
	{
		public const int Inherit = 0;

		/// <summary>
		/// Unlike the other tables here, each angle string is paired with an IntegerAttribute of
		/// the same number rather than a plain code. Only multiples of 90 from -270 to 270 are
		/// keys, so text such as 45 or 360 has no entry.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				new IntegerAttribute(0), "0",
				new IntegerAttribute(90), "90",
				new IntegerAttribute(180), "180",
				new IntegerAttribute(270), "270",
				new IntegerAttribute(-90), "-90",
				new IntegerAttribute(-180), "-180",
				new IntegerAttribute(-270), "-270"
			)
		;

        public ReferenceOrientationAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["0"];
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
