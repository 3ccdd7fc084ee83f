/*
 * Parses a stacking-order attribute: auto and inherit become Token values, and any other trimmed
 * value is read as an integer and stored as an IntegerLength. Values that are neither go to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System;
    using System.Collections;

    internal class ZIndex
    {
        public const int Inherit = 1;
        public const int Auto = 2;
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ZIndex()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(ZIndex.Parse);
            keywords = new Hashtable(2);
            keywords[(TextSlice)"auto"] = new Token(2, "auto");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            TextSlice str = source.AttributeValue.Trim();
            if (!CssValueParser.TryApplyKeywordName(keywords, str, source.CurrentAttributeTag, node))
            {
                int startIndex = 0;
                int value;
                // TryReadInt starts at index 0 of the trimmed slice, so a value such as 3 is
                // stored as IntegerLength(3); the keyword check runs first, so auto never reaches
                // it.
                if (str.TryReadInt(ref startIndex, out value))
                {
                    node.Attributes.Add(source.CurrentAttributeTag, new IntegerLength(value));
                }
                else
                {
                    ElementInfo.ValidateAttribute(source, context, node);
                }
            }
        }
    }
}
