/*
 * Parses the once, always and inherit keywords into Token values via
 * CssValueParser.TryApplyKeyword, and hands a value outside this table to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class SpeakHeader
    {
        public const int Inherit = 1;
        public const int Once = 2;
        public const int Always = 3;
        /// <summary>
        /// Token ids equal the Inherit, Once and Always constants, so stored values can be compared
        /// with them.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static SpeakHeader()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(SpeakHeader.Parse);
            keywords = new Hashtable(3);
            keywords[(TextSlice)"once"] = new Token(2, "once");
            keywords[(TextSlice)"always"] = new Token(3, "always");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
