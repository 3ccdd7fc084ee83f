/*
 * Turns visible, hidden, collapse and inherit into Token values using
 * CssValueParser.TryApplyKeyword, and leaves all other values to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class Visibility
    {
        public const int Inherit = 1;
        public const int Visible = 2;
        public const int Hidden = 3;
        public const int Collapse = 4;
        /// <summary>
        /// Token ids 2 to 4 follow the Visible, Hidden and Collapse constants, and inherit uses id
        /// 1 like Inherit.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static Visibility()
        {
            // Parser is a delegate over the private Parse method, so other classes reach parsing
            // only through this field.
            Parser = new XmlTreeParser.AttributeParseHandler(Visibility.Parse);
            keywords = new Hashtable(4);
            keywords[(TextSlice)"visible"] = new Token(2, "visible");
            keywords[(TextSlice)"hidden"] = new Token(3, "hidden");
            keywords[(TextSlice)"collapse"] = new Token(4, "collapse");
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
