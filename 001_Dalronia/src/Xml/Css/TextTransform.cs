/*
 * Matches capitalize, uppercase, lowercase, none and inherit against a keyword table and stores
 * the Token through CssValueParser.TryApplyKeyword, passing unrecognised values to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class TextTransform
    {
        public const int Inherit = 1;
        public const int Capitalize = 2;
        public const int Uppercase = 3;
        public const int Lowercase = 4;
        public const int None = 5;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static TextTransform()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(TextTransform.Parse);
            // The table is created with capacity 4 but given five entries; Hashtable grows as
            // needed, so the number is only an initial size.
            keywords = new Hashtable(4);
            keywords[(TextSlice)"capitalize"] = new Token(2, "capitalize");
            keywords[(TextSlice)"uppercase"] = new Token(3, "uppercase");
            keywords[(TextSlice)"lowercase"] = new Token(4, "lowercase");
            // None is 5 here, so it differs from the none codes of other keyword classes.
            keywords[(TextSlice)"none"] = new Token(5, "none");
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
