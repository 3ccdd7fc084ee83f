/*
 * Two layout attributes that accept only fixed keywords. Each class maps its keywords to integer
 * codes through AttributeFactory.CreateAttributeMap and sets a default from that map. Parse either
 * reads a matching keyword or reports the value as invalid.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using KeywordValue = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;

    public class OddOrEvenAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Odd = 1;
        public const int Even = 2;
        public const int Any = 3;

        /// <summary>
        /// The codes paired with the keywords here equal the public constants above, so "odd" maps
        /// to Odd (1) and "any" maps to Any (3).
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<KeywordValue> valueMap = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "odd",
            2, "even",
            3, "any"
        );

        internal OddOrEvenAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
            // When no value is parsed the default is the "any" entry, not Inherit.
            DefaultValue = valueMap["any"];
        }

        public override void Parse(XmlContext context, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo parseInfo)
        {
            // On a keyword match Parse returns at once; any other text falls through to
            // ReportInvalidValue.
            if (TryReadKeyword(context, node, valueMap)) return;
            ReportInvalidValue(context, node, lineInfo, parseInfo);
        }
    }

    public class LetterValueAttribute : AttributeBase

    {
        public const int Auto = 1;
        public const int Alphabetic = 2;
        public const int Traditional = 3;

        /// <summary>
        /// There is no code 0 here: the keywords map to Auto (1), Alphabetic (2) and Traditional
        /// (3).
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<KeywordValue> valueMap = AttributeFactory.CreateAttributeMap(
            1, "auto",
            2, "alphabetic",
            3, "traditional"
        );

        internal LetterValueAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
            // The default is the "auto" entry, code 1.
            DefaultValue = valueMap["auto"];
        }

        public override void Parse(XmlContext context, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo parseInfo)
        {
            if (TryReadKeyword(context, node, valueMap)) return;
            ReportInvalidValue(context, node, lineInfo, parseInfo);
        }
    }
}
