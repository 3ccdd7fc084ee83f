/*
 * Converts the digits, continuous and inherit keywords into Token values with
 * CssValueParser.TryApplyKeyword and sends anything else to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class SpeakNumeral
    {
        public const int Inherit = 1;
        public const int Digits = 2;
        public const int Continuous = 3;
        /// <summary>
        /// Token ids mirror the constants: Digits is 2 and Continuous is 3, with Inherit at 1 as in
        /// the sibling keyword classes.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static SpeakNumeral()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(SpeakNumeral.Parse);
            keywords = new Hashtable(3);
            keywords[(TextSlice)"digits"] = new Token(2, "digits");
            keywords[(TextSlice)"continuous"] = new Token(3, "continuous");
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
