/*
 * Parses a list of the keywords center, left and right through ReadKeyedList, starting at position
 * 0 of the attribute text. The result is stored in context.Attributes only if a list was read and
 * SkipWhitespace from the end position returns false. Otherwise ReportInvalidValue is called and
 * nothing is stored. DefaultValue gives the "center" entry.
 */
using System.Xml;

using Dalronia.Collections;

using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using KeywordValueAttribute = Dalronia.Xml.IAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using ParsedValueAttribute = Dalronia.Xml.Attributes.ListAttribute;
    public class HorizontalAlignmentAttribute : CssValueParser
    {
        public const int Center = 0x01;
        public const int Left = 0x02;
        public const int Right = 0x03;

        readonly StringKeyDictionary<KeywordValueAttribute> values = AttributeFactory.CreateAttributeMapFromPairs
            (0x01, "center", 0x02, "left", 0x03, "right");

        public HorizontalAlignmentAttribute(Tag owner, Tag tag)
            : base(owner, tag)
        {
        }

        public override void Parse(ParseContext parseContext, IXmlNode context, IXmlLineInfo lineInfo, XmlTree tree)
        {
            int pos = 0;
            ParsedValueAttribute value = ReadKeyedList(parseContext, ref pos, context, values);

            // Both conditions are needed. A null list or a true result from SkipWhitespace at the
            // final position rejects the whole value.
            if (value != null && !parseContext.SkipWhitespace(ref pos))
            {
                context.Attributes[this] = value;
            }
            else
            {
                ReportInvalidValue(parseContext, context, lineInfo, tree);
            }
        }

        protected override KeywordValueAttribute DefaultValue
        {
            get { return values["center"]; }
        }

    }
}
