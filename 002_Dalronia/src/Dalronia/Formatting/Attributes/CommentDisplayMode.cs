/*
 * Turns an attribute value of all, noIndicator or none into the integer code 0, 1 or 2. The map is
 * built for each instance from number and keyword pairs, and Parse reports an invalid value
 * whenever TryReadKeyword returns false.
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
	public class CommentDisplayMode : EnumAttributeBase
	{
		/// <summary>
		/// In ordinal order noIndicator sorts before none, which is why they get codes 1 and 2.
		/// </summary>
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "all",
			1, "noIndicator",
		  2, "none");

		public const int All = 0;
		public const int NoIndicator = 1;
		public const int None = 2;

		internal CommentDisplayMode(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
