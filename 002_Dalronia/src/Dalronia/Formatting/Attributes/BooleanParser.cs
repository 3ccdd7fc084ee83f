using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// f = "0 f"
    /// false = "1 false"
    /// t = "2 t"
    /// true = "3 true"
    /// </summary>
    public class BooleanParser : EnumAttributeBase
    {
        /// <summary>
        /// f
        /// </summary>
        public const int ShortFalse = 0;

        /// <summary>
        /// false
        /// </summary>
        public const int LongFalse = 1;

        /// <summary>
        /// t
        /// </summary>
        public const int T = 2;

        /// <summary>
        /// true
        /// </summary>
        public const int LongTrue = 3;

        /// <summary>
        /// Each spelling keeps its own number, so "f" gives 0 and "false" gives 1. A truth test
        /// must accept both 2 and 3 as true and both 0 and 1 as false.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "f", 1, "false",
                2, "t", 3, "true"});


        /// <summary>
        /// Creates a new attribute of type BooleanParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal BooleanParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a BooleanParser attribute
        /// </summary>
        /// <param name="reader">Context for parsing</param>
        /// <param name="schema">The schema to validate against. Null for default.</param>
        /// <param name="xmlInfo">The xml-element's position in the xml-file being parsed</param>
        /// <param name="position">Position of the context object/tree</param>
        public override void Parse(ParseContext reader, IXmlNode schema, IXmlLineInfo xmlInfo, XmlTree position)
        {
            // When TryParseEnum fails, the value is reported as invalid and no default is chosen.
            if (!TryReadKeyword(reader, schema,valueMap))
            {
                ReportInvalidValue(reader, schema, xmlInfo, position);
            }
        }
    }
}
