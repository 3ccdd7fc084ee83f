/*
 * Defines an inherited keyword-only attribute with five codes, from inherit to use-content,
 * defaulting to space. Parse accepts a value only through the keyword table and otherwise calls
 * ReportInvalidValue.
 */
using System.Xml;
using Dalronia.Text;
using System.Xml.Schema;
using Dalronia.Xml.Attributes;
using System.Drawing.Design;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class LeaderPatternAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int Space = 1;
		public const int Rule = 2;
		public const int Dots = 3;
		public const int UseContent = 4;

		/// <summary>
		/// Codes run from 0 to 4 in declaration order and match the public constants, so
		/// comparisons can use those names.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				Space, "space",
				Rule, "rule",
				Dots, "dots",
				UseContent, "use-content"
			)
		;

		internal LeaderPatternAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			// The default is the space entry, code 1.
			DefaultValue = keywords["space"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if(!TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
