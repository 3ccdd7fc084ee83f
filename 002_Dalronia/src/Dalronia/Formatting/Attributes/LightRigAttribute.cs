/*
 * Parses the attribute as one of 27 keywords, "balanced" through "twoPt", each mapped to the
 * number of the public constant with the same name. Parse gives the keyword map to TryReadKeyword
 * and reports the value through ReportInvalidValue when it matches no entry.
 */
namespace Dalronia.Formatting.Attributes{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
using Dalronia;
using Dalronia.Collections;
using Dalronia.Core;
using Dalronia.Xml;
using System.Xml;

	public class LightRigAttribute: EnumAttributeBase{
		/// <summary>
		/// Values run without gaps from 0 to 26 in alphabetical keyword order. The twelve numbered
		/// "legacy" keywords occupy 9 through 20, four each for Flat, Harsh and Normal.
		/// </summary>
		public const int Balanced = 0;
		public const int BrightRoom = 1;
		public const int Chilly = 2;
		public const int Contrasting = 3;
		public const int Flat = 4;
		public const int Flood = 5;
		public const int Freezing = 6;
		public const int Glow = 7;
		public const int Harsh = 8;
		public const int LegacyFlat1 = 9;
		public const int LegacyFlat2 = 10;
		public const int LegacyFlat3 = 11;
		public const int LegacyFlat4 = 12;
		public const int LegacyHarsh1 = 13;
		public const int LegacyHarsh2 = 14;
		public const int LegacyHarsh3 = 15;
		public const int LegacyHarsh4 = 16; 
		public const int LegacyNormal1 = 17;
		public const int LegacyNormal2 = 18;
		public const int LegacyNormal3 = 19; 
		public const int LegacyNormal4 = 20;
		public const int Morning = 21;
		public const int Soft = 22;
		public const int Sunrise = 23; 
		public const int Sunset = 24; 
		public const int ThreePt = 25;
		public const int TwoPt = 26;
		
		/// <summary>
		/// Keep each number here equal to its constant above. A new keyword needs a pair here and a
		/// constant there, using the next free number, 27.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "balanced", 
			1, "brightRoom", 
			2, "chilly",
			3, "contrasting",
			4, "flat",
			5, "flood",
			6, "freezing",
			7, "glow",
			8, "harsh",
			9, "legacyFlat1",
			10, "legacyFlat2",
			11, "legacyFlat3",
			12, "legacyFlat4",
			13, "legacyHarsh1",
			14, "legacyHarsh2",
			15, "legacyHarsh3",
			16, "legacyHarsh4",
			17, "legacyNormal1",
			18, "legacyNormal2",
			19, "legacyNormal3",
			20, "legacyNormal4",
			21, "morning",
			22, "soft",
			23, "sunrise",
			24, "sunset",
			25, "threePt",
			26, "twoPt"
		);

		internal LightRigAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}

		/// <summary>
		/// A failed keyword read is the only error case checked here.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				ReportInvalidValue(context, node, lineInfo, errorHandler);
			}
		}
	}
}
