/*
 * Parses a value that must be one of the keywords inherit, normal and break-word; anything else,
 * including numbers and lengths, is reported as invalid. No default value or inheritance setting
 * is declared here, so both come from CssAttributeParser.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class WordBreakProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int BreakWord = 2;

        private readonly StringKeyDictionary<IAttribute> wordBreakAttributes = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Normal, "normal",
            BreakWord, "break-word"
        );

        internal WordBreakProperty(Tag setTag, Tag unsetTag) : base(setTag, unsetTag) { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadKeyword(l, theState, wordBreakAttributes))
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }
    }
}
