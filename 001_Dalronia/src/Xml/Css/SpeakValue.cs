/*
 * Maps normal, none, spell-out and inherit to Token values through CssValueParser.TryApplyKeyword,
 * and gives any value outside that set to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class SpeakValue
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int None = 3;
        public const int SpellOut = 4;
        /// <summary>
        /// spell-out is one key including its hyphen, and its Token id 4 equals SpellOut.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static SpeakValue()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(SpeakValue.Parse);
            keywords = new Hashtable(4);
            keywords[(TextSlice)"normal"] = new Token(2, "normal");
            keywords[(TextSlice)"none"] = new Token(3, "none");
            keywords[(TextSlice)"spell-out"] = new Token(4, "spell-out");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            // The helper reads the attribute from the reader itself, and a false result is the
            // only path to validation.
            if (!CssValueParser.TryApplyKeyword(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
