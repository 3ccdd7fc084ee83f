/*
 * Parses a two-keyword lock-mode attribute into an int code: "canSlip" gives 0 and "locked" gives
 * 1. Parse hands the values map to the inherited TryReadKeyword and calls ReportInvalidValue when
 * it returns false.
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
    public class LockModeAttribute : EnumAttributeBase
    {
        public const int CanSlip = 0;
        public const int Locked = 1;

        /// <summary>
        /// Arguments alternate code and keyword. As an instance field, the map is rebuilt for each
        /// parser.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                CanSlip, "canSlip",
                Locked, "locked");

        internal LockModeAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// Only failure reads lineInfo and tree.
        /// </summary>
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
