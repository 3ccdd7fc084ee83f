/*
 * Parses connector-type attribute values, turning the names align, arc, callout and connector into
 * the constants 0 to 3 through a name map.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
using AttributeMap=Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute>;

    public class ConnectorType: EnumAttributeBase
    {
        public const int Align = 0;
        public const int Arc = 1;
        public const int Callout = 2;
        public const int Connector = 3;
        /// <summary>
        /// Each instance builds this map from value-then-name pairs, so the constants and the names
        /// here must stay in step.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Align,"align",
            Arc,"arc",
            Callout,"callout",
            Connector,"connector"
        });

        /// <summary>
        /// Because the constructor is internal, only code in this assembly can create the parser,
        /// passing it the element's start and end tags.
        /// </summary>
        internal ConnectorType(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
