/*
 * Parses comparison-operator attributes, mapping the two-letter names eq, ge, gt, le and lt to the
 * constants 0 to 4; the parser base is CssAttributeParser under the alias EnumAttributeBase.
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

    public class ComparisonOperator2: EnumAttributeBase
    {
        public const int Equal = 0;
        public const int GreaterOrEqual = 1;
        public const int GreaterThan = 2;
        public const int LessOrEqual = 3;
        public const int LessThan = 4;
        /// <summary>
        /// Entries alternate value then name, so Equal pairs with "eq" and LessThan with "lt"; a
        /// new operator needs both a constant and a pair here.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            Equal,"eq",
            GreaterOrEqual,"ge",
            GreaterThan,"gt",
            LessOrEqual,"le",
            LessThan,"lt"
        });

        internal ComparisonOperator2(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Falls back to the inherited compile only if the map pass returns false.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
