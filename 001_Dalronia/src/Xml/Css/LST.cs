/*
 * Turns the text of CSS list-style, overflow, direction, display, visibility and float attributes
 * into token values on an XML node. Each property class fills a keyword hashtable in its static
 * constructor, keyed by TextSlice and mapping to a Token whose id equals the matching class
 * constant. It also exposes an AttributeParseHandler delegate. The handler reads the current
 * attribute from the XmlReaderBase, stores the matched value in node.Attributes, and passes
 * anything unmatched to ElementInfo.ValidateAttribute. ListStyle also handles the list-style
 * shorthand, splitting it into the image, type and position longhands.
 */
namespace Dalronia.XML.Css {
    using Dalronia.Core;
    using System.Collections;
    using UrlValue = Dalronia.XML.UrlValue;

    /// <summary>
    /// Groups the three list-style longhands as nested classes and adds the shorthand parser that
    /// fills all three. Token ids run from 2 to 18 across the nested classes, so within ListStyle
    /// an id names one keyword, except "none", which has id 2 in both the image and type tables.
    /// </summary>
    internal class ListStyle {
        public class Image {
            public const int None = 2;
            /// <summary>
            /// Filled only by ListStyle's static constructor, so it stays null until something on
            /// ListStyle itself is touched.
            /// </summary>
            internal static Hashtable Values;
            public static Token Default = new Token(2, "none");
        }

        public class Type {
            public const int Disc = 3;
            public const int Circle = 4;
            public const int Square = 5;
            public const int Decimal = 6;
            public const int DecimalLeadingZero = 7;
            public const int LowerRoman = 8;
            public const int UpperRoman = 9;
            public const int LowerGreek = 10;
            public const int LowerLatin = 11;
            public const int UpperLatin = 12;
            public const int Armenian = 13;
            public const int Georgian = 14;
            public const int LowerAlpha = 15;
            public const int UpperAlpha = 16;
            internal static Hashtable Values;
            /// <summary>
            /// Used by the shorthand parser when no type word is found; it has the same id and text
            /// as the "disc" entry in Values, but it is a separate instance.
            /// </summary>
            public static Token Default = new Token(3, "disc");
        }

        public class Position {
            public const int Inside = 17;
            public const int Outside = 18;
            internal static Hashtable Values;
            /// <summary>
            /// The shorthand parser does not use this default; a missing position there is stored
            /// as a length pair instead.
            /// </summary>
            public static Token Default = new Token(18, "outside");
        }

        /// <summary>
        /// Built in the static constructor, so any read of these fields runs the constructor first
        /// and fills all three nested tables before a handler can run.
        /// </summary>
        public static readonly XmlTreeParser.AttributeParseHandler ImageParser;
        public static readonly XmlTreeParser.AttributeParseHandler TypeParser;
        public static readonly XmlTreeParser.AttributeParseHandler PositionParser;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static ListStyle() {
            ImageParser = ParseImage;
            TypeParser = ParseType;
            PositionParser = ParsePosition;
            ParseHandler = Parse;
            // The capacities match the entry counts below: 1 image keyword, 15 type keywords (the
            // 14 named constants plus "none") and 2 positions.
            Image.Values = new Hashtable(1);
            Type.Values = new Hashtable(15);
            Position.Values = new Hashtable(2);
            TextSlice key = (TextSlice)"none";
            Image.Values[key] = new Token(2, "none");
            key = (TextSlice)"disc";
            Type.Values[key] = new Token(3, "disc");
            key = (TextSlice)"circle";
            Type.Values[key] = new Token(4, "circle");
            key = (TextSlice)"square";
            Type.Values[key] = new Token(5, "square");
            key = (TextSlice)"decimal";
            Type.Values[key] = new Token(Type.Decimal, "decimal");
            key = (TextSlice)"decimal-leading-zero";
            Type.Values[key] = new Token(7, "decimal-leading-zero");
            key = (TextSlice)"lower-roman";
            Type.Values[key] = new Token(8, "lower-roman");
            key = (TextSlice)"upper-roman";
            Type.Values[key] = new Token(9, "upper-roman");
            key = (TextSlice)"lower-greek";
            Type.Values[key] = new Token(10, "lower-greek");
            key = (TextSlice)"lower-latin";
            Type.Values[key] = new Token(11, "lower-latin");
            key = (TextSlice)"upper-latin";
            Type.Values[key] = new Token(12, "upper-latin");
            key = (TextSlice)"armenian";
            Type.Values[key] = new Token(13, "armenian");
            key = (TextSlice)"georgian";
            Type.Values[key] = new Token(14, "georgian");
            key = (TextSlice)"lower-alpha";
            Type.Values[key] = new Token(15, "lower-alpha");
            key = (TextSlice)"upper-alpha";
            Type.Values[key] = new Token(16, "upper-alpha");
            // Type accepts "none" with the image's id 2, even though Type declares no None
            // constant. Callers comparing type ids must test for 2 as well as the Type constants.
            key = (TextSlice)"none";
            Type.Values[key] = new Token(2, "none");
            key = (TextSlice)"inside";
            Position.Values[key] = new Token(17, "inside");
            key = (TextSlice)"outside";
            Position.Values[key] = new Token(18, "outside");
        }

        /// <summary>
        /// Reads one list-style-image value starting at pos: either the "none" keyword or a
        /// url/number span. Returns null if neither matches, leaving pos unchanged in the url
        /// branch. inShorthand is false when called from ParseImage and true from the shorthand
        /// loop; it is only passed on to ReadUrlOrNumber.
        /// </summary>
        private static IXmlValue ParseImageValue(
                Dalronia.Core.TextSlice text,
                ref int pos, ref int tokenLength, bool inShorthand) {
            CssValueParser.MeasureToken(text, pos, ref tokenLength);
            IXmlValue result;
            // The keyword table is tried first, so "none" becomes the shared Token and is never
            // read as a url.
            if ((result = CssValueParser.TryLookupKeyword(Image.Values, text, ref pos, ref tokenLength)) != null)
                return result;
            int length;
            // A positive length means a url or number span was recognised at pos; zero or less
            // falls through to the null return.
            if ((length = CssValueParser.ReadUrlOrNumber(text, pos, ref tokenLength, inShorthand)) > 0) {
                // Example: a span of 8 characters at pos 0 becomes a UrlValue holding those 8
                // characters, and pos moves to 8 so the shorthand loop continues after it.
                result = new UrlValue(text.Substring(pos, length).ToString());
                pos += length;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Handler for list-style-image. Inherit is handled first, then a single value is parsed
        /// from the start of the trimmed text.
        /// </summary>
        private static void ParseImage(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            Dalronia.Core.TextSlice value;
            value = source.AttributeValue.Trim();
            if (CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node))
                return;
            IXmlValue result;
            int pos = 0;
            // Starts at -1 and is passed by reference, so ParseImageValue and the helpers it calls
            // share the same measure.
            int tokenLength = -1;
            if ((result = ParseImageValue(value, ref pos, ref tokenLength, false)) != null) {
                node.Attributes.Add(source.CurrentAttributeTag, result);
                return;
            }
            // Reached when the text is neither inherit, "none" nor a url/number span;
            // ValidateAttribute decides what happens to the attribute.
            ElementInfo.ValidateAttribute(source, element, node);
        }

        /// <summary>
        /// Handler for list-style-type. Inherit goes through TrySetInherit, and every other word
        /// must be a key in Type.Values.
        /// </summary>
        private static void ParseType(
                XmlReaderBase source,
                ElementInfo element, IXmlNode node) {
            Dalronia.Core.TextSlice value;
            value = source.AttributeValue.Trim();
            if (CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node))
                return;
            // The keyword is looked up and applied by the shared helper, which reads the attribute
            // from source itself rather than using the trimmed value above.
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Type.Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }

        /// <summary>
        /// Same flow as ParseType, but the lookup uses the two position keywords.
        /// </summary>
        private static void ParsePosition(
                XmlReaderBase source,
                ElementInfo element, IXmlNode node) {
            Dalronia.Core.TextSlice value;
            value = source.AttributeValue.Trim();
            if (CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node))
                return;
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Position.Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }

        /// <summary>
        /// Handler for the list-style shorthand. It reads words left to right into type, position
        /// and image, fills any part left unset with a default, and adds all four attributes to the
        /// node.
        /// </summary>
        public static void Parse(XmlReaderBase source,
                ElementInfo element, IXmlNode node) {
            // pos and tokenLength are shared by reference with every lookup, so a match moves pos
            // past its word before the next SkipWhitespace.
            int pos = 0;
            int tokenLength = -1;

            Dalronia.Core.TextSlice value;
            value = source.AttributeValue.Trim();

            // If TrySetInherit accepts the value, the method returns at once and none of the four
            // attributes below is added.
            if (CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node))
                return;

            CssValueParser.MeasureToken(value, pos, ref tokenLength);
            IXmlValue image = null;
            IXmlValue type = null;
            IXmlValue position = null;

            // The order of these checks decides how a shared keyword is read. Type is tried first,
            // so "none" in the shorthand is taken as list-style-type, not as the image. Each part
            // is taken once; a second match for a part that is already set falls through to the
            // next check, and a word that no part still open accepts ends the parse.
            while (value.SkipWhitespace(ref pos)) {
                // The token is measured again on each pass, because pos has moved since the last
                // match.
                CssValueParser.MeasureToken(value, pos, ref tokenLength);
                if (type == null
                    && (type = CssValueParser.TryLookupKeyword(Type.Values, value, ref pos, ref tokenLength)) != null)
                        continue;
                if (position == null
                    && (position = CssValueParser.TryLookupKeyword(Position.Values, value, ref pos, ref tokenLength)) != null)
                        continue;
                if (image == null
                    && (image = ParseImageValue(value, ref pos, ref tokenLength, true)) != null)
                        continue;
                break;
            }

            // Example: "circle inside" sets type to circle and position to inside, leaves image
            // null, and so stores Image.Default ("none").
            if (image == null) image = Image.Default;
            if (type == null) type = Type.Default;
            // When no position word is given, the stored value is a ValuePair of two 0em
            // UnitLength values rather than a Position token. Code reading ListStylePosition must
            // handle both kinds of value.
            if (position == null) position = new ValuePair(new UnitLength(0d, Dalronia.XML.LengthUnit.Em), new UnitLength(0d, Dalronia.XML.LengthUnit.Em));

            node.Attributes.Add(CssProperties.ListStyleImage, image);
            node.Attributes.Add(CssProperties.ListStyleType, type);
            node.Attributes.Add(CssProperties.ListStylePosition, position);
            // The whole trimmed text is stored here, including any words after the point where the
            // loop stopped.
            node.Attributes.Add(CssProperties.ListStyle, new IdentifierValue(value));
        }
    }

    /// <summary>
    /// Maps the overflow keywords "none" and "inherit" to tokens; inherit is a table entry here
    /// rather than going through TrySetInherit.
    /// </summary>
    internal class OverflowMode {
        public const int Inherit = 1;
        public const int None = 2;

        private static readonly Hashtable Values;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static OverflowMode() {
            ParseHandler = Parse;
            Values = new Hashtable(2);
            Values[(TextSlice)"none"] = new Token(2, "none");
            Values[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            // Unlike the other single-keyword handlers in this namespace, this one calls
            // TryApplyKeywordOrExpression, so input that is not a keyword can still be accepted by
            // that helper.
            if (!Dalronia.XML.CssValueParser.TryApplyKeywordOrExpression(Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }
    }

    /// <summary>
    /// Keyword-only parser for direction. "inherit" sits in the table with id 1, the same id used
    /// by the other property classes below.
    /// </summary>
    internal class Direction {
        public const int Inherit = 1;
        public const int Ltr = 2;
        public const int Rtl = 3;

        private static readonly Hashtable Values;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static Direction() {
            ParseHandler = Parse;
            Values = new Hashtable(3);
            Values[(TextSlice)"ltr"] = new Token(2, "ltr");
            Values[(TextSlice)"rtl"] = new Token(3, "rtl");
            Values[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }
    }

    /// <summary>
    /// Keyword-only parser for display. Each of the 17 keywords maps to the constant of the same
    /// name, with inherit as 1 and none as 17.
    /// </summary>
    internal class Display {
        public const int Inherit = 1;
        public const int Inline = 2;
        public const int Block = 3;
        public const int ListItem = 4;
        public const int RunIn = 5;
        public const int InlineBlock = 6;
        public const int Table = 7;
        public const int InlineTable = 8;
        public const int TableRowGroup = 9;
        public const int TableHeaderGroup = 10;
        public const int TableFooterGroup = 11;
        public const int TableRow = 12;
        public const int TableColumnGroup = 13;
        public const int TableColumn = 14;
        public const int TableCell = 15;
        public const int TableCaption = 16;
        public const int None = 17;

        /// <summary>
        /// Holds exactly 17 entries, matching the capacity passed to the Hashtable, so the table is
        /// filled without growing.
        /// </summary>
        private static readonly Hashtable Values;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static Display() {
            ParseHandler = Parse;
            Values = new Hashtable(17);
            Values[(TextSlice)"inline"] = new Token(2, "inline");
            Values[(TextSlice)"block"] = new Token(3, "block");
            Values[(TextSlice)"list-item"] = new Token(4, "list-item");
            Values[(TextSlice)"run-in"] = new Token(5, "run-in");
            Values[(TextSlice)"inline-block"] = new Token(6, "inline-block");
            Values[(TextSlice)"table"] = new Token(7, "table");
            Values[(TextSlice)"inline-table"] = new Token(8, "inline-table");
            Values[(TextSlice)"table-row-group"] = new Token(TableRowGroup, "table-row-group");
            Values[(TextSlice)"table-header-group"] = new Token(TableHeaderGroup, "table-header-group");
            Values[(TextSlice)"table-footer-group"] = new Token(TableFooterGroup, "table-footer-group");
            Values[(TextSlice)"table-row"] = new Token(TableRow, "table-row");
            Values[(TextSlice)"table-column-group"] = new Token(TableColumnGroup, "table-column-group");
            Values[(TextSlice)"table-column"] = new Token(TableColumn, "table-column");
            Values[(TextSlice)"table-cell"] = new Token(TableCell, "table-cell");
            Values[(TextSlice)"table-caption"] = new Token(TableCaption, "table-caption");
            Values[(TextSlice)"none"] = new Token(None, "none");
            Values[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }
    }

    /// <summary>
    /// Keyword-only parser for the show/hide/inherit attribute. The ids 1 to 3 match the constants
    /// above.
    /// </summary>
    internal class Visibility2 {
        public const int Inherit = 1;
        public const int Show = 2;
        public const int Hide = 3;

        private static readonly Hashtable Values;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static Visibility2() {
            ParseHandler = Parse;
            Values = new Hashtable(3);
            Values[(TextSlice)"show"] = new Token(2, "show");
            Values[(TextSlice)"hide"] = new Token(3, "hide");
            Values[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        /// <summary>
        /// Any word outside the three keys goes to ValidateAttribute; nothing is stored on the node
        /// by this method in that case.
        /// </summary>
        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }
    }

    /// <summary>
    /// Keyword-only parser for float. Here "none" is id 4, not 2 as in ListStyle, so ids are only
    /// meaningful within their own class.
    /// </summary>
    internal class Float {
        public const int Inherit = 1;
        public const int Left = 2;
        public const int Right = 3;
        public const int None = 4;

        private static readonly Hashtable Values;
        public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
        static Float() {
            ParseHandler = Parse;
            Values = new Hashtable(4);
            Values[(TextSlice)"left"] = new Token(2, "left");
            Values[(TextSlice)"right"] = new Token(3, "right");
            Values[(TextSlice)"none"] = new Token(4, "none");
            Values[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node) {
            // Same pattern as Direction and Display: a table lookup through TryApplyKeyword, with
            // ValidateAttribute as the fallback.
            if (!Dalronia.XML.CssValueParser.TryApplyKeyword(Values, source, element, node))
                ElementInfo.ValidateAttribute(source, element, node);
        }
    }
}
