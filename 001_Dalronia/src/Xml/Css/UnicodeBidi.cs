/*
 * Parses normal, embed, bidi-override and inherit into Token values with
 * CssValueParser.TryApplyKeyword, passing any other value to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class UnicodeBidi
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int Embed = 3;
        public const int BidiOverride = 4;
        /// <summary>
        /// Keys are TextSlice values built from string literals, and each Token carries both the id
        /// used by the constants above and the keyword text.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static UnicodeBidi()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(UnicodeBidi.Parse);
            keywords = new Hashtable(4);
            keywords[(TextSlice)"normal"] = new Token(2, "normal");
            keywords[(TextSlice)"embed"] = new Token(3, "embed");
            keywords[(TextSlice)"bidi-override"] = new Token(4, "bidi-override");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            // Parse keeps no state of its own, so the shared static table is only read here.
            if (!CssValueParser.TryApplyKeyword(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
