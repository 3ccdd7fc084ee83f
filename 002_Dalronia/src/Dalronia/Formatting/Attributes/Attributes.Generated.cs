/*
 * Fourteen parsers for keyword-valued attributes, each deriving from the CSS attribute parser
 * aliased here as EnumAttributeBase. Every class follows one pattern: public integer constants
 * numbered from 0, a per-instance valueMap that AttributeFactory.CreateAttributeMap builds from an
 * array alternating each code with its keyword, an internal constructor that hands tag and
 * ownerTag to the base, and a Parse override. Parse gives the node and valueMap to TryReadKeyword
 * and calls ReportInvalidValue with the context, node, line info and tree only when that returns
 * false. In every class except DiagramOptionValue, the codes follow the case-insensitive
 * alphabetical order of the keywords, so a code's number cannot be read off its meaning.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    /// <summary>
    /// Maps 54 fill-pattern keywords to codes 0 to 53 in alphabetical order of the keyword text, so
    /// similar patterns are not grouped: the dash forms take 1 to 4, the dk forms 8 to 11, the lt
    /// forms 20 to 23 and the wd forms 50 and 51.
    /// </summary>
    public class PatternFillValue: EnumAttributeBase
    {
        /// <summary>
        /// Cross<br/>
        /// (Value = 0)
        /// </summary>
        public const int Cross = 0;
        
        /// <summary>
        /// DashDnDiag<br/>
        /// (Value = 1)
        /// </summary>
        public const int DashDnDiag = 1;
        
        /// <summary>
        /// DashHorz<br/>
        /// (Value = 2)
        /// </summary>
        public const int DashHorz = 2;
        
        /// <summary>
        /// DashUpDiag<br/>
        /// (Value = 3)
        /// </summary>
        public const int DashUpDiag = 3;
        
        /// <summary>
        /// DashVert<br/>
        /// (Value = 4)
        /// </summary>
        public const int DashVert = 4;
        
        /// <summary>
        /// DiagBrick<br/>
        /// (Value = 5)
        /// </summary>
        public const int DiagBrick = 5;
        
        /// <summary>
        /// DiagCross<br/>
        /// (Value = 6)
        /// </summary>
        public const int DiagCross = 6;
        
        /// <summary>
        /// Divot<br/>
        /// (Value = 7)
        /// </summary>
        public const int Divot = 7;
        
        /// <summary>
        /// DkDnDiag<br/>
        /// (Value = 8)
        /// </summary>
        public const int DkDnDiag = 8;
        
        /// <summary>
        /// DkHorz<br/>
        /// (Value = 9)
        /// </summary>
        public const int DkHorz = 9;
        
        /// <summary>
        /// DkUpDiag<br/>
        /// (Value = 10)
        /// </summary>
        public const int DkUpDiag = 10;
        
        /// <summary>
        /// DkVert<br/>
        /// (Value = 11)
        /// </summary>
        public const int DkVert = 11;
        
        /// <summary>
        /// DnDiag<br/>
        /// (Value = 12)
        /// </summary>
        public const int DnDiag = 12;
        
        /// <summary>
        /// DotDmnd<br/>
        /// (Value = 13)
        /// </summary>
        public const int DotDmnd = 13;
        
        /// <summary>
        /// DotGrid<br/>
        /// (Value = 14)
        /// </summary>
        public const int DotGrid = 14;
        
        /// <summary>
        /// Horz<br/>
        /// (Value = 15)
        /// </summary>
        public const int Horz = 15;
        
        /// <summary>
        /// HorzBrick<br/>
        /// (Value = 16)
        /// </summary>
        public const int HorzBrick = 16;
        
        /// <summary>
        /// LgCheck<br/>
        /// (Value = 17)
        /// </summary>
        public const int LgCheck = 17;
        
        /// <summary>
        /// LgConfetti<br/>
        /// (Value = 18)
        /// </summary>
        public const int LgConfetti = 18;
        
        /// <summary>
        /// LgGrid<br/>
        /// (Value = 19)
        /// </summary>
        public const int LgGrid = 19;
        
        /// <summary>
        /// LtDnDiag<br/>
        /// (Value = 20)
        /// </summary>
        public const int LtDnDiag = 20;
        
        /// <summary>
        /// LtHorz<br/>
        /// (Value = 21)
        /// </summary>
        public const int LtHorz = 21;
        
        /// <summary>
        /// LtUpDiag<br/>
        /// (Value = 22)
        /// </summary>
        public const int LtUpDiag = 22;
        
        /// <summary>
        /// LtVert<br/>
        /// (Value = 23)
        /// </summary>
        public const int LtVert = 23;
        
        /// <summary>
        /// NarHorz<br/>
        /// (Value = 24)
        /// </summary>
        public const int NarHorz = 24;
        
        /// <summary>
        /// NarVert<br/>
        /// (Value = 25)
        /// </summary>
        public const int NarVert = 25;
        
        /// <summary>
        /// OpenDmnd<br/>
        /// (Value = 26)
        /// </summary>
        public const int OpenDmnd = 26;
        
        /// <summary>
        /// Pct10<br/>
        /// (Value = 27)
        /// </summary>
        public const int Pct10 = 27;
        
        /// <summary>
        /// Pct20<br/>
        /// (Value = 28)
        /// </summary>
        public const int Pct20 = 28;
        
        /// <summary>
        /// Pct25<br/>
        /// (Value = 29)
        /// </summary>
        public const int Pct25 = 29;
        
        /// <summary>
        /// Pct30<br/>
        /// (Value = 30)
        /// </summary>
        public const int Pct30 = 30;
        
        /// <summary>
        /// Pct40<br/>
        /// (Value = 31)
        /// </summary>
        public const int Pct40 = 31;
        
        /// <summary>
        /// Pct5<br/>
        /// (Value = 32)
        /// </summary>
        public const int Pct5 = 32;
        
        /// <summary>
        /// Pct50<br/>
        /// (Value = 33)
        /// </summary>
        public const int Pct50 = 33;
        
        /// <summary>
        /// Pct60<br/>
        /// (Value = 34)
        /// </summary>
        public const int Pct60 = 34;
        
        /// <summary>
        /// Pct70<br/>
        /// (Value = 35)
        /// </summary>
        public const int Pct70 = 35;
        
        /// <summary>
        /// Pct75<br/>
        /// (Value = 36)
        /// </summary>
        public const int Pct75 = 36;
        
        /// <summary>
        /// Pct80<br/>
        /// (Value = 37)
        /// </summary>
        public const int Pct80 = 37;
        
        /// <summary>
        /// Pct90<br/>
        /// (Value = 38)
        /// </summary>
        public const int Pct90 = 38;
        
        /// <summary>
        /// Plaid<br/>
        /// (Value = 39)
        /// </summary>
        public const int Plaid = 39;
        
        /// <summary>
        /// Shingle<br/>
        /// (Value = 40)
        /// </summary>
        public const int Shingle = 40;
        
        /// <summary>
        /// SmCheck<br/>
        /// (Value = 41)
        /// </summary>
        public const int SmCheck = 41;
        
        /// <summary>
        /// SmConfetti<br/>
        /// (Value = 42)
        /// </summary>
        public const int SmConfetti = 42;
        
        /// <summary>
        /// SmGrid<br/>
        /// (Value = 43)
        /// </summary>
        public const int SmGrid = 43;
        
        /// <summary>
        /// SolidDmnd<br/>
        /// (Value = 44)
        /// </summary>
        public const int SolidDmnd = 44;
        
        /// <summary>
        /// Sphere<br/>
        /// (Value = 45)
        /// </summary>
        public const int Sphere = 45;
        
        /// <summary>
        /// Trellis<br/>
        /// (Value = 46)
        /// </summary>
        public const int Trellis = 46;
        
        /// <summary>
        /// UpDiag<br/>
        /// (Value = 47)
        /// </summary>
        public const int UpDiag = 47;
        
        /// <summary>
        /// Vert<br/>
        /// (Value = 48)
        /// </summary>
        public const int Vert = 48;
        
        /// <summary>
        /// Wave<br/>
        /// (Value = 49)
        /// </summary>
        public const int Wave = 49;
        
        /// <summary>
        /// WdDnDiag<br/>
        /// (Value = 50)
        /// </summary>
        public const int WdDnDiag = 50;
        
        /// <summary>
        /// WdUpDiag<br/>
        /// (Value = 51)
        /// </summary>
        public const int WdUpDiag = 51;
        
        /// <summary>
        /// Weave<br/>
        /// (Value = 52)
        /// </summary>
        public const int Weave = 52;
        
        /// <summary>
        /// ZigZag<br/>
        /// (Value = 53)
        /// </summary>
        public const int ZigZag = 53;
        
        /// <summary>
        /// Built per instance from 108 array slots that alternate an integer code with its keyword;
        /// the dictionary is keyed by string, so the keyword is what a lookup matches. Each integer
        /// equals the constant of the same name above, and the two lists are written separately, so
        /// an edit to one must be mirrored in the other. Because the order is alphabetical by text,
        /// pct5 gets 32, between pct40 at 31 and pct50 at 33, rather than coming first among the
        /// percentages.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "cross", 
                        1, 
                        "dashDnDiag", 
                        2, 
                        "dashHorz", 
                        3, 
                        "dashUpDiag", 
                        4, 
                        "dashVert", 
                        5, 
                        "diagBrick", 
                        6, 
                        "diagCross", 
                        7, 
                        "divot", 
                        8, 
                        "dkDnDiag", 
                        9, 
                        "dkHorz", 
                        10, 
                        "dkUpDiag", 
                        11, 
                        "dkVert", 
                        12, 
                        "dnDiag", 
                        13, 
                        "dotDmnd", 
                        14, 
                        "dotGrid", 
                        15, 
                        "horz", 
                        16, 
                        "horzBrick", 
                        17, 
                        "lgCheck", 
                        18, 
                        "lgConfetti", 
                        19, 
                        "lgGrid", 
                        20, 
                        "ltDnDiag", 
                        21, 
                        "ltHorz", 
                        22, 
                        "ltUpDiag", 
                        23, 
                        "ltVert", 
                        24, 
                        "narHorz", 
                        25, 
                        "narVert", 
                        26, 
                        "openDmnd", 
                        27, 
                        "pct10", 
                        28, 
                        "pct20", 
                        29, 
                        "pct25", 
                        30, 
                        "pct30", 
                        31, 
                        "pct40", 
                        32, 
                        "pct5", 
                        33, 
                        "pct50", 
                        34, 
                        "pct60", 
                        35, 
                        "pct70", 
                        36, 
                        "pct75", 
                        37, 
                        "pct80", 
                        38, 
                        "pct90", 
                        39, 
                        "plaid", 
                        40, 
                        "shingle", 
                        41, 
                        "smCheck", 
                        42, 
                        "smConfetti", 
                        43, 
                        "smGrid", 
                        44, 
                        "solidDmnd", 
                        45, 
                        "sphere", 
                        46, 
                        "trellis", 
                        47, 
                        "upDiag", 
                        48, 
                        "vert", 
                        49, 
                        "wave", 
                        50, 
                        "wdDnDiag", 
                        51, 
                        "wdUpDiag", 
                        52, 
                        "weave", 
                        53, 
                        "zigZag"});
        
        /// <summary>
        /// Internal, so only code in this assembly creates the parser. Tag and ownerTag go
        /// unchanged to the base and nothing else is set here. The valueMap field initializer runs
        /// as part of construction, so the map is ready before any Parse call on the instance.
        /// </summary>
        internal PatternFillValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Replaces the base parse step with a lookup in the 54-entry valueMap. Context and node
        /// are used on every call, but lineInfo and tree are used only when the lookup fails.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // The bool from TryReadKeyword is the only thing this method inspects; on true, Parse
            // returns with no further call.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Reached only after a false result. The same context and node are passed on
                // together with lineInfo and tree, which nothing else in this method uses.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Maps fifteen surface-material keywords to codes 0 to 14 in alphabetical order. That order
    /// puts the four legacy variants at 3 to 6, ahead of plain matte, metal and plastic at 7 to 9,
    /// and puts warmMatte last at 14.
    /// </summary>
    public class SurfaceMaterialValue: EnumAttributeBase
    {
        /// <summary>
        /// Clear<br/>
        /// (Value = 0)
        /// </summary>
        public const int Clear = 0;
        
        /// <summary>
        /// DkEdge<br/>
        /// (Value = 1)
        /// </summary>
        public const int DkEdge = 1;
        
        /// <summary>
        /// Flat<br/>
        /// (Value = 2)
        /// </summary>
        public const int Flat = 2;
        
        /// <summary>
        /// LegacyMatte<br/>
        /// (Value = 3)
        /// </summary>
        public const int LegacyMatte = 3;
        
        /// <summary>
        /// LegacyMetal<br/>
        /// (Value = 4)
        /// </summary>
        public const int LegacyMetal = 4;
        
        /// <summary>
        /// LegacyPlastic<br/>
        /// (Value = 5)
        /// </summary>
        public const int LegacyPlastic = 5;
        
        /// <summary>
        /// LegacyWireframe<br/>
        /// (Value = 6)
        /// </summary>
        public const int LegacyWireframe = 6;
        
        /// <summary>
        /// Matte<br/>
        /// (Value = 7)
        /// </summary>
        public const int Matte = 7;
        
        /// <summary>
        /// Metal<br/>
        /// (Value = 8)
        /// </summary>
        public const int Metal = 8;
        
        /// <summary>
        /// Plastic<br/>
        /// (Value = 9)
        /// </summary>
        public const int Plastic = 9;
        
        /// <summary>
        /// Powder<br/>
        /// (Value = 10)
        /// </summary>
        public const int Powder = 10;
        
        /// <summary>
        /// SoftEdge<br/>
        /// (Value = 11)
        /// </summary>
        public const int SoftEdge = 11;
        
        /// <summary>
        /// SoftMetal<br/>
        /// (Value = 12)
        /// </summary>
        public const int SoftMetal = 12;
        
        /// <summary>
        /// TranslucentPowder<br/>
        /// (Value = 13)
        /// </summary>
        public const int TranslucentPowder = 13;
        
        /// <summary>
        /// WarmMatte<br/>
        /// (Value = 14)
        /// </summary>
        public const int WarmMatte = 14;
        
        /// <summary>
        /// Thirty array slots alternate a code and its keyword. Each integer must equal the
        /// constant of the same name; for example, 13 sits beside translucentPowder and
        /// TranslucentPowder is 13. Nothing ties the two lists together except that they are
        /// written alike.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "clear", 
                        1, 
                        "dkEdge", 
                        2, 
                        "flat", 
                        3, 
                        "legacyMatte", 
                        4, 
                        "legacyMetal", 
                        5, 
                        "legacyPlastic", 
                        6, 
                        "legacyWireframe", 
                        7, 
                        "matte", 
                        8, 
                        "metal", 
                        9, 
                        "plastic", 
                        10, 
                        "powder", 
                        11, 
                        "softEdge", 
                        12, 
                        "softmetal", 
                        13, 
                        "translucentPowder", 
                        14, 
                        "warmMatte"});
        
        /// <summary>
        /// Tag and ownerTag go straight to the base, and the per-instance map of fifteen materials
        /// is built during construction, before Parse can be reached.
        /// </summary>
        internal SurfaceMaterialValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Only the material map is consulted. This class has no second map or fallback parse, so a
        /// false lookup result leads only to the report below.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // Passes this instance's own valueMap, so the lookup sees exactly the fifteen entries
            // built in the field initializer.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // The only call here that needs lineInfo and tree; it runs only after the lookup
                // returns false.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Maps three page-range keywords to codes: allPages 0, firstPage 1, notFirstPage 2.
    /// </summary>
    public class PageRangeValue: EnumAttributeBase
    {
        /// <summary>
        /// AllPages<br/>
        /// (Value = 0)
        /// </summary>
        public const int AllPages = 0;
        
        /// <summary>
        /// FirstPage<br/>
        /// (Value = 1)
        /// </summary>
        public const int FirstPage = 1;
        
        /// <summary>
        /// NotFirstPage<br/>
        /// (Value = 2)
        /// </summary>
        public const int NotFirstPage = 2;
        
        /// <summary>
        /// Six slots for three pairs. The integer before each keyword matches the constant of the
        /// same name: AllPages 0, FirstPage 1 and NotFirstPage 2.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "allPages", 
                        1, 
                        "firstPage", 
                        2, 
                        "notFirstPage"});
        
        /// <summary>
        /// Only tag and ownerTag are forwarded, and the three-entry map is in place once
        /// construction finishes.
        /// </summary>
        internal PageRangeValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Same two steps as the other parsers in this file: a lookup, then a report if the lookup
        /// fails.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // A true result ends the method. The map holds the key firstPage paired with 1, the
            // value of FirstPage.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Runs only when the lookup result is false, and hands on the context, node, line
                // info and tree.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// A three-state setting: def gives 0, off gives 1 and on gives 2. The constant for 0 is named
    /// Default, but the map holds the word def, not Default.
    /// </summary>
    public class ToggleValue: EnumAttributeBase
    {
        /// <summary>
        /// Def<br/>
        /// (Value = 0)
        /// </summary>
        public const int Default = 0;
        
        /// <summary>
        /// Off<br/>
        /// (Value = 1)
        /// </summary>
        public const int Off = 1;
        
        /// <summary>
        /// On<br/>
        /// (Value = 2)
        /// </summary>
        public const int On = 2;
        
        /// <summary>
        /// Codes follow the alphabetical order def, off, on. Off therefore comes before on, so a
        /// caller testing for on must compare with 2, not 1.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "def", 
                        1, 
                        "off", 
                        2, 
                        "on"});
        
        /// <summary>
        /// Forwards tag and ownerTag to the base; the three-entry map is built as the instance is
        /// created.
        /// </summary>
        internal ToggleValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Looks the node's value up among def, off and on, and reports otherwise.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // The boolean from TryReadKeyword is the only branch condition; true means Parse is
            // done.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Failure path, given the same context and node plus lineInfo and tree.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Six line-end shapes, keyed as arrow, diamond, none, oval, stealth and triangle, and coded 0
    /// to 5 alphabetically.
    /// </summary>
    public class LineEndValue: EnumAttributeBase
    {
        /// <summary>
        /// Arrow<br/>
        /// (Value = 0)
        /// </summary>
        public const int Arrow = 0;
        
        /// <summary>
        /// Diamond<br/>
        /// (Value = 1)
        /// </summary>
        public const int Diamond = 1;
        
        /// <summary>
        /// None<br/>
        /// (Value = 2)
        /// </summary>
        public const int None = 2;
        
        /// <summary>
        /// Oval<br/>
        /// (Value = 3)
        /// </summary>
        public const int Oval = 3;
        
        /// <summary>
        /// Stealth<br/>
        /// (Value = 4)
        /// </summary>
        public const int Stealth = 4;
        
        /// <summary>
        /// Triangle<br/>
        /// (Value = 5)
        /// </summary>
        public const int Triangle = 5;
        
        /// <summary>
        /// Because of the alphabetical numbering, None is 2 and code 0 is arrow. A zero value here
        /// therefore means arrow, not the none keyword.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "arrow", 
                        1, 
                        "diamond", 
                        2, 
                        "none", 
                        3, 
                        "oval", 
                        4, 
                        "stealth", 
                        5, 
                        "triangle"});
        
        /// <summary>
        /// Internal constructor that passes tag and ownerTag to the base and sets up the six-entry
        /// map through the field initializer.
        /// </summary>
        internal LineEndValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Keyword lookup over the six line-end words, with a report as the only fallback.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // On true, control leaves Parse here without touching lineInfo or tree.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Called only for a false lookup result, with all four arguments.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Eight short position keywords, b, bl, br, l, r, t, tl and tr, coded 0 to 7 in that order.
    /// </summary>
    public class EdgePositionValue: EnumAttributeBase
    {
        /// <summary>
        /// B<br/>
        /// (Value = 0)
        /// </summary>
        public const int B = 0;
        
        /// <summary>
        /// Bl<br/>
        /// (Value = 1)
        /// </summary>
        public const int BottomLeft = 1;
        
        /// <summary>
        /// Br<br/>
        /// (Value = 2)
        /// </summary>
        public const int BottomRight = 2;
        
        /// <summary>
        /// L<br/>
        /// (Value = 3)
        /// </summary>
        public const int Left = 3;
        
        /// <summary>
        /// R<br/>
        /// (Value = 4)
        /// </summary>
        public const int R = 4;
        
        /// <summary>
        /// T<br/>
        /// (Value = 5)
        /// </summary>
        public const int T = 5;
        
        /// <summary>
        /// Tl<br/>
        /// (Value = 6)
        /// </summary>
        public const int TopLeft = 6;
        
        /// <summary>
        /// Tr<br/>
        /// (Value = 7)
        /// </summary>
        public const int TopRight = 7;
        
        /// <summary>
        /// The constant names differ in form. The keywords bl, br, tl and tr go with BottomLeft 1,
        /// BottomRight 2, TopLeft 6 and TopRight 7, and l goes with Left 3. The keywords b, r and t
        /// go with B 0, R 4 and T 5.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "b", 
                        1, 
                        "bl", 
                        2, 
                        "br", 
                        3, 
                        "l", 
                        4, 
                        "r", 
                        5, 
                        "t", 
                        6, 
                        "tl", 
                        7, 
                        "tr"});
        
        /// <summary>
        /// Forwards tag and ownerTag unchanged; the eight-entry map is built before the constructor
        /// body runs.
        /// </summary>
        internal EdgePositionValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Parses one of the eight position words through the shared lookup and reports when it
        /// fails.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // Only the returned bool is checked; for the keyword tl, the map entry involved is the
            // one paired with 6.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Invoked only after the lookup returns false.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Six comparison keywords, equ, gt, gte, lt, lte and neq, coded 0 to 5. The constants spell
    /// them out, from Equal at 0 to NotEqual at 5.
    /// </summary>
    public class ComparisonValue: EnumAttributeBase
    {
        /// <summary>
        /// Equ<br/>
        /// (Value = 0)
        /// </summary>
        public const int Equal = 0;
        
        /// <summary>
        /// Gt<br/>
        /// (Value = 1)
        /// </summary>
        public const int GreaterThan = 1;
        
        /// <summary>
        /// Gte<br/>
        /// (Value = 2)
        /// </summary>
        public const int GreaterThanOrEqual = 2;
        
        /// <summary>
        /// Lt<br/>
        /// (Value = 3)
        /// </summary>
        public const int LessThan = 3;
        
        /// <summary>
        /// Lte<br/>
        /// (Value = 4)
        /// </summary>
        public const int LessThanOrEqual = 4;
        
        /// <summary>
        /// Neq<br/>
        /// (Value = 5)
        /// </summary>
        public const int NotEqual = 5;
        
        /// <summary>
        /// Each strict form is listed before its or-equal form, so gt is 1 and gte 2, and lt is 3
        /// and lte 4.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "equ", 
                        1, 
                        "gt", 
                        2, 
                        "gte", 
                        3, 
                        "lt", 
                        4, 
                        "lte", 
                        5, 
                        "neq"});
        
        /// <summary>
        /// Internal; passes tag and ownerTag to the base and relies on the field initializer for
        /// the six-entry map.
        /// </summary>
        internal ComparisonValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Lookup over the six operator words, with a report on failure.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // True ends Parse at once; false falls through to the report.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Runs only on the false branch, passing lineInfo and tree along with context and
                // node.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Diagram options keyed by short words, each with its own code.
    /// </summary>
    public class DiagramOptionValue: EnumAttributeBase
    {
        /// <summary>
        /// None<br/>
        /// (Value = 0)
        /// </summary>
        public const int None = 0;
        
        /// <summary>
        /// OrgChart<br/>
        /// (Value = 1)
        /// </summary>
        public const int OrgChart = 1;
        
        /// <summary>
        /// ChMax<br/>
        /// (Value = 2)
        /// </summary>
        public const int ChMax = 2;
        
        /// <summary>
        /// ChPref<br/>
        /// (Value = 3)
        /// </summary>
        public const int ChPref = 3;
        
        /// <summary>
        /// BulEnabled<br/>
        /// (Value = 4)
        /// </summary>
        public const int BulletsEnabled = 4;
        
        /// <summary>
        /// Dir<br/>
        /// (Value = 5)
        /// </summary>
        public const int Direction = 5;
        
        /// <summary>
        /// HierBranch<br/>
        /// (Value = 6)
        /// </summary>
        public const int HierarchyBranch = 6;
        
        /// <summary>
        /// AnimOne<br/>
        /// (Value = 7)
        /// </summary>
        public const int AnimateOne = 7;
        
        /// <summary>
        /// AnimLvl<br/>
        /// (Value = 8)
        /// </summary>
        public const int AnimateLevel = 8;
        
        /// <summary>
        /// ResizeHandles<br/>
        /// (Value = 9)
        /// </summary>
        public const int ResizeHandles = 9;
        
        /// <summary>
        /// Unlike every other map in this file, these keywords are not in alphabetical order. The
        /// codes follow the listing order: none 0, orgChart 1, chMax 2, and so on up to
        /// resizeHandles 9. They match the constants above, for example BulletsEnabled 4 for
        /// bulEnabled and HierarchyBranch 6 for hierBranch.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "none", 
                        1, 
                        "orgChart", 
                        2, 
                        "chMax", 
                        3, 
                        "chPref", 
                        4, 
                        "bulEnabled", 
                        5, 
                        "dir", 
                        6, 
                        "hierBranch", 
                        7, 
                        "animOne", 
                        8, 
                        "animLvl", 
                        9, 
                        "resizeHandles"});
        
        /// <summary>
        /// Tag and ownerTag pass straight to the base; the ten-entry map exists once construction
        /// completes.
        /// </summary>
        internal DiagramOptionValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// A word in valueMap yields its code; any other word goes to HandleUnknownValue.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // The boolean from TryReadKeyword chooses the path. True ends Parse, and false leads
            // to ReportInvalidValue on the next line, with lineInfo and tree.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // The only fallback in this class; no alternative map is tried.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// The keywords cols, none and rows map to 0, 1 and 2. Columns is the constant for cols, and
    /// None sits in the middle at 1.
    /// </summary>
    public class GridDirectionValue: EnumAttributeBase
    {
        /// <summary>
        /// Cols<br/>
        /// (Value = 0)
        /// </summary>
        public const int Columns = 0;
        
        /// <summary>
        /// None<br/>
        /// (Value = 1)
        /// </summary>
        public const int None = 1;
        
        /// <summary>
        /// Rows<br/>
        /// (Value = 2)
        /// </summary>
        public const int Rows = 2;
        
        /// <summary>
        /// Six slots for three pairs. A zero code means cols, not none, and None here is 1 rather
        /// than the 0 that DiagramOptionValue uses.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "cols", 
                        1, 
                        "none", 
                        2, 
                        "rows"});
        
        /// <summary>
        /// Forwards tag and ownerTag; the three-entry map is built by the field initializer.
        /// </summary>
        internal GridDirectionValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Lookup among cols, none and rows, then a report if the lookup fails.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // Only a false result leads anywhere further.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Receives the context and node that the lookup used, plus lineInfo and tree.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Thirty-five date-filter keywords coded 0 to 34, sorted alphabetically without regard to
    /// case. As a result, the forms M1 to M12 and Q1 to Q4 fall among the lowercase words.
    /// </summary>
    public class DateFilterValue: EnumAttributeBase
    {
        /// <summary>
        /// AboveAverage<br/>
        /// (Value = 0)
        /// </summary>
        public const int AboveAverage = 0;
        
        /// <summary>
        /// BelowAverage<br/>
        /// (Value = 1)
        /// </summary>
        public const int BelowAverage = 1;
        
        /// <summary>
        /// LastMonth<br/>
        /// (Value = 2)
        /// </summary>
        public const int LastMonth = 2;
        
        /// <summary>
        /// LastQuarter<br/>
        /// (Value = 3)
        /// </summary>
        public const int LastQuarter = 3;
        
        /// <summary>
        /// LastWeek<br/>
        /// (Value = 4)
        /// </summary>
        public const int LastWeek = 4;
        
        /// <summary>
        /// LastYear<br/>
        /// (Value = 5)
        /// </summary>
        public const int LastYear = 5;
        
        /// <summary>
        /// M1<br/>
        /// (Value = 6)
        /// </summary>
        public const int Month1 = 6;
        
        /// <summary>
        /// M10<br/>
        /// (Value = 7)
        /// </summary>
        public const int Month10 = 7;
        
        /// <summary>
        /// M11<br/>
        /// (Value = 8)
        /// </summary>
        public const int Month11 = 8;
        
        /// <summary>
        /// M12<br/>
        /// (Value = 9)
        /// </summary>
        public const int Month12 = 9;
        
        /// <summary>
        /// M2<br/>
        /// (Value = 10)
        /// </summary>
        public const int Month2 = 10;
        
        /// <summary>
        /// M3<br/>
        /// (Value = 11)
        /// </summary>
        public const int Month3 = 11;
        
        /// <summary>
        /// M4<br/>
        /// (Value = 12)
        /// </summary>
        public const int Month4 = 12;
        
        /// <summary>
        /// M5<br/>
        /// (Value = 13)
        /// </summary>
        public const int Month5 = 13;
        
        /// <summary>
        /// M6<br/>
        /// (Value = 14)
        /// </summary>
        public const int Month6 = 14;
        
        /// <summary>
        /// M7<br/>
        /// (Value = 15)
        /// </summary>
        public const int Month7 = 15;
        
        /// <summary>
        /// M8<br/>
        /// (Value = 16)
        /// </summary>
        public const int Month8 = 16;
        
        /// <summary>
        /// M9<br/>
        /// (Value = 17)
        /// </summary>
        public const int Month9 = 17;
        
        /// <summary>
        /// NextMonth<br/>
        /// (Value = 18)
        /// </summary>
        public const int NextMonth = 18;
        
        /// <summary>
        /// NextQuarter<br/>
        /// (Value = 19)
        /// </summary>
        public const int NextQuarter = 19;
        
        /// <summary>
        /// NextWeek<br/>
        /// (Value = 20)
        /// </summary>
        public const int NextWeek = 20;
        
        /// <summary>
        /// NextYear<br/>
        /// (Value = 21)
        /// </summary>
        public const int NextYear = 21;
        
        /// <summary>
        /// Null<br/>
        /// (Value = 22)
        /// </summary>
        public const int Null = 22;
        
        /// <summary>
        /// Q1<br/>
        /// (Value = 23)
        /// </summary>
        public const int Quarter1 = 23;
        
        /// <summary>
        /// Q2<br/>
        /// (Value = 24)
        /// </summary>
        public const int Quarter2 = 24;
        
        /// <summary>
        /// Q3<br/>
        /// (Value = 25)
        /// </summary>
        public const int Quarter3 = 25;
        
        /// <summary>
        /// Q4<br/>
        /// (Value = 26)
        /// </summary>
        public const int Quarter4 = 26;
        
        /// <summary>
        /// ThisMonth<br/>
        /// (Value = 27)
        /// </summary>
        public const int ThisMonth = 27;
        
        /// <summary>
        /// ThisQuarter<br/>
        /// (Value = 28)
        /// </summary>
        public const int ThisQuarter = 28;
        
        /// <summary>
        /// ThisWeek<br/>
        /// (Value = 29)
        /// </summary>
        public const int ThisWeek = 29;
        
        /// <summary>
        /// ThisYear<br/>
        /// (Value = 30)
        /// </summary>
        public const int ThisYear = 30;
        
        /// <summary>
        /// Today<br/>
        /// (Value = 31)
        /// </summary>
        public const int Today = 31;
        
        /// <summary>
        /// Tomorrow<br/>
        /// (Value = 32)
        /// </summary>
        public const int Tomorrow = 32;
        
        /// <summary>
        /// YearToDate<br/>
        /// (Value = 33)
        /// </summary>
        public const int YearToDate = 33;
        
        /// <summary>
        /// Yesterday<br/>
        /// (Value = 34)
        /// </summary>
        public const int Yesterday = 34;
        
        /// <summary>
        /// Numbering follows text order, not calendar order. M1 is 6, followed by M10 at 7, M11 at
        /// 8 and M12 at 9; M2 comes only at 10, and M9 is 17. For example, a Month2 check must
        /// compare with 10, the value of the Month2 constant. The quarters are in order, Q1 at 23
        /// to Q4 at 26, and the word null carries 22.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "aboveAverage", 
                        1, 
                        "belowAverage", 
                        2, 
                        "lastMonth", 
                        3, 
                        "lastQuarter", 
                        4, 
                        "lastWeek", 
                        5, 
                        "lastYear", 
                        6, 
                        "M1", 
                        7, 
                        "M10", 
                        8, 
                        "M11", 
                        9, 
                        "M12", 
                        10, 
                        "M2", 
                        11, 
                        "M3", 
                        12, 
                        "M4", 
                        13, 
                        "M5", 
                        14, 
                        "M6", 
                        15, 
                        "M7", 
                        16, 
                        "M8", 
                        17, 
                        "M9", 
                        18, 
                        "nextMonth", 
                        19, 
                        "nextQuarter", 
                        20, 
                        "nextWeek", 
                        21, 
                        "nextYear", 
                        22, 
                        "null", 
                        23, 
                        "Q1", 
                        24, 
                        "Q2", 
                        25, 
                        "Q3", 
                        26, 
                        "Q4", 
                        27, 
                        "thisMonth", 
                        28, 
                        "thisQuarter", 
                        29, 
                        "thisWeek", 
                        30, 
                        "thisYear", 
                        31, 
                        "today", 
                        32, 
                        "tomorrow", 
                        33, 
                        "yearToDate", 
                        34, 
                        "yesterday"});
        
        /// <summary>
        /// Internal constructor; tag and ownerTag go to the base, and this instance builds its own
        /// 35-entry map.
        /// </summary>
        internal DateFilterValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Parses one date-filter word through the lookup and reports when the lookup fails.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // TryReadKeyword sees the full 35-entry map; its result alone decides whether the
            // report runs.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Reached only when the lookup returns false.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Three delivery keywords, eMail, letter and notSpecified, coded 0, 1 and 2.
    /// </summary>
    public class DeliveryMethodValue: EnumAttributeBase
    {
        /// <summary>
        /// EMail<br/>
        /// (Value = 0)
        /// </summary>
        public const int EMail = 0;
        
        /// <summary>
        /// Letter<br/>
        /// (Value = 1)
        /// </summary>
        public const int Letter = 1;
        
        /// <summary>
        /// NotSpecified<br/>
        /// (Value = 2)
        /// </summary>
        public const int NotSpecified = 2;
        
        /// <summary>
        /// NotSpecified is 2, not 0; code 0 is eMail, so a zero value means the eMail keyword.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "eMail", 
                        1, 
                        "letter", 
                        2, 
                        "notSpecified"});
        
        /// <summary>
        /// Passes tag and ownerTag to the base; the map is set up during construction.
        /// </summary>
        internal DeliveryMethodValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Keyword lookup over the three delivery words.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // On true, Parse returns here.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Failure path with all four arguments.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Three icon keywords, information, stop and warning, coded 0, 1 and 2.
    /// </summary>
    public class MessageIconValue: EnumAttributeBase
    {
        /// <summary>
        /// Information<br/>
        /// (Value = 0)
        /// </summary>
        public const int Information = 0;
        
        /// <summary>
        /// Stop<br/>
        /// (Value = 1)
        /// </summary>
        public const int Stop = 1;
        
        /// <summary>
        /// Warning<br/>
        /// (Value = 2)
        /// </summary>
        public const int Warning = 2;
        
        /// <summary>
        /// Six slots. Information takes 0, so a code of 0 means Information here.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "information", 
                        1, 
                        "stop", 
                        2, 
                        "warning"});
        
        /// <summary>
        /// Forwards tag and ownerTag; the three-entry map is ready after construction.
        /// </summary>
        internal MessageIconValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Lookup among the three icon words, with a report on failure.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // Only the bool result is used; true ends the method.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Runs only after a false lookup result.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Five output keywords, email, hqprint, none, print and screen, coded 0 to 4.
    /// </summary>
    public class OutputTargetValue: EnumAttributeBase
    {
        /// <summary>
        /// Email<br/>
        /// (Value = 0)
        /// </summary>
        public const int Email = 0;
        
        /// <summary>
        /// HqPrint<br/>
        /// (Value = 1)
        /// </summary>
        public const int HqPrint = 1;
        
        /// <summary>
        /// None<br/>
        /// (Value = 2)
        /// </summary>
        public const int None = 2;
        
        /// <summary>
        /// Print<br/>
        /// (Value = 3)
        /// </summary>
        public const int Print = 3;
        
        /// <summary>
        /// Screen<br/>
        /// (Value = 4)
        /// </summary>
        public const int Screen = 4;
        
        /// <summary>
        /// The keyword for code 1 is hqprint, paired with the HqPrint constant. None is 2 here, as
        /// in LineEndValue, while it is 0 in DiagramOptionValue and 1 in GridDirectionValue, so
        /// None codes cannot be compared across classes.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "email", 
                        1, 
                        "hqprint", 
                        2, 
                        "none", 
                        3, 
                        "print", 
                        4, 
                        "screen"});
        
        /// <summary>
        /// Internal; tag and ownerTag pass to the base, and the five-entry map is built per
        /// instance.
        /// </summary>
        internal OutputTargetValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Parses one of five output words and reports otherwise.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // A true result leaves Parse without a report.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Called only when the lookup fails, with lineInfo and tree.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
    
    /// <summary>
    /// Seventeen type keywords coded 0 to 16 in alphabetical order, from bool at 0 to variant at
    /// 16.
    /// </summary>
    public class VariantTypeValue: EnumAttributeBase
    {
        /// <summary>
        /// Bool<br/>
        /// (Value = 0)
        /// </summary>
        public const int Bool = 0;
        
        /// <summary>
        /// Bstr<br/>
        /// (Value = 1)
        /// </summary>
        public const int BStr = 1;
        
        /// <summary>
        /// Cy<br/>
        /// (Value = 2)
        /// </summary>
        public const int Currency = 2;
        
        /// <summary>
        /// Date<br/>
        /// (Value = 3)
        /// </summary>
        public const int Date = 3;
        
        /// <summary>
        /// Decimal<br/>
        /// (Value = 4)
        /// </summary>
        public const int Decimal = 4;
        
        /// <summary>
        /// Error<br/>
        /// (Value = 5)
        /// </summary>
        public const int Error = 5;
        
        /// <summary>
        /// I1<br/>
        /// (Value = 6)
        /// </summary>
        public const int I1 = 6;
        
        /// <summary>
        /// I2<br/>
        /// (Value = 7)
        /// </summary>
        public const int I2 = 7;
        
        /// <summary>
        /// I4<br/>
        /// (Value = 8)
        /// </summary>
        public const int I4 = 8;
        
        /// <summary>
        /// Int<br/>
        /// (Value = 9)
        /// </summary>
        public const int Int = 9;
        
        /// <summary>
        /// R4<br/>
        /// (Value = 10)
        /// </summary>
        public const int R4 = 10;
        
        /// <summary>
        /// R8<br/>
        /// (Value = 11)
        /// </summary>
        public const int R8 = 11;
        
        /// <summary>
        /// Ui1<br/>
        /// (Value = 12)
        /// </summary>
        public const int UI1 = 12;
        
        /// <summary>
        /// Ui2<br/>
        /// (Value = 13)
        /// </summary>
        public const int UI2 = 13;
        
        /// <summary>
        /// Ui4<br/>
        /// (Value = 14)
        /// </summary>
        public const int UI4 = 14;
        
        /// <summary>
        /// Uint<br/>
        /// (Value = 15)
        /// </summary>
        public const int UInt = 15;
        
        /// <summary>
        /// Variant<br/>
        /// (Value = 16)
        /// </summary>
        public const int Variant = 16;
        
        /// <summary>
        /// Sorting puts digits before letters, so i4 is 8 and int is 9, and ui4 is 14 and uint is
        /// 15. Some constant names differ from the keywords: cy goes with Currency 2, bstr with
        /// BStr 1, and ui1, ui2, ui4 and uint with UI1, UI2, UI4 and UInt.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] {
                        0, 
                        "bool", 
                        1, 
                        "bstr", 
                        2, 
                        "cy", 
                        3, 
                        "date", 
                        4, 
                        "decimal", 
                        5, 
                        "error", 
                        6, 
                        "i1", 
                        7, 
                        "i2", 
                        8, 
                        "i4", 
                        9, 
                        "int", 
                        10, 
                        "r4", 
                        11, 
                        "r8", 
                        12, 
                        "ui1", 
                        13, 
                        "ui2", 
                        14, 
                        "ui4", 
                        15, 
                        "uint", 
                        16, 
                        "variant"});
        
        /// <summary>
        /// Forwards tag and ownerTag; the seventeen-entry map is built as part of construction.
        /// </summary>
        internal VariantTypeValue(
                    Tag tag, 
                    Tag ownerTag) : 
                base(tag, ownerTag)
        {
        }
        
        /// <summary>
        /// Lookup over the seventeen type words, with a report as the only fallback.
        /// </summary>
        public override void Parse(
                    ParseContext context, 
                    Dalronia.Xml.IXmlNode node, 
                    System.Xml.IXmlLineInfo lineInfo, 
                    Dalronia.Xml.XmlTree tree)
        {
            // The returned bool decides the path; for the keyword uint, the map entry is the one
            // paired with 15.
            if (!TryReadKeyword(context, node, valueMap))
            {
                // Runs only when the lookup returned false, passing on all four arguments.
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
