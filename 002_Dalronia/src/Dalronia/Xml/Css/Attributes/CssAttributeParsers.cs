/*
 * Defines parsers for list-style types, an integer extent, overflow, a comma-separated number
 * list, line caps and line joins, among other keyword properties. Most accept one keyword from a
 * table built by PropertyKey.CreateKeywords, whose integer keys reappear as public constants so
 * callers can compare a parsed value's type. The two list-style classes also implement Read from
 * IPropertyReader. This lets CompositeAttribute hand one value to several readers through
 * TryReadCompoundList, with index and state passed by reference between them. Several classes
 * override DefaultValue and Inherited in place of the base behaviour.
 */
using System;

namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IPropertyReader = Dalronia.Xml.Css.CompoundReader;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    #region composite

    /// <summary>
    /// Parses a value made of several parts by giving it, with the readers, to TryReadCompoundList;
    /// if that fails, the whole value is reported as invalid.
    /// </summary>
    internal class CompositeAttribute : CssAttributeParser
    {
        /// <summary>
        /// The readers are kept in the order given to the constructor; the params array is stored
        /// as passed, not copied.
        /// </summary>
        private readonly IPropertyReader[] readers;

        internal CompositeAttribute(Tag startTag, Tag endTag, params IPropertyReader[] readers)
            : base(startTag, endTag)
        {
            this.readers = readers;
        }

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // No single-keyword check comes first; inherit or other keywords are only accepted if
            // one of the readers handles them.
            if (!TryReadCompoundList(source, readers, owner))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion //Methods
    }

    #endregion //composite

    #region list-style-type

    /// <summary>Implements property of list-item formatting object.</summary>
    internal class ListStyleTypeAttribute : CssAttributeParser, IPropertyReader
    {
        #region Types and constants

        /// <summary>
        /// Each constant equals the key paired with its keyword in AttributeValues, from 0 for
        /// inherit up to 103 for parenthesised-lower-latin. Renumbering one without the other
        /// breaks comparisons against parsed values.
        /// </summary>
        public const int Inherit = 0;

        /// <summary>
        /// Key 1 is normal here, while the basic list-style table leaves key 1 unused.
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

        public const int JapaneseInformal = 16;

        public const int LowerArmenian = 17;

        public const int LowerRoman = 18;

        public const int SimpChineseFormal = 19;

        public const int SimpChineseInformal = 20;

        public const int Syriac = 21;

        public const int Tamil = 22;

        public const int TradChineseFormal = 23;

        public const int TradChineseInformal = 24;

        public const int UpperArmenian = 25;

        public const int UpperRoman = 26;

        public const int ArabicIndic = 27;

        public const int Binary = 28;

        public const int Bengali = 29;

        public const int Cambodian = 30;

        public const int Decimal = 31;

        public const int DecimalLeadingZero = 32;

        public const int Devanagari = 33;

        public const int Gujarati = 34;

        public const int Gurmukhi = 35;

        public const int Kannada = 36;

        public const int Khmer = 37;

        public const int Lao = 38;

        public const int LowerHexadecimal = 39;

        public const int Malayalam = 40;

        public const int Mongolian = 41;

        public const int Myanmar = 42;

        public const int Octal = 43;

        public const int Oriya = 44;

        public const int Persian = 45;

        public const int Telugu = 46;

        public const int Tibetan = 47;

        public const int Thai = 48;

        public const int UpperHexadecimal = 49;

        public const int Urdu = 50;

        public const int Afar = 51;

        public const int Amharic = 52;

        public const int AmharicAbegede = 53;

        public const int CjkEarthlyBranch = 54;

        public const int CjkHeavenlyStem = 55;

        public const int Ethiopic = 56;

        public const int EthiopicAbegede = 57;

        public const int EthiopicAbegedeAmEt = 58;

        public const int EthiopicAbegedeGez = 59;

        public const int EthiopicAbegedeTiEr = 60;

        public const int EthiopicAbegedeTiEt = 61;

        public const int EthiopicHalehameAaEr = 62;

        public const int EthiopicHalehameAaEt = 63;

        public const int EthiopicHalehameAmEt = 64;

        public const int EthiopicHalehameGez = 65;

        public const int EthiopicHalehameOmEt = 66;

        public const int EthiopicHalehameSidEt = 67;

        public const int EthiopicHalehameSoEt = 68;

        public const int EthiopicHalehameTiEr = 69;

        public const int EthiopicHalehameTiEt = 70;

        public const int EthiopicHalehameTig = 71;

        public const int Hangul = 72;

        public const int HangulConsonant = 73;

        public const int Hiragana = 74;

        public const int HiraganaIroha = 75;

        public const int Katakana = 76;

        public const int KatakanaIroha = 77;

        public const int LowerAlpha = 78;

        public const int LowerGreek = 79;

        public const int LowerNorwegian = 80;

        public const int LowerLatin = 81;

        public const int Oromo = 82;

        public const int Sidama = 83;

        public const int Somali = 84;

        public const int Tigre = 85;

        public const int TigrinyaEr = 86;

        public const int TigrinyaErAbegede = 87;

        public const int TigrinyaEt = 88;

        public const int TigrinyaEtAbegede = 89;

        public const int UpperAlpha = 90;

        public const int UpperGreek = 91;

        public const int UpperNorwegian = 92;

        public const int UpperLatin = 93;

        public const int Asterisks = 94;

        public const int Footnote = 95;

        public const int CircledDecimal = 96;

        public const int CircledLowerLatin = 97;

        public const int CircledUpperLatin = 98;

        public const int DottedDecimal = 99;

        public const int DoubleCircledDecimal = 100;

        public const int FilledCircledDecimal = 101;

        public const int ParenthesisedDecimal = 102;

        public const int ParenthesisedLowerLatin = 103;

        /// <summary>Value types list supposed.</summary>

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "normal", 2, "none", 3, "box",
            4, "check", 5, "circle", 6, "diamond", 7, "disc", 8, "hyphen",
            9, "square", 10, "armenian", 11, "cjk-ideographic", 12, "ethiopic-numeric", 13, "georgian", 14, "hebrew",
            15, "japanese-formal", 16, "japanese-informal", 17, "lower-armenian", 18, "lower-roman",
            19, "simp-chinese-formal", 20, "simp-chinese-informal", 21, "syriac", 22, "tamil", 23, "trad-chinese-formal",
            24, "trad-chinese-informal", 25, "upper-armenian", 26, "upper-roman", 27, "arabic-indic", 28, "binary",
            29, "bengali", 30, "cambodian", 31, "decimal", 32, "decimal-leading-zero",
            33, "devanagari", 34, "gujarati", 35, "gurmukhi", 36, "kannada", 37, "khmer",
            38, "lao", 39, "lower-hexadecimal", 40, "malayalam", 41, "mongolian", 42, "myanmar",
            43, "octal", 44, "oriya", 45, "persian", 46, "telugu", 47, "tibetan",
            48, "thai", 49, "upper-hexadecimal", 50, "urdu", 51, "afar", 52, "amharic",
            53, "amharic-abegede", 54, "cjk-earthly-branch", 55, "cjk-heavenly-stem", 56, "ethiopic",
            57, "ethiopic-abegede", 58, "ethiopic-abegede-am-et", 59, "ethiopic-abegede-gez", 60, "ethiopic-abegede-ti-er",
            61, "ethiopic-abegede-ti-et", 62, "ethiopic-halehame-aa-er", 63, "ethiopic-halehame-aa-et",
            64, "ethiopic-halehame-am-et",
            65, "ethiopic-halehame-gez", 66, "ethiopic-halehame-om-et", 67, "ethiopic-halehame-sid-et",
            68, "ethiopic-halehame-so-et",
            69, "ethiopic-halehame-ti-er", 70, "ethiopic-halehame-ti-et", 71, "ethiopic-halehame-tig", 72, "hangul",
            73, "hangul-consonant",
            74, "hiragana", 75, "hiragana-iroha", 76, "katakana", 77, "katakana-iroha", 78, "lower-alpha",
            79, "lower-greek", 80, "lower-norwegian", 81, "lower-latin", 82, "oromo", 83, "sidama", 84, "somali",
            85, "tigre", 86, "tigrinya-er", 87, "tigrinya-er-abegede",
            88, "tigrinya-et", 89, "tigrinya-et-abegede", 90, "upper-alpha",
            91, "upper-greek", 92, "upper-norwegian", 93, "upper-latin", 94, "asterisks", 95, "footnote",
            96, "circled-decimal", 97, "circled-lower-latin", 98, "circled-upper-latin", 99, "dotted-decimal",
            100, "double-circled-decimal", 101, "filled-circled-decimal", 102, "parenthesised-decimal", 103,
            "parenthesised-lower-latin");

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the
        /// Dalronia.Xml.Css.Attributes.ListStyleTypeAttribute class.</summary>
        internal ListStyleTypeAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Methods

        #region CommonAttribute members

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            // Parse accepts only a single keyword from the table; any other text is reported.
            if (TryReadKeyword(source, owner, AttributeValues) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion

        #region IConditional members

        /// <summary>
        /// Entry point for compound values: reads one keyword at index through the static
        /// ReadKeyedValue overload, passing index and state by reference so the caller continues
        /// from where this reader stopped.
        /// </summary>
        public IAttributeValue Read(ValueReader source, ref int index, ref int state,
            StyleNode owner)
        {
            return CssAttributeParser.ReadKeyedValue(source, ref index, ref state, owner,
                AttributeValues);
        }

        #endregion

        #endregion //Methods
    }

    #endregion //list-style-type

    #region basic-list-style-type

    /// <summary>
    /// A smaller list-style type set with its own numbering. Key 1 is unused; none is 2 as in the
    /// larger table, but disc is 3 here rather than 7, so constants from the two classes must not
    /// be mixed.
    /// </summary>
    internal class BasicListStyleTypeAttribute : CssAttributeParser, IPropertyReader
    {
        /// <summary>Initializes a new instance of the Dalronia.Xml.Css.Attributes.BasicListStyleTypeAttribute class.
        /// </summary>
        internal BasicListStyleTypeAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
            // This runs after the field initializers, so the keyword table exists when disc is
            // looked up for the default.
            defaultValue = AttributeValues["disc"];
        }

        #region Types and constants

        public const int Inherit = 0;

        /// <summary>
        /// Key 1 is skipped in this class; numbering resumes at 2.
        /// </summary>
        public const int None = 2;

        public const int Disc = 3;

        public const int Circle = 4;

        public const int Square = 5;

        public const int Decimal = 6;

        public const int DecimalLeadingZero = 7;

        public const int LowerRoman = 8;

        public const int UpperRoman = 9;

        public const int Georgian = 10;

        public const int Armenian = 11;

        public const int LowerLatin = 12;

        public const int LowerAlpha = 13;

        public const int UpperLatin = 14;

        public const int UpperAlpha = 15;

        public const int LowerGreek = 16;

        #endregion //Types and constants

        #region Fields

        /// <summary>
        /// The disc keyword instance taken from AttributeValues, returned by DefaultValue.
        /// </summary>
        private readonly IAttributeValue defaultValue;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 2, "none", 4, "circle", 3, "disc", 5, "square", 11, "armenian",
            10, "georgian", 8, "lower-roman", 9, "upper-roman", 6, "decimal", 7, "decimal-leading-zero",
            13, "lower-alpha", 16, "lower-greek", 12, "lower-latin", 15, "upper-alpha", 14, "upper-latin"
            );

        #endregion //Fields

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // Only one of the sixteen keywords in the table is accepted as the whole value.
            if (TryReadKeyword(source, owner, AttributeValues) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        protected override IAttributeValue DefaultValue
        {
            get { return defaultValue; }
        }

        #region Methods

        #region IConditional members

        /// <summary>
        /// The same compound reading as the larger list-style parser, limited to this class's
        /// sixteen keywords.
        /// </summary>
        public IAttributeValue Read(ValueReader source, ref int index, ref int state,
            StyleNode owner)
        {
            return CssAttributeParser.ReadKeyedValue(source, ref index, ref state, owner, AttributeValues);
        }

        #endregion

        #endregion //Methods
    }

    #endregion //basic-list-style-type

    #region extent

    /// <summary>
    /// An integer-valued property that accepts an integer or inherit, with 2 as the default.
    /// </summary>
    internal class ExtentAttribute : CssAttributeParser
    {
        #region Fields

        /// <summary>
        /// One shared default instance holding the integer 2, returned every time DefaultValue is
        /// read.
        /// </summary>
        private readonly Dalronia.Xml.Attributes.IntegerAttribute defaultValue = new Dalronia.Xml.Attributes.IntegerAttribute(2);

        #endregion //Fields

        #region Constructors

        public ExtentAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Returns true if this property is a property which is inherited, false if not
        /// </summary>
        public override bool Inherited
        {
            get { return true; }
        }

        #endregion

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // The integer is tried before the inherit keyword; a value that is neither is reported
            // as invalid.
            if (!TryReadInteger(source, owner) && !TryReadInherit(source, owner))
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #region Methods

        protected override IAttributeValue DefaultValue
        {
            get { return defaultValue; }
        }

        #endregion //Methods
    }

    #endregion //extent

    #region overflow

    /// <summary>
    /// A five-keyword property that keeps the base DefaultValue and Inherited.
    /// </summary>
    internal class OverflowAttribute : CssAttributeParser
    {
        #region Fields

        public const int Inherit = 0;
        public const int Visible = 1;
        public const int Hidden = 2;
        public const int Scroll = 3;
        public const int Auto = 4;

        /// <summary>
        /// The table keys match the constants above, Inherit through Auto.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords
            (Inherit, "inherit", Visible, "visible", Hidden, "hidden", Scroll, "scroll", Auto, "auto");

        #endregion

        #region Constructors

        public OverflowAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            if (!TryReadKeyword(source, owner, AttributeValues))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion
    }

    #endregion //overflow

    #region auto-inherited

    /// <summary>
    /// Accepts the keyword auto or, failing that, any identifier text. It is marked inherited with
    /// auto as the default.
    /// </summary>
    internal class AutoInheritedAttribute : CssAttributeParser
    {
        #region Fields

        public const int Auto = 1;

        /// <summary>
        /// Only auto is listed, under key 1; there is no entry for key 0 or inherit.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(1, "auto");

        #endregion

        #region Constructors

        internal AutoInheritedAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        protected override IAttributeValue DefaultValue
        {
            get
            {
                // The auto instance from this parser's own table is reused as the default.
                return AttributeValues["auto"];
            }
        }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // The keyword check runs first, so the text auto is taken as the keyword, not as
            // identifier text.
            if (!TryReadKeyword(source, owner, AttributeValues) && !TryReadIdentifierText(source, owner))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion
    }

    #endregion //auto-inherited

    #region rendering-intent

    /// <summary>Implements rendering-intent attribute.</summary>
    internal class RenderingIntentAttribute : CssAttributeParser
    {
        #region Types and constants

        /// <summary>
        /// Constants 0 to 5 match the keys in AttributeValues. The last four are declared after the
        /// table but use the same numbers.
        /// </summary>
        public const int Inherit = 0;

        public const int Auto = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "auto", 2, "perceptual", 3, "relative-colorimetric", 4, "saturation",
            5, "absolute-colorimetric");

        /// <summary>perceptual rendering intent.</summary>
        public const int Perceptual = 2;

        /// <summary>relative-colorimetric rendering intent.</summary>
        public const int RelativeColorimetric = 3;

        /// <summary>saturation rendering intent.</summary>
        public const int Saturation = 4;

        /// <summary>absolute-colorimetric rendering intent.</summary>
        public const int AbsoluteColorimetric = 5;

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the
        /// Dalronia.Xml.Css.Attributes.RenderingIntentAttribute class.</summary>
        public RenderingIntentAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Methods

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // Exactly one keyword from the six-entry table is accepted.
            if (TryReadKeyword(source, owner, AttributeValues) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion
    }

    #endregion //rendering-intent

    #region comma-list

    /// <summary>
    /// Parses either the keyword inherit or none, or a comma-separated list of numbers or lengths;
    /// a list of odd length is repeated once to make it even.
    /// </summary>
    internal class CommaListAttribute : CssAttributeParser
    {
        #region Types and constants

        public const int Inherit = 0;

        public const int None = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "none");

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="CommaListAttribute"/> class
        /// for the specified XML-tag.</summary>
        public CommaListAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Properties

        protected override IAttributeValue DefaultValue
        {
            // When no value is set, the none keyword is the default.
            get { return AttributeValues["none"]; }
        }

        /// <summary>
        /// Returns true if this property is a property which is inherited, false if not
        /// </summary>
        public override bool Inherited
        {
            get { return true; }
        }

        #endregion //Properties

        #region Methods

        #region CommonAttribute members

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            // A lone keyword ends parsing here; the list path below is only for non-keyword text.
            if (TryReadKeyword(source, owner, AttributeValues))
                return;

            // Items are collected here and the list is stored only after the whole value checks
            // out.
            var attributeSet = new Dalronia.Xml.Attributes.ListAttribute();
            int index;

            index = 0;
            // The first item has no leading comma; if it cannot be read, it is simply not added.
            IAttributeValue item = ReadNumberOrLength(source, ref index);
            if (item != null)
            {
                attributeSet.Items.Add(item);
            }

            // Each further item must follow a comma. Reading stops when no comma is found or a
            // comma is not followed by a number or length.
            while (source.SkipSeparator(',', ref index))
            {
                item = ReadNumberOrLength(source, ref index);
                if (item == null)
                {
                    break;
                }
                attributeSet.Items.Add(item);
            }

            // count is taken before the duplication below, so the copy loop runs exactly count
            // times and never sees the items it appends.
            int count = attributeSet.Items.Count;
            // The list is stored only if at least one item was read and the trailing
            // SkipWhitespace check passes; otherwise nothing is stored.
            if (count > 0 && !source.SkipWhitespace(ref index))
            {
                // An odd list is made even by appending the same items again in order. For 1, 2, 3
                // the stored list is 1, 2, 3, 1, 2, 3; an even list such as 4, 2 is stored
                // unchanged.
                if ((count % 2) == 1)
                {
                    for (int i = 0; i < count; i++)
                    {
                        attributeSet.Items.Add(attributeSet.Items[i]);
                    }
                }

                owner.Attributes[this] = attributeSet;
            }
            else
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion

        #endregion //Methods
    }

    #endregion //comma-list

    #region line-cap

    /// <summary>
    /// A four-keyword property with butt as the default, marked inherited; only the table keywords
    /// are accepted.
    /// </summary>
    internal class LineCapAttribute : CssAttributeParser
    {
        #region Fields

        public const int Inherit = 0;
        public const int Butt = 1;
        public const int Round = 2;

        public const int Square = 3;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(Inherit, "inherit", Butt, "butt", Round, "round", Square, "square");

        #endregion

        #region Constructors

        public LineCapAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag) {}

        #endregion

        protected override IAttributeValue DefaultValue
        {
            get
            {
                // The butt keyword instance from the table is the default.
                return AttributeValues["butt"];
            }
        }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            if (!TryReadKeyword(source, owner, AttributeValues))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion
    }

    #endregion //line-cap

    #region line-join

    /// <summary>Implements line-join attribute.</summary>
    internal class LineJoinAttribute : CssAttributeParser
    {
        #region Types and constants

        /// <summary>
        /// Round and Bevel are declared after the table but must equal its keys 2 and 3.
        /// </summary>
        public const int Inherit = 0;

        public const int Miter = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "miter", 2, "round",
            3, "bevel");

        public const int Round = 2;

        public const int Bevel = 3;

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the
        /// Dalronia.Xml.Css.Attributes.LineJoinAttribute class.</summary>
        public LineJoinAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Miter is the default when no value is set, and the property is marked inherited.
        /// </summary>
        protected override IAttributeValue DefaultValue
        {
            get { return AttributeValues["miter"]; }
        }

        public override bool Inherited
        {
            get { return true; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // Only a single keyword from the table is accepted.
            if (TryReadKeyword(source, owner, AttributeValues) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion //Methods
    }

    #endregion //line-join
}
