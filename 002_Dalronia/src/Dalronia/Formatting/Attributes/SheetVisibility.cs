/*
 * Parses sheet visibility attributes, mapping hidden, veryHidden and visible to the constants 0 to
 * 2 through its own name table.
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

    public class SheetVisibility: EnumAttributeBase
    {
        public const int Hidden = 0;
        public const int VeryHidden = 1;
        public const int Visible = 2;
        /// <summary>
        /// Its contents match ObjectVisibility, but this table is built here for each instance and
        /// kept apart from that one.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Hidden,"hidden",
            VeryHidden,"veryHidden",
            Visible,"visible"
        });

        internal SheetVisibility(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A false result from the table pass hands the node to the base class's
            // single-attribute compile.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
