/*
 * Lists eleven marker keywords, "circle" at 0 through "x" at 10, each bound to a public integer
 * constant. Parse rejects anything else by calling ReportInvalidValue after TryReadKeyword returns
 * false.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class MarkerStyle : EnumAttributeBase
	{
		public const int Circle = 0;
		public const int Dash = 1;
		public const int Diamond = 2;
		public const int Dot = 3;
		/// <summary>
		/// None and Picture are keywords like the rest, with codes 4 and 5, so "no marker" and
		/// "picture marker" are both explicit values.
		/// </summary>
		public const int None = 4;
		public const int Picture = 5;
		public const int Plus = 6;
		public const int Square = 7;
		public const int Star = 8;
		public const int Triangle = 9;
		public const int X = 10;
		/// <summary>
		/// The map repeats the constant numbering exactly. If a constant is renumbered, its pair
		/// here must change too, or the keyword would carry another style's code.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"circle",
			1,
			"dash",
			2,
			"diamond",
			3,
			"dot",
			4,
			"none",
			5,
			"picture",
			6,
			"plus",
			7,
			"square",
			8,
			"star",
			9,
			"triangle",
			10,
			"x"
		});
		internal MarkerStyle(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.valueMap))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
