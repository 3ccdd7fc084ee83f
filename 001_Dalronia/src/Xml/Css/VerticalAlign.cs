/*
 * Parses vertical alignment values: the eight position keywords plus inherit map to Token values.
 * The attribute goes through CssValueParser.TryApplyKeywordOrExpression rather than the plain
 * keyword helper used by similar classes, and values that helper rejects go to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class VerticalAlign
    {
        public const int Inherit = 1;
        public const int Baseline = 2;
        public const int Sub = 3;
        public const int Super = 4;
        public const int Top = 5;
        public const int TextTop = 6;
        public const int Middle = 7;
        public const int Bottom = 8;
        public const int TextBottom = 9;
        /// <summary>
        /// There are nine entries, matching the Hashtable capacity of 9, and the Token ids run from
        /// 1 for inherit to 9 for text-bottom, equal to the constants above.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static VerticalAlign()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(VerticalAlign.Parse);
            keywords = new Hashtable(9);
            keywords[(TextSlice)"baseline"] = new Token(2, "baseline");
            keywords[(TextSlice)"sub"] = new Token(3, "sub");
            keywords[(TextSlice)"super"] = new Token(4, "super");
            keywords[(TextSlice)"top"] = new Token(5, "top");
            keywords[(TextSlice)"text-top"] = new Token(6, "text-top");
            keywords[(TextSlice)"middle"] = new Token(7, "middle");
            keywords[(TextSlice)"bottom"] = new Token(8, "bottom");
            keywords[(TextSlice)"text-bottom"] = new Token(9, "text-bottom");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            // Only a false return reaches validation; what else the helper accepts is decided
            // there, not in this class.
            if (!CssValueParser.TryApplyKeywordOrExpression(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
