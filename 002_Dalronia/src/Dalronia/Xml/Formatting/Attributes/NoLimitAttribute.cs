/*
 * Defines an inherited attribute that accepts the keywords inherit and no-limit or a bare number,
 * defaulting to no-limit. Parse checks keywords before TryReadNumberOnly. It reports the value
 * only when neither accepts it.
 */
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Text;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class NoLimitAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int NoLimit = 1;

		/// <summary>
		/// There are only two codes: 0 for inherit, and NoLimit, which is 1, for the default
		/// keyword.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				0, "inherit",
				NoLimit, "no-limit"
			)
		;

		internal NoLimitAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["no-limit"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			if (!TryReadKeyword(context, state, keywords) && !TryReadNumberOnly(context, state))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
