/*
 * Parses one of three justification compression keywords into an integer code and reports other
 * text as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class JustificationCompressionAttribute : EnumAttributeBase
    {
        public const int CompressPunctuation = 0;

        public const int CompressPunctuationAndJapaneseKana = 1;

        public const int DoNotCompress = 2;

        /// <summary>
        /// Pairs run code, then keyword, with codes 0, 1 and 2;
        /// "compressPunctuationAndJapaneseKana" maps to 1, as the constant of the same name does.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
        {
            0,
            "compressPunctuation",
            1,
            "compressPunctuationAndJapaneseKana",
            2,
            "doNotCompress"
        });

        /// <summary>
        /// Internal, so instances are created only within this assembly.
        /// </summary>
        internal JustificationCompressionAttribute(Tag namespaceTag, Tag localName)
            : base(namespaceTag, localName)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Anything but the three listed keywords, such as a misspelling, reaches
            // ReportInvalidValue instead of yielding a code.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
