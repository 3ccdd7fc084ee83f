/*
 * Maps the position keywords static, relative, absolute, fixed and inherit to Token values through
 * CssValueParser.TryApplyKeyword, and passes any other value to ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class PositionValue
    {
        public const int Inherit = 1;
        public const int Static = 2;
        public const int Relative = 3;
        public const int Absolute = 4;
        public const int Fixed = 5;
        /// <summary>
        /// Each Token id repeats the matching constant above, so code that reads the stored Token
        /// can compare it with PositionValue.Static and the rest.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static PositionValue()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(PositionValue.Parse);
            keywords = new Hashtable(5);
            keywords[(TextSlice)"static"] = new Token(2, "static");
            keywords[(TextSlice)"relative"] = new Token(3, "relative");
            keywords[(TextSlice)"absolute"] = new Token(4, "absolute");
            keywords[(TextSlice)"fixed"] = new Token(5, "fixed");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            // The helper gets the reader itself, not a trimmed slice, and only a false result
            // leads to validation.
            if (!CssValueParser.TryApplyKeyword(keywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
