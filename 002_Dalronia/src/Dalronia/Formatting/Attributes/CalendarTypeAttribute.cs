/*
 * Parses a calendar attribute into one of thirteen int codes, 0 to 12, numbered in alphabetical
 * keyword order. The values map pairs each constant with its keyword through
 * AttributeFactory.CreateAttributeMap. Parse gives the map to the inherited TryReadKeyword and
 * calls ReportInvalidValue when that returns false.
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
    public class CalendarTypeAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Public const codes are copied into code compiled against them, so renumbering needs
        /// those callers rebuilt.
        /// </summary>
        public const int Gregorian = 0;
        public const int GregorianArabic = 1;
        public const int GregorianMeFrench = 2;
        public const int GregorianUs = 3;
        public const int GregorianXlitEnglish = 4;
        public const int GregorianXlitFrench = 5;
        public const int Hebrew = 6;
        public const int Hijri = 7;
        public const int Japan = 8;
        public const int Korea = 9;
        public const int None = 10;
        public const int Taiwan = 11;
        public const int Thai = 12;

        /// <summary>
        /// Arguments alternate code and keyword: "gregorianUs" gives GregorianUs, 3, and "none"
        /// gives None, 10. Being an instance field, the map is built per parser.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Gregorian, "gregorian",
                GregorianArabic, "gregorianArabic",
                GregorianMeFrench, "gregorianMeFrench",
                GregorianUs, "gregorianUs",
                GregorianXlitEnglish, "gregorianXlitEnglish",
                GregorianXlitFrench, "gregorianXlitFrench",
                Hebrew, "hebrew",
                Hijri, "hijri",
                Japan, "japan",
                Korea, "korea",
                None, "none",
                Taiwan, "taiwan",
                Thai, "thai");

        internal CalendarTypeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// Only the failure path reads lineInfo and tree.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A keyword that does not match is handed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
