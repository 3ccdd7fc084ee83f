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
    /// queryTable = "0 queryTable"
    /// worksheet = "1 worksheet"
    /// xml = "2 xml"
    /// </summary>
    public class DataSourceParser : EnumAttributeBase
    {
        /// <summary>
        /// queryTable
        /// </summary>
        public const int QueryTable = 0;

        /// <summary>
        /// worksheet
        /// </summary>
        public const int Worksheet = 1;

        /// <summary>
        /// xml
        /// </summary>
        public const int Xml = 2;

        /// <summary>
        /// Inside this class the constant named Xml hides any namespace called Xml, so the factory
        /// needs the full Dalronia.Xml prefix. "queryTable" gives 0, "worksheet" 1 and "xml" 2.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "queryTable", 1,
                "worksheet", 2, "xml"});


        /// <summary>
        /// Creates a new attribute of type DataSourceParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal DataSourceParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a DataSourceParser attribute
        /// </summary>
        /// <param name="reader">Context for parsing</param>
        /// <param name="schema">The schema to validate against. Null for default.</param>
        /// <param name="xmlInfo">The xml-element's position in the xml-file being parsed</param>
        /// <param name="position">Position of the context object/tree</param>
        public override void Parse(ParseContext reader, IXmlNode schema, IXmlLineInfo xmlInfo, XmlTree position)
        {
            // When TryParseEnum fails, the value is reported as invalid.
            if (!TryReadKeyword(reader, schema,valueMap))
            {
                ReportInvalidValue(reader, schema, xmlInfo, position);
            }
        }
    }
}
