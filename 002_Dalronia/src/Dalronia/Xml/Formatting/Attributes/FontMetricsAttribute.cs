/*
 * Defines an inherited attribute that takes a length or one of two keywords, defaulting to
 * use-font-metrics. Parse tries a length first, then the keyword table. It reports the value only
 * when both fail.
 */
using Dalronia.Xml.Attributes;
using System.Xml;

namespace Dalronia.Xml.Formatting.Attributes
{
	using PropertyDefinition = Dalronia.Xml.AttributeFactory;
	using ParseCallback = Dalronia.Xml.XmlTree;
	using FormatState = Dalronia.Xml.IXmlNode;
	using PropertyValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	internal class FontMetricsAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int UseFontMetrics = 1;

		private readonly Dalronia.Collections.StringKeyDictionary<PropertyValue> keywords
			= PropertyDefinition.CreateKeywords
			(
				Inherit, "inherit",
				UseFontMetrics, "use-font-metrics"
			)
		;

		internal FontMetricsAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
			DefaultValue = keywords["use-font-metrics"];
			IsInherited = true;
		}

		public override void Parse(ParseContext context, FormatState state, IXmlLineInfo lineInfo, ParseCallback callback)
		{
			// The length is read before keywords, so keyword text reaches the table only after
			// TryReadLength rejects it.
			if (!TryReadLength(context, state) && !TryReadKeyword(context, state, keywords))
			{
				ReportInvalidValue(context, state, lineInfo, callback);
				return;
			}
		}
	}
}
