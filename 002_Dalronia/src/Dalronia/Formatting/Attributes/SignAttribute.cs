/*
 * Reads a sign attribute restricted to the keywords both, minus and plus. Any other value is
 * reported as invalid through the base class.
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

	public class SignAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Each number precedes its keyword: both is 0, minus 1 and plus 2, matching Both, Minus
		/// and Plus. A keyword added here needs a matching constant.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"both",
			1,
			"minus",
			2,
			"plus"
		});
		public const int Both = 0;
		public const int Minus = 1;
		public const int Plus = 2;

		internal SignAttribute(Tag elementTag, Tag attributeTag) :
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
