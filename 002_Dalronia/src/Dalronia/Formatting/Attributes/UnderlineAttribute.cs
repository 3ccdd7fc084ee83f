/*
 * Parses an underline attribute into one of five int codes, 0 to 4, in alphabetical keyword order.
 * Parse passes the values map to the inherited TryReadKeyword and calls ReportInvalidValue when it
 * returns false.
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
	using IAttribute = Dalronia.Xml.IAttribute;
    public class UnderlineAttribute : EnumAttributeBase
    {
        public const int Double = 0;
        public const int DoubleAccounting = 1;
        public const int None = 2;
        public const int Single = 3;
        public const int SingleAccounting = 4;

        /// <summary>
        /// Code then keyword: "none" gives None, 2, and "singleAccounting" gives SingleAccounting,
        /// 4. Each parser instance builds its own map.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Double, "double",
                DoubleAccounting, "doubleAccounting",
                None, "none",
                Single, "single",
                SingleAccounting, "singleAccounting");

        /// <summary>
        /// Internal; both tags go unchanged to the base constructor.
        /// </summary>
        internal UnderlineAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // If lookup fails, the value is handed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
