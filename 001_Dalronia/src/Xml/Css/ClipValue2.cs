/*
 * Turns a trimmed attribute value into one of two things and adds it to the node under the current
 * attribute tag: a keyword Token for none or inherit, or a ValueList from
 * CssValueParser.ParseQuotedStringList. A value that is neither goes to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML.Css
{
    using Dalronia.Core;
    using System;
    using System.Collections;

    internal class ClipValue2
    {
        public const int Inherit = 1;
        public const int None = 2;
        /// <summary>
        /// Keys are TextSlice values so they can be matched against the trimmed attribute slice,
        /// and the Token ids repeat the Inherit and None constants above.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        static ClipValue2()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(ClipValue2.Parse);
            keywords = new Hashtable(2);
            keywords[(TextSlice)"none"] = new Token(2, "none");
            keywords[(TextSlice)"inherit"] = new Token(1, "inherit");
        }

        private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
        {
            TextSlice str = source.AttributeValue.Trim();
            if (!CssValueParser.TryApplyKeywordName(keywords, str, source.CurrentAttributeTag, node))
            {
                int startIndex = 0;
                ValueList list = CssValueParser.ParseQuotedStringList(str, ref startIndex);
                if (list == null)
                {
                    ElementInfo.ValidateAttribute(source, context, node);
                }
                else
                {
                    node.Attributes.Add(source.CurrentAttributeTag, list);
                }
            }
        }
    }
}
