/*
 * Maps a text direction keyword to one of seven codes, 0 to 6, exposed as constants named after
 * the keywords. Parse matches through TryReadKeyword and otherwise reports an invalid value with
 * the node's line information.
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
	public class TextDirection2 : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "eaVert",
			1, "horz",
		  2, "mongolianVert",
			3, "vert",
		  4, "vert270",
			5, "wordArtVert",
		  6, "wordArtVertRtl");

		/// <summary>
		/// eaVert sorts first, so Horz gets 1 and the horizontal keyword does not get the zero
		/// code.
		/// </summary>
		public const int EaVert = 0;
		public const int Horz = 1;
		public const int MongolianVert = 2;
		public const int Vert = 3;
		public const int Vert270 = 4;
		public const int WordArtVert = 5;
		public const int WordArtVertRtl = 6;

		internal TextDirection2(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
