/*
 * Parses text-wrap attribute values, accepting only none (0) and square (1) through its name map
 * and handing any node the map pass rejects to the inherited compile.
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

    public class TextWrap: EnumAttributeBase
    {
        public const int None = 0;
        public const int Square = 1;
        /// <summary>
        /// There are two value-then-name pairs here; a new wrap mode needs both a constant and a
        /// pair.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            None,"none",
            Square,"square"
        });

        /// <summary>
        /// Because the constructor is internal, only this assembly can create the parser, from the
        /// element's start and end tags.
        /// </summary>
        internal TextWrap(Tag startTag, Tag endTag)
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
