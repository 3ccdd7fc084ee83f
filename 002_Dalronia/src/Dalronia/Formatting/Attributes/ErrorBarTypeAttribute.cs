/*
 * Parses an error-bar type attribute into one of five int codes, 0 to 4, in alphabetical keyword
 * order. Parse gives the values map to the inherited TryReadKeyword and calls ReportInvalidValue
 * when it returns false.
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
    public class ErrorBarTypeAttribute : EnumAttributeBase
    {
        /// <summary>
        /// As examples of the pairing below, "stdErr" yields StdErr, 4, and "percentage" yields
        /// Percentage, 2. Each parser instance builds its own copy of the map.
        /// </summary>
        public const int Cust = 0;
        public const int FixedVal = 1;
        public const int Percentage = 2;
        public const int StdDev = 3;
        public const int StdErr = 4;

        /// <summary>
        /// Keys are the abbreviated forms, such as "cust" and "fixedVal". Full words fall through
        /// to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Cust, "cust",
                FixedVal, "fixedVal",
                Percentage, "percentage",
                StdDev, "stdDev",
                StdErr, "stdErr");

        /// <summary>
        /// Internal, so only this assembly creates the parser; both tags go unchanged to the base
        /// constructor.
        /// </summary>
        internal ErrorBarTypeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
