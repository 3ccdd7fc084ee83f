/*
 * Parses row and column action attributes, mapping deleteCol, deleteRow, insertCol and insertRow
 * to the constants 0 to 3.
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

    public class RowColumnAction: EnumAttributeBase
    {
        public const int DeleteCol = 0;
        public const int DeleteRow = 1;
        public const int InsertCol = 2;
        public const int InsertRow = 3;
        /// <summary>
        /// These are value-then-name pairs, so "insertRow" yields InsertRow (3); a new action needs
        /// both a constant and a pair.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            DeleteCol,"deleteCol",
            DeleteRow,"deleteRow",
            InsertCol,"insertCol",
            InsertRow,"insertRow"
        });

        /// <summary>
        /// The internal constructor hands the element's start and end tags to the base parser.
        /// </summary>
        internal RowColumnAction(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The inherited compile runs only when the map pass returns false.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
