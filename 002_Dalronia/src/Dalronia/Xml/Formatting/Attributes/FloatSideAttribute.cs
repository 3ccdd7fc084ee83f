/*
 * Defines a non-inherited keyword-only attribute with nine codes, from inherit at 0 to none at 8,
 * defaulting to none. Parse rejects any text not in the keyword table.
 */
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class FloatSideAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Before = 1;
		public const int Start = 2;
		public const int End = 3;
		public const int Left = 4;
		public const int Right = 5;
		public const int Inside = 6;
		public const int Outside = 7;
		public const int None = 8;

		/// <summary>
		/// Each constant is the code paired with its keyword, so code that inspects a value can
		/// compare it against these names. Both left and right and the start, end, inside and
		/// outside words are listed.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				Before, "before",
				Start, "start",
				End, "end",
				Left, "left",
				Right, "right",
				Inside, "inside",
				Outside, "outside",
				None, "none"
			)
		;

		internal FloatSideAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is none, code 8.
			DefaultValue = keywords["none"];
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
