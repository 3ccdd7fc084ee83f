/*
 * Maps the attribute names "call", "evt" and "verb" to the integer constants 0 to 2, and parses an
 * XML node against that map.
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

    public class ActionType: EnumAttributeBase
    {
        public const int Call = 0;
        public const int Event = 1;
        public const int Verb = 2;
        /// <summary>
        /// The flat array is read as value-then-name pairs, so each constant must stay directly
        /// before its name.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Call,"call",
            Event,"evt",
            Verb,"verb"
        });

        internal ActionType(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The inherited single-attribute compile runs only when the map pass reports false.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
