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
    /// emph = "0 emph"
    /// entr = "1 entr"
    /// exit = "2 exit"
    /// mediacall = "3 mediacall"
    /// path = "4 path"
    /// verb = "5 verb"
    /// </summary>
    public class BehaviorActionParser : EnumAttributeBase
    {
        /// <summary>
        /// emph
        /// </summary>
        public const int Emphasis = 0;

        /// <summary>
        /// entr
        /// </summary>
        public const int Entrance = 1;

        /// <summary>
        /// exit
        /// </summary>
        public const int Exit = 2;

        /// <summary>
        /// mediacall
        /// </summary>
        public const int MediaCall = 3;

        /// <summary>
        /// path
        /// </summary>
        public const int Path = 4;

        /// <summary>
        /// verb
        /// </summary>
        public const int Verb = 5;

        /// <summary>
        /// The keys are the short spellings: "emph" gives Emphasis (0) and "entr" gives Entrance
        /// (1). The longer constant names are not keys, so "emphasis" in a document is not in this
        /// map.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "emph", 1, "entr",
                2, "exit", 3, "mediacall", 4, "path", 5, "verb"});


        /// <summary>
        /// Creates a new attribute of type BehaviorActionParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal BehaviorActionParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a BehaviorActionParser attribute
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
