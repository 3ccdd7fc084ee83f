/*
 * Parses how blank values are displayed, mapping blank, dash, displayed and NA to the constants 0
 * to 3.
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

    public class DisplayBlanksAs: EnumAttributeBase
    {
        public const int Blank = 0;
        public const int Dash = 1;
        public const int Displayed = 2;
        /// <summary>
        /// Its name is the upper-case "NA", unlike the lower-case names of the other three values.
        /// </summary>
        public const int NotApplicable = 3;
        /// <summary>
        /// These are value-then-name pairs, so reordering them would attach values to the wrong
        /// names.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Blank,"blank",
            Dash,"dash",
            Displayed,"displayed",
            NotApplicable,"NA"
        });

        internal DisplayBlanksAs(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The inherited attribute compile takes over only when the map returns false.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
