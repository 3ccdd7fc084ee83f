/*
 * Accepts auto, fixed and inherit for table layout, stores the corresponding Token via
 * CssValueParser.TryApplyKeyword, and routes other values to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class TableLayout
    {
        public const int Inherit = 1;
        public const int Auto = 2;
        public const int Fixed = 3;
        /// <summary>
        /// There are three entries, with ids 2, 3 and 1 equal to Auto, Fixed and Inherit; fixed is
        /// 3 here, while PositionValue uses 5 for the same word.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static TableLayout()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(TableLayout.Parse);
            keywords = new Hashtable(3);
            keywords[(TextSlice)"auto"] = new Token(2, "auto");
            keywords[(TextSlice)"fixed"] = new Token(3, "fixed");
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
