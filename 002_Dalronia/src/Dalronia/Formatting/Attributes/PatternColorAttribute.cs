/*
 * Parses a pattern-colour attribute into one of eleven int codes, 0 to 10, numbered in
 * alphabetical keyword order. Parse passes the values map to the inherited TryReadKeyword and
 * calls ReportInvalidValue when it returns false.
 */
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class PatternColorAttribute : EnumAttributeBase
    {
        public const int Auto = 0;
        public const int Black = 1;
        public const int BlackGray = 2;
        public const int BlackWhite = 3;
        public const int Clr = 4;
        public const int Gray = 5;
        public const int GrayWhite = 6;
        public const int Hidden = 7;
        public const int InvGray = 8;
        public const int LtGray = 9;
        public const int White = 10;

        /// <summary>
        /// Arguments alternate code and keyword, so "clr" gives Clr, 4, and "ltGray" gives LtGray,
        /// 9. The map is an instance field, built afresh for every parser.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Auto, "auto",
                Black, "black",
                BlackGray, "blackGray",
                BlackWhite, "blackWhite",
                Clr, "clr",
                Gray, "gray",
                GrayWhite, "grayWhite",
                Hidden, "hidden",
                InvGray, "invGray",
                LtGray, "ltGray",
                White, "white");

        /// <summary>
        /// Internal, so only this assembly creates it; both tags go straight to the base
        /// constructor.
        /// </summary>
        internal PatternColorAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// lineInfo and tree matter only on failure.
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
