/*
 * Parses a font weight as one of the keywords inherit, normal, bold, bolder or lighter, coded 0 to
 * 4, or as one of the nine hundreds from 100 to 900. Parse marks the node through ApplyFlags on
 * success and reports the value otherwise. Read serves CompoundReader callers through
 * ReadTableValue.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Attributes;
    using Dalronia.Xml.Styles;
    using System.Xml;

    public class FontWeightAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int Bold = 2;
        public const int Bolder = 3;
        public const int Lighter = 4;
        /// <summary>
        /// Numeric weights are text keys mapped to IntegerAttribute values, so only the exact
        /// strings 100 through 900 in steps of 100 are accepted; 150 has no entry.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 
            0, "inherit", 1, "normal", 2, "bold", 3, "bolder", 4, "lighter", new IntegerValue(100), "100", new IntegerValue(200), "200", new IntegerValue(300), "300", new IntegerValue(400), "400", 
            new IntegerValue(500), "500", new IntegerValue(600), "600", new IntegerValue(700), "700", new IntegerValue(800), "800", new IntegerValue(900), "900"
         });

        public FontWeightAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
        }

        public AttributeValue Read(ParseContext text, ref int position, ref int itemIndex, ElementNode node)
        {
            return Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadTableValue(text, ref position, ref itemIndex, node, this.keywords);
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (this.TryReadKeyword(text, node, this.keywords))
            {
                this.ApplyFlags(node);
            }
            else
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }

        /// <summary>
        /// Sets the same bit value 4 in Depth that the font family parser sets.
        /// </summary>
        public override void ApplyFlags(ElementNode node)
        {
            node.Depth |= 4;
        }
    }
}
