/*
 * Maps the white-space keywords normal, pre, nowrap, pre-wrap and pre-line, plus inherit, to Token
 * values via CssValueParser.TryApplyKeyword, and sends values outside the table to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class WhiteSpace
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int Pre = 3;
        public const int NoWrap = 4;
        public const int PreWrap = 5;
        public const int PreLine = 6;
        /// <summary>
        /// Six entries fill the initial Hashtable capacity of 6, with ids 2 to 6 in the order of
        /// the constants and inherit at 1.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static WhiteSpace()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(WhiteSpace.Parse);
            keywords = new Hashtable(6);
            keywords[(TextSlice)"normal"] = new Token(2, "normal");
            keywords[(TextSlice)"pre"] = new Token(3, "pre");
            keywords[(TextSlice)"nowrap"] = new Token(4, "nowrap");
            keywords[(TextSlice)"pre-wrap"] = new Token(5, "pre-wrap");
            keywords[(TextSlice)"pre-line"] = new Token(6, "pre-line");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            // The keyword table and the reader are both handed to the helper, which does the
            // lookup, so Parse only decides on the fallback.
            if (!CssValueParser.TryApplyKeyword(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
