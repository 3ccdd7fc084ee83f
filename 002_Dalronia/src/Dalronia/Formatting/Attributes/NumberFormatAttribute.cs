/*
 * Parses a numbering-format attribute into one of sixty integer codes named by the public
 * constants, covering decimal, letter, roman, bullet and many script-specific styles. The keywords
 * map ties each keyword to the same code as its constant. Parse first tries a keyword, then
 * accepts a plain number, and reports anything else as invalid. Codes run from 1 to 60: Aiueo is
 * 60 rather than 0, and no keyword maps to 0.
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
	using ValueAttribute = Dalronia.Xml.IAttribute;
	public class NumberFormatAttribute: EnumAttributeBase
	{
		/// <summary>
		/// Keep these values in step with the map below, since the map decides what a keyword
		/// yields. For example, "hex" gives 23 and "aiueo" gives 60.
		/// </summary>
		public const int
			Aiueo = 60,
			AiueoFullWidth = 1,
			ArabicAbjad = 2,
			ArabicAlpha = 3,
			Bullet = 4,
			CardinalText = 5,
			Chicago = 6,
			ChineseCounting = 7,
			ChineseCountingThousand = 8,
			ChineseLegalSimplified = 9,
			Chosung = 10,
			Decimal = 11,
			DecimalEnclosedCircle = 12,
			DecimalEnclosedCircleChinese = 13,
			DecimalEnclosedFullstop = 14,
			DecimalEnclosedParen = 15,
			DecimalFullWidth = 16,
			DecimalFullWidth2 = 17,
			DecimalHalfWidth = 18,
			DecimalZero = 19,
			Ganada = 20,
			Hebrew1 = 21,
			Hebrew2 = 22,
			Hex = 23,
			HindiConsonants = 24,
			HindiCounting = 25,
			HindiNumbers = 26,
			HindiVowels = 27,
			IdeographDigital = 28,
			IdeographEnclosedCircle = 29,
			IdeographLegalTraditional = 30,
			IdeographTraditional = 31,
			IdeographZodiac = 32,
			IdeographZodiacTraditional = 33,
			Iroha = 34,
			IrohaFullWidth = 35,
			JapaneseCounting = 36,
			JapaneseDigitalTenThousand = 37,
			JapaneseLegal = 38,
			KoreanCounting = 39,
			KoreanDigital = 40,
			KoreanDigital2 = 41,
			KoreanLegal = 42,
			LowerLetter = 43,
			LowerRoman = 44,
			None = 45,
			NumberInDash = 46,
			Ordinal = 47,
			OrdinalText = 48,
			RussianLower = 49,
			RussianUpper = 50,
			TaiwaneseCounting = 51,
			TaiwaneseCountingThousand = 52,
			TaiwaneseDigital = 53,
			ThaiCounting = 54,
			ThaiLetters = 55,
			ThaiNumbers = 56,
			UpperLetter = 57,
			UpperRoman = 58,
			VietnameseCounting = 59
			;

		/// <summary>
		/// Built from sixty alternating pairs of boxed code and keyword, in the same order as the
		/// constants. A keyword added here without a constant, or with a different code, would
		/// parse to a value no constant names.
		/// </summary>
		private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(new object[]
			{
				(object)60, "aiueo", 	(object)1, "aiueoFullWidth", 	(object)2, "arabicAbjad", 	(object)3, "arabicAlpha", 	(object)4, "bullet", 	(object)5, "cardinalText", 
				(object)6, "chicago", 	(object)7, "chineseCounting", 	(object)8, "chineseCountingThousand", 	(object)9, "chineseLegalSimplified", 	(object)10, "chosung", 	(object)11, "decimal", 
				(object)12, "decimalEnclosedCircle", 	(object)13, "decimalEnclosedCircleChinese", 	(object)14, "decimalEnclosedFullstop", 	(object)15, "decimalEnclosedParen", 	(object)16, "decimalFullWidth", 	(object)17, "decimalFullWidth2", 
				(object)18, "decimalHalfWidth", 	(object)19, "decimalZero", 	(object)20, "ganada", 	(object)21, "hebrew1", 	(object)22, "hebrew2", 	(object)23, "hex", 
				(object)24, "hindiConsonants", 	(object)25, "hindiCounting", 	(object)26, "hindiNumbers", 	(object)27, "hindiVowels", 	(object)28, "ideographDigital", 	(object)29, "ideographEnclosedCircle", 
				(object)30, "ideographLegalTraditional", 	(object)31, "ideographTraditional", 	(object)32, "ideographZodiac", 	(object)33, "ideographZodiacTraditional", 	(object)34, "iroha", 	(object)35, "irohaFullWidth", 
				(object)36, "japaneseCounting", 	(object)37, "japaneseDigitalTenThousand", 	(object)38, "japaneseLegal", 	(object)39, "koreanCounting", 	(object)40, "koreanDigital", 	(object)41, "koreanDigital2", 
				(object)42, "koreanLegal", 	(object)43, "lowerLetter", 	(object)44, "lowerRoman", 	(object)45, "none", 	(object)46, "numberInDash", 	(object)47, "ordinal", 
				(object)48, "ordinalText", 	(object)49, "russianLower", 	(object)50, "russianUpper", 	(object)51, "taiwaneseCounting", 	(object)52, "taiwaneseCountingThousand", 	(object)53, "taiwaneseDigital", 
				(object)54, "thaiCounting", 	(object)55, "thaiLetters", 	(object)56, "thaiNumbers", 	(object)57, "upperLetter", 	(object)58, "upperRoman", 	(object)59, "vietnameseCounting"});

		/// <summary>
		/// Internal, so instances are created within the assembly; both tags go unchanged to the
		/// base parser.
		/// </summary>
		internal NumberFormatAttribute(Tag ownerTag, Tag attributeTag): base(ownerTag, attributeTag)
		{}

		#region Override IAttribute

		/// <summary>
		/// A keyword, or the number of a Word 2003 list format (w:nfc), which ListsParser.ReadFormat reads from the same
		/// attribute; anything else is reported as an invalid value.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The && short-circuits, so TryReadNumberOnly runs only after the keyword lookup
			// fails. A text such as "decimal" therefore resolves to 11 before any numeric read,
			// and ReportInvalidValue runs only when both readers return false.
			if(!TryReadKeyword(context, node, keywords) && !TryReadNumberOnly(context, node))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
