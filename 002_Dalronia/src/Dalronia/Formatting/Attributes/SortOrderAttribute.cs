/*
 * Reads a sort-order attribute that takes ascending, descending or manual. Parse returns quietly
 * on a keyword match and otherwise asks the base class to report the value as invalid.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using NamedValueAttribute = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System.Xml;

	public class SortOrderAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Each number precedes its keyword: ascending is 0, descending 1 and manual 2, the values
		/// of the three constants below, which callers compare against.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"ascending",
			1,
			"descending",
			2,
			"manual"
		});
		public const int Ascending = 0;
		public const int Descending = 1;
		public const int Manual = 2;

		internal SortOrderAttribute(Tag elementTag, Tag attributeTag) :
			base(elementTag, attributeTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
