/*
 * Parses style-type attributes, mapping character, paragraph, numbering and table to the constants
 * 1 to 4, with "list" accepted as a second name for numbering.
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

    public class StyleType: EnumAttributeBase
    {
        /// <summary>
        /// Values start at 1 and do not follow declaration order: Paragraph is 2 and Numbering is
        /// 3, and no name maps to 0.
        /// </summary>
        public const int Character = 1;
        public const int Numbering = 3;
        public const int Paragraph = 2;
        public const int Table = 4;
        /// <summary>
        /// Numbering appears twice, so both "numbering" and "list" yield 3.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Character,"character",
            Numbering,"numbering",
            Numbering,"list",
            Paragraph,"paragraph",
            Table,"table"
        });

        internal StyleType(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The map pass runs first, and the inherited compile runs on false.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
