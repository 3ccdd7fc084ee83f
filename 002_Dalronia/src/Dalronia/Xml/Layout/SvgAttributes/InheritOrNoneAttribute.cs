/*
 * Parses a style attribute that accepts only the "inherit" and "none" keywords; Parse tries the
 * base inherit check, then the local keyword map, and reports anything else as invalid.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using StyleKey = Dalronia.Xml.AttributeFactory;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using XmlAttributeValue = Dalronia.Xml.IAttribute;
	using Dalronia.Xml.Svg;

	/// <summary>
	/// Accepts only "inherit" or "none", and defaults to "none".
	/// </summary>
	internal class InheritOrNoneAttribute : StyleAttributeBase
	{
		/// <summary>
		/// Hides a base member of the same name with the value paired with "inherit" in the keyword
		/// map.
		/// </summary>
		public new const int Inherit = 0;

		public const int None = 1;

		/// <summary>
		/// The numbers 0 and 1 in these pairs match Inherit and None.
		/// </summary>
		private readonly StringKeyDictionary<XmlAttributeValue> keywords = StyleKey.CreateAttributeMapFromPairs(0, "inherit", 1, "none");

		protected override XmlAttributeValue DefaultValue => keywords["none"];

		internal InheritOrNoneAttribute(Tag name, Tag namespaceTag)
			: base(name, namespaceTag)
		{
		}

		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			if (!TryReadInherit(context, node) && !TryReadKeyword(context, node, keywords))
			{
				// Reached only when both the inherit check and the keyword lookup fail.
				ReportInvalidValue(context, node, lineInfo, settings);
			}
		}
	}
}
