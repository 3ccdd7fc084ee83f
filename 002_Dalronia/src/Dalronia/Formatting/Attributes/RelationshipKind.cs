/*
 * Converts a relationship keyword into one of four codes, 0 to 3, with unknownRelationship last.
 * Parse checks the value against the instance's keyword map and hands the node and line info to
 * ReportInvalidValue when it does not match.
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
	public class RelationshipKind : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "parOf",
			1, "presOf",
		  2, "presParOf",
			3, "unknownRelationship");

		/// <summary>
		/// parOf, presOf and presParOf pair with ParentOf, PresentationOf and PresentationParentOf
		/// by number.
		/// </summary>
		public const int ParentOf = 0;
		public const int PresentationOf = 1;
		public const int PresentationParentOf = 2;
		public const int UnknownRelationship = 3;

		internal RelationshipKind(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
