/*
 * Parses a time-unit attribute into one of three int codes. Parse hands the values map to the
 * inherited TryReadKeyword and calls ReportInvalidValue when it returns false.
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
    public class TimeUnitAttribute : EnumAttributeBase
    {
        public const int Element = 0;
        public const int Lines = 1;
        public const int Width = 2;

        /// <summary>
        /// Keys are two-letter forms whose spelling differs from the constant names: "el" gives
        /// Element, 0, "lt" gives Lines, 1, and "wd" gives Width, 2.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Element, "el",
                Lines, "lt",
                Width, "wd");

        internal TimeUnitAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
