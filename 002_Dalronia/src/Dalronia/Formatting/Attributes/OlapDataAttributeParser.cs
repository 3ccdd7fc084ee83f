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
    /// olapFunctions = "0 olapFunctions"
    /// realTimeData = "1 realTimeData"
    /// </summary>
    public class OlapDataAttributeParser : EnumAttributeBase
    {
        /// <summary>
        /// olapFunctions
        /// </summary>
        public const int OlapFunctions = 0;

        /// <summary>
        /// realTimeData
        /// </summary>
        public const int RealTimeData = 1;

        /// <summary>
        /// Entries alternate number and keyword: olapFunctions gives 0 and realTimeData gives 1.
        /// The numbers must match the constants above, so adding a keyword means adding both a pair
        /// and a constant.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "olapFunctions",
                1, "realTimeData"});


        /// <summary>
        /// Creates a new attribute of type OlapDataAttributeParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal OlapDataAttributeParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a OlapDataAttributeParser attribute
        /// </summary>
        /// <param name="reader">Context for parsing</param>
        /// <param name="schema">The schema to validate against. Null for default.</param>
        /// <param name="xmlInfo">The xml-element's position in the xml-file being parsed</param>
        /// <param name="position">Position of the context object/tree</param>
        public override void Parse(ParseContext reader, IXmlNode schema, IXmlLineInfo xmlInfo, XmlTree position)
        {
            // When TryParseEnum fails, the value is reported as invalid and no default is chosen
            // here.
            if (!TryReadKeyword(reader, schema,valueMap))
            {
                ReportInvalidValue(reader, schema, xmlInfo, position);
            }
        }
    }
}
