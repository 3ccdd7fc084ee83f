/*
 * Reads a keyword-valued attribute and turns it into one of three integer codes, 0 to 2, published
 * as constants for callers. Parse checks the value against the keyword map and reports it as
 * invalid when no keyword matches.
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
	public class AutoLayoutMode : EnumAttributeBase
	{
		/// <summary>
		/// Codes follow the ordinal order of the keyword strings; keep each number equal to its
		/// constant below.
		/// </summary>
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "auto",
			1, "autoNoTable",
		  2, "manual");

		public const int Auto = 0;
		public const int AutoNoTable = 1;
		public const int Manual = 2;

		internal AutoLayoutMode(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
