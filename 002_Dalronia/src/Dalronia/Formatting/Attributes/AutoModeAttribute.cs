using Dalronia.Collections;
using Dalronia.Xml;

#pragma warning disable 1591

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Components.AttributeNode;
	/// <summary>
	/// Accepts the keyword auto, or a colour: a name from the CSS colour table or hexadecimal digits, with or without #.
	/// </summary>
	public class AutoModeAttribute : EnumAttributeBase
	{
		public const int Auto = 1;

		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
			1, "auto");

		internal AutoModeAttribute(Tag elementTag, Tag attributeTag) : base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// The auto keyword is tried before colour names; only when both lookups fail does the
			// shared fallback run.
			if (!TryReadKeyword(context, node, values) && !TryReadColorComplete(context, node, Dalronia.Xml.Styles.CssColorTable.Colors)) ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}
