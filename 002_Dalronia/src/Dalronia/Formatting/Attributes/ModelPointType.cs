/*
 * Maps point-type keywords to six codes, 0 to 5, and several constants are named differently from
 * their keywords. Parse tries the map through TryReadKeyword and otherwise calls
 * ReportInvalidValue with the unchanged context, node, line info and tree.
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
	public class ModelPointType : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "asst",
			1, "doc",
		  2, "node",
			3, "parTrans",
		  4, "pres",
			5, "sibTrans");

		/// <summary>
		/// Keyword asst pairs with Assistant (0) and sibTrans with SiblingTransition (5); match
		/// constants to keywords by number, not by name.
		/// </summary>
		public const int Assistant = 0;
		public const int Document = 1;
		public const int Node = 2;
		public const int ParentTransition = 3;
		public const int Presentation = 4;
		public const int SiblingTransition = 5;

		internal ModelPointType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
