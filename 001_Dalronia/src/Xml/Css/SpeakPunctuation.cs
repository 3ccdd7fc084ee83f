/*
 * Recognises code, none and inherit as Token values via CssValueParser.TryApplyKeyword, and passes
 * unmatched values to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class SpeakPunctuation
    {
        public const int Inherit = 1;
        public const int Code = 2;
        public const int None = 3;
        /// <summary>
        /// Ids are per class: None is 3 here but 2 in ClipValue2, so stored Tokens must be compared
        /// with this class's own constants.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static SpeakPunctuation()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(SpeakPunctuation.Parse);
            keywords = new Hashtable(3);
            keywords[(TextSlice)"code"] = new Token(2, "code");
            keywords[(TextSlice)"none"] = new Token(3, "none");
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
