/*
 * Maps a cell reference style keyword, A1 or R1C1, to code 0 or 1. Parse matches through
 * TryReadKeyword and reports an invalid value on failure.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	public class ReferenceStyle : EnumAttributeBase
	{
		/// <summary>
		/// The constants add Style to each keyword; the numbers, not the names, tie them to this
		/// map.
		/// </summary>
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "A1",
			1, "R1C1");

		public const int A1Style = 0;
		public const int R1C1Style = 1;

		internal ReferenceStyle(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node,
															 System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

}
