/*
 * Checks an attribute value against 17 icon-set keywords, each tied to an integer constant from 0
 * to 16. It reports the value through ReportInvalidValue when TryReadKeyword with this map does
 * not accept it. Constants and map entries are listed in the same order, grouped by the leading
 * digit of the keyword.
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
	public class IconSetType : EnumAttributeBase
	{
		/// <summary>
		/// The keywords begin with a digit, as in "3Arrows", which a C# identifier cannot, so the
		/// constants spell the number out: ThreeArrows pairs with "3Arrows", and the three-icon
		/// sets take 0 to 7.
		/// </summary>
		public const int ThreeArrows = 0;
		public const int ThreeArrowsGray = 1;
		public const int ThreeFlags = 2;
		public const int ThreeSigns = 3;
		public const int ThreeSymbols = 4;
		public const int ThreeSymbols2 = 5;
		public const int ThreeTrafficLights1 = 6;
		public const int ThreeTrafficLights2 = 7;
		/// <summary>
		/// The four-icon sets run from 8 to 12 and the five-icon sets from 13 to 16. The icon count
		/// can be read from the code range: 0 to 7, 8 to 12, 13 to 16.
		/// </summary>
		public const int FourArrows = 8;
		public const int FourArrowsGray = 9;
		public const int FourRating = 10;
		public const int FourRedToBlack = 11;
		public const int FourTrafficLights = 12;
		public const int FiveArrows = 13;
		public const int FiveArrowsGray = 14;
		public const int FiveQuarters = 15;
		public const int FiveRating = 16;
		/// <summary>
		/// Pairs must match the constants exactly. For example, 7 must stay "3TrafficLights2" and 8
		/// "4Arrows"; otherwise a keyword would carry the code of a set with a different icon
		/// count.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"3Arrows",
			1,
			"3ArrowsGray",
			2,
			"3Flags",
			3,
			"3Signs",
			4,
			"3Symbols",
			5,
			"3Symbols2",
			6,
			"3TrafficLights1",
			7,
			"3TrafficLights2",
			8,
			"4Arrows",
			9,
			"4ArrowsGray",
			10,
			"4Rating",
			11,
			"4RedToBlack",
			12,
			"4TrafficLights",
			13,
			"5Arrows",
			14,
			"5ArrowsGray",
			15,
			"5Quarters",
			16,
			"5Rating"
		});
		internal IconSetType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
