/*
 * Maps list-style-type keywords to integer codes through one lookup table that two entry points
 * share. Parse checks a whole attribute value with TryReadKeyword and calls ReportInvalidValue
 * when that fails. Read lets a caller consume a value at a given position through ReadTableValue
 * with the same table. The public constants give names to the codes stored in the table. Adding a
 * style needs both a constant and a table pair that carry the same number.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Styles;
    using System;
    using System.Xml;

    /// <summary>
    /// Derives from CssAttributeParser for Parse and ReportInvalidValue and implements
    /// CompoundReader through Read; both members use the same keywords field.
    /// </summary>
    public class ExtendedListStyleTypeAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        /// <summary>
        /// Inherit is an ordinary table entry here, code 0 for the keyword inherit, so it goes
        /// through the same lookup as every other keyword rather than through a separate check.
        /// </summary>
        public const int Inherit = 0;
        /// <summary>
        /// Codes are consecutive from 0 to 0x67, that is 103, and the table lists them in the same
        /// order.
        /// </summary>
        public const int Normal = 1;
        public const int None = 2;
        public const int Box = 3;
        public const int Check = 4;
        public const int Circle = 5;
        public const int Diamond = 6;
        public const int Disc = 7;
        public const int Hyphen = 8;
        public const int Square = 9;
        public const int Armenian = 10;
        public const int CjkIdeographic = 11;
        public const int EthiopicNumeric = 12;
        public const int Georgian = 13;
        public const int Hebrew = 14;
        public const int JapaneseFormal = 15;
        /// <summary>
        /// Decimal and hexadecimal literals are mixed but form one sequence: 0x10 is 16, the code
        /// after JapaneseFormal at 15, and 0x67 at the end is 103.
        /// </summary>
        public const int JapaneseInformal = 0x10;
        public const int LowerArmenian = 0x11;
        public const int LowerRoman = 0x12;
        public const int SimpChineseFormal = 0x13;
        public const int SimpChineseInformal = 20;
        public const int Syriac = 0x15;
        public const int Tamil = 0x16;
        public const int TradChineseFormal = 0x17;
        public const int TradChineseInformal = 0x18;
        public const int UpperArmenian = 0x19;
        public const int UpperRoman = 0x1a;
        public const int ArabicIndic = 0x1b;
        public const int Binary = 0x1c;
        public const int Bengali = 0x1d;
        public const int Cambodian = 30;
        public const int Decimal = 0x1f;
        public const int DecimalLeadingZero = 0x20;
        public const int Devanagari = 0x21;
        public const int Gujarati = 0x22;
        public const int Gurmukhi = 0x23;
        public const int Kannada = 0x24;
        public const int Khmer = 0x25;
        public const int Lao = 0x26;
        public const int LowerHexadecimal = 0x27;
        public const int Malayalam = 40;
        public const int Mongolian = 0x29;
        public const int Myanmar = 0x2a;
        public const int Octal = 0x2b;
        public const int Oriya = 0x2c;
        public const int Persian = 0x2d;
        public const int Telugu = 0x2e;
        public const int Tibetan = 0x2f;
        public const int Thai = 0x30;
        public const int UpperHexadecimal = 0x31;
        public const int Urdu = 50;
        public const int Afar = 0x33;
        public const int Amharic = 0x34;
        public const int AmharicAbegede = 0x35;
        public const int CjkEarthlyBranch = 0x36;
        public const int CjkHeavenlyStem = 0x37;
        public const int Ethiopic = 0x38;
        public const int EthiopicAbegede = 0x39;
        public const int EthiopicAbegedeAmEt = 0x3a;
        public const int EthiopicAbegedeGez = 0x3b;
        public const int EthiopicAbegedeTiEr = 60;
        public const int EthiopicAbegedeTiEt = 0x3d;
        public const int EthiopicHalehameAaEr = 0x3e;
        public const int EthiopicHalehameAaEt = 0x3f;
        public const int EthiopicHalehameAmEt = 0x40;
        public const int EthiopicHalehameGez = 0x41;
        public const int EthiopicHalehameOmEt = 0x42;
        public const int EthiopicHalehameSidEt = 0x43;
        public const int EthiopicHalehameSoEt = 0x44;
        public const int EthiopicHalehameTiEr = 0x45;
        public const int EthiopicHalehameTiEt = 70;
        public const int EthiopicHalehameTig = 0x47;
        public const int Hangul = 0x48;
        public const int HangulConsonant = 0x49;
        public const int Hiragana = 0x4a;
        public const int HiraganaIroha = 0x4b;
        public const int Katakana = 0x4c;
        public const int KatakanaIroha = 0x4d;
        public const int LowerAlpha = 0x4e;
        public const int LowerGreek = 0x4f;
        public const int LowerNorwegian = 80;
        public const int LowerLatin = 0x51;
        public const int Oromo = 0x52;
        public const int Sidama = 0x53;
        public const int Somali = 0x54;
        public const int Tigre = 0x55;
        public const int TigrinyaEr = 0x56;
        public const int TigrinyaErAbegede = 0x57;
        public const int TigrinyaEt = 0x58;
        public const int TigrinyaEtAbegede = 0x59;
        public const int UpperAlpha = 90;
        public const int UpperGreek = 0x5b;
        public const int UpperNorwegian = 0x5c;
        public const int UpperLatin = 0x5d;
        public const int Asterisks = 0x5e;
        public const int Footnote = 0x5f;
        public const int CircledDecimal = 0x60;
        public const int CircledLowerLatin = 0x61;
        public const int CircledUpperLatin = 0x62;
        public const int DottedDecimal = 0x63;
        public const int DoubleCircledDecimal = 100;
        public const int FilledCircledDecimal = 0x65;
        public const int ParenthesisedDecimal = 0x66;
        public const int ParenthesisedLowerLatin = 0x67;
        /// <summary>
        /// CreateAttributeMap receives a flat array that alternates code and keyword, code first.
        /// Row breaks do not follow the pairs, so a row can end with a code whose keyword starts
        /// the next row, as 0x1d and bengali do. Because this is an instance field initializer, the
        /// map is built anew for every instance.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 
            0, "inherit", 1, "normal", 2, "none", 3, "box", 4, "check", 5, "circle", 6, "diamond", 7, "disc", 8, "hyphen", 9, "square", 
            10, "armenian", 11, "cjk-ideographic", 12, "ethiopic-numeric", 13, "georgian", 14, "hebrew", 15, "japanese-formal", 0x10, "japanese-informal", 0x11, "lower-armenian", 0x12, "lower-roman", 0x13, "simp-chinese-formal", 
            20, "simp-chinese-informal", 0x15, "syriac", 0x16, "tamil", 0x17, "trad-chinese-formal", 0x18, "trad-chinese-informal", 0x19, "upper-armenian", 0x1a, "upper-roman", 0x1b, "arabic-indic", 0x1c, "binary", 0x1d, 
            "bengali", 30, "cambodian", 0x1f, "decimal", 0x20, "decimal-leading-zero", 0x21, "devanagari", 0x22, "gujarati", 0x23, "gurmukhi", 0x24, "kannada", 0x25, "khmer", 0x26, "lao", 
            0x27, "lower-hexadecimal", 40, "malayalam", 0x29, "mongolian", 0x2a, "myanmar", 0x2b, "octal", 0x2c, "oriya", 0x2d, "persian", 0x2e, "telugu", 0x2f, 
            "tibetan", 0x30, "thai", 0x31, "upper-hexadecimal", 50, "urdu", 0x33, "afar", 0x34, "amharic", 0x35, "amharic-abegede", 0x36, "cjk-earthly-branch", 0x37, "cjk-heavenly-stem", 
            0x38, "ethiopic", 0x39, "ethiopic-abegede", 0x3a, "ethiopic-abegede-am-et", 0x3b, "ethiopic-abegede-gez", 60, "ethiopic-abegede-ti-er", 0x3d, "ethiopic-abegede-ti-et", 0x3e, "ethiopic-halehame-aa-er", 0x3f, "ethiopic-halehame-aa-et", 
            0x40, "ethiopic-halehame-am-et", 0x41, "ethiopic-halehame-gez", 0x42, "ethiopic-halehame-om-et", 0x43, "ethiopic-halehame-sid-et", 0x44, "ethiopic-halehame-so-et", 0x45, "ethiopic-halehame-ti-er", 70, "ethiopic-halehame-ti-et", 0x47, "ethiopic-halehame-tig", 
            0x48, "hangul", 0x49, "hangul-consonant", 0x4a, "hiragana", 0x4b, "hiragana-iroha", 0x4c, "katakana", 0x4d, "katakana-iroha", 0x4e, "lower-alpha", 0x4f, "lower-greek", 
            80, "lower-norwegian", 0x51, "lower-latin", 0x52, "oromo", 0x53, "sidama", 0x54, "somali", 0x55, "tigre", 0x56, "tigrinya-er", 0x57, "tigrinya-er-abegede", 
            0x58, "tigrinya-et", 0x59, "tigrinya-et-abegede", 90, "upper-alpha", 0x5b, "upper-greek", 0x5c, "upper-norwegian", 0x5d, "upper-latin", 0x5e, "asterisks", 0x5f, "footnote", 0x60, 
            "circled-decimal", 0x61, "circled-lower-latin", 0x62, "circled-upper-latin", 0x63, "dotted-decimal", 100, "double-circled-decimal", 0x65, "filled-circled-decimal", 0x66, "parenthesised-decimal", 0x67, "parenthesised-lower-latin"
         });

        /// <summary>
        /// No extra state is set up; the keyword table comes from its field initializer, which runs
        /// before the base constructor.
        /// </summary>
        internal ExtendedListStyleTypeAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        /// <summary>
        /// Read implements CompoundReader, named here by the alias IStyleInheritance. It hands
        /// position and itemIndex by reference, along with node and the table, to the static
        /// ReadTableValue and returns that call's result unchanged.
        /// </summary>
        public AttributeValue Read(ParseContext text, ref int position, ref int itemIndex, ElementNode node)
        {
            return Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadTableValue(text, ref position, ref itemIndex, node, this.keywords);
        }

        /// <summary>
        /// Only the keyword table is tried, and unlike the font weight and position parsers, no
        /// ApplyFlags call follows a successful read.
        /// </summary>
        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }
    }
}
