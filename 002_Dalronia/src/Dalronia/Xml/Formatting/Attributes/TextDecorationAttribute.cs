/*
 * Defines an inherited keyword-only attribute with six codes, from inherit to block, defaulting to
 * auto. Parse accepts only keywords in the table and calls ReportInvalidValue for anything else.
 */
using System.Xml;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class TextDecorationAttribute : AttributeBase
    {
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int None = 2;
		public const int Line = 3;
		public const int Indent = 4;
		public const int Block = 5;

		/// <summary>
		/// Codes 0 to 5 follow declaration order; inherit is written as 0, the value of Inherit.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				Auto, "auto",
				None, "none",
				Line, "line",
				Indent, "indent",
				Block, "block"
			)
		;

		internal TextDecorationAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is auto, code 1, while none is code 2.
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
