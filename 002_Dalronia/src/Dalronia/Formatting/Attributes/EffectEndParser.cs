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
    /// freeze = "0 freeze"
    /// hold = "1 hold"
    /// remove = "2 remove"
    /// transition = "3 transition"
    /// </summary>
    public class EffectEndParser : EnumAttributeBase
    {
        /// <summary>
        /// freeze
        /// </summary>
        public const int Freeze = 0;

        /// <summary>
        /// hold
        /// </summary>
        public const int Hold = 1;

        /// <summary>
        /// remove
        /// </summary>
        public const int Remove = 2;

        /// <summary>
        /// transition
        /// </summary>
        public const int Transition = 3;

        /// <summary>
        /// Keywords map to 0 through 3 in the order of the constants above. Any new keyword needs a
        /// pair here and a matching constant, and existing numbers must not move.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "freeze", 1, "hold",
                2, "remove", 3, "transition"});


        /// <summary>
        /// Creates a new attribute of type EffectEndParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal EffectEndParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a EffectEndParser attribute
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
