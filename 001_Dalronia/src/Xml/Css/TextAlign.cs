/*
 * Defines three keyword sets for text alignment and a parser delegate for each. BasicParser
 * accepts left, right, center and justify, JustifyParser accepts letter-justify and
 * stretch-justify, and FullParser accepts all six; each also accepts inherit. Every delegate makes
 * the same TryApplyKeyword call against its own table and hands rejected values to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System.Collections;

    internal class TextAlign
    {
        public const int Inherit = 1;
        public const int Left = 2;
        public const int Right = 3;
        public const int Center = 4;
        public const int Justify = 5;
        public const int LetterJustify = 6;
        public const int StretchJustify = 7;
        /// <summary>
        /// The three tables share Token instances, so a keyword listed in two tables maps to the
        /// same object in both.
        /// </summary>
        private static readonly Hashtable basicKeywords;
        private static readonly Hashtable justifyKeywords;
        private static readonly Hashtable fullKeywords;
        public static readonly XmlTreeParser.AttributeParseHandler BasicParser;
        public static readonly XmlTreeParser.AttributeParseHandler FullParser;
        public static readonly XmlTreeParser.AttributeParseHandler JustifyParser;

        static TextAlign()
        {
            BasicParser = new XmlTreeParser.AttributeParseHandler(TextAlign.ParseBasic);
            FullParser = new XmlTreeParser.AttributeParseHandler(TextAlign.ParseFull);
            JustifyParser = new XmlTreeParser.AttributeParseHandler(TextAlign.ParseJustify);
            basicKeywords = new Hashtable(5);
            fullKeywords = new Hashtable(7);
            justifyKeywords = new Hashtable(3);
            TextSlice str = "left";
            // The inner indexer assignment yields the new Token, which is then added to
            // fullKeywords; Hashtable.Add throws on a repeated key, so each keyword may be listed
            // only once here.
            fullKeywords.Add(str, basicKeywords[str] = new Token(2, "left"));
            str = "right";
            fullKeywords.Add(str, basicKeywords[str] = new Token(3, "right"));
            str = "center";
            fullKeywords.Add(str, basicKeywords[str] = new Token(4, "center"));
            str = "justify";
            fullKeywords.Add(str, basicKeywords[str] = new Token(5, "justify"));
            str = "letter-justify";
            fullKeywords.Add(str, justifyKeywords[str] = new Token(6, "letter-justify"));
            str = "stretch-justify";
            fullKeywords.Add(str, justifyKeywords[str] = new Token(7, "stretch-justify"));
            str = "inherit";
            // Inherit is stored by indexer in all three tables as one shared Token with id 1.
            basicKeywords[str] = fullKeywords[str] = justifyKeywords[str] = new Token(1, "inherit");
        }

        private static void ParseBasic(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(basicKeywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }

        /// <summary>
        /// FullParser is the only one that accepts both the basic and the justify variants.
        /// </summary>
        private static void ParseFull(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(fullKeywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }

        private static void ParseJustify(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            if (!CssValueParser.TryApplyKeyword(justifyKeywords, source, context, node))
            {
                ElementInfo.ValidateAttribute(source, context, node);
            }
        }
    }
}
