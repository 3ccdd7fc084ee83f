/*
 * Parses a fill keyword into one of six codes, 0 to 5, exposed as constants from Frame to Tile.
 * Number and keyword pairs feed AttributeFactory.CreateAttributeMap, and Parse reports an invalid
 * value when the attribute text matches none of them.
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
	public class FillType : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "frame",
			1, "gradient",
		  2, "gradientRadial",
			3, "pattern",
		  4, "solid",
			5, "tile");

		public const int Frame = 0;
		public const int Gradient = 1;
		/// <summary>
		/// gradientRadial sorts directly after gradient, so it takes 2 and pattern moves to 3.
		/// </summary>
		public const int GradientRadial = 2;
		public const int Pattern = 3;
		public const int Solid = 4;
		public const int Tile = 5;

		internal FillType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
