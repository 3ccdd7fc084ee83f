/*
 * Parses a relative-to attribute into one of eight int codes. Parse gives the values map to the
 * inherited TryReadKeyword, and ReportInvalidValue is called when that returns false.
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
    public class RelativeToAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Codes run 1 to 8 with no 0. Character, first alphabetically, holds 8, and the rest count
        /// up from Column, 1, so "page" gives 6 and "rightMargin" gives 7.
        /// </summary>
        public const int Character = 8;
        public const int Column = 1;
        public const int InsideMargin = 2;
        public const int LeftMargin = 3;
        public const int Margin = 4;
        public const int OutsideMargin = 5;
        public const int Page = 6;
        public const int RightMargin = 7;

        /// <summary>
        /// Each keyword must match exactly, for example "insideMargin". Other values fall to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Character, "character",
                Column, "column",
                InsideMargin, "insideMargin",
                LeftMargin, "leftMargin",
                Margin, "margin",
                OutsideMargin, "outsideMargin",
                Page, "page",
                RightMargin, "rightMargin");

        /// <summary>
        /// Internal, so only this assembly constructs it; both tags go unchanged to the base
        /// constructor.
        /// </summary>
        internal RelativeToAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree are read only on the failure path.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match goes to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
