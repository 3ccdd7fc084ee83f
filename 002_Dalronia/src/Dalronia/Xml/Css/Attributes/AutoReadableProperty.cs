/*
 * Parses a value that is inherit, auto or a number, trying the keywords first and reporting
 * anything else as invalid. Through Read it also implements CompoundReader, reading the same kinds
 * of value from a position inside a larger text and advancing startIndex and length by reference.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class AutoReadableProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        private readonly StringKeyDictionary<IAttribute> autoAttributes =
            AttributeFactory.CreateAttributeMap(Inherit, "inherit", Auto, "auto");

        internal AutoReadableProperty(Tag setTag, Tag unsetTag)
            : base(setTag, unsetTag)
        { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadKeyword(l, theState, autoAttributes) && !TryReadNumber(l, theState))
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }

        /// <summary>
        /// Returns the keyword entry if one matches; otherwise returns the result of ReadNumber at
        /// the same position.
        /// </summary>
        public IAttribute Read(ParseContext l, ref int startIndex, ref int length, ElementNode theState)
        {
            IAttribute keyword = ReadKeyedValue(l, ref startIndex, ref length, theState, autoAttributes);
            if (keyword != null)
                return keyword;
            return ReadNumber(l, ref startIndex, theState);
        }
    }
}
