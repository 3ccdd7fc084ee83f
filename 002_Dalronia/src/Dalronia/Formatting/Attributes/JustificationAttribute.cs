/*
 * Parses a justification attribute into an int code. Parse gives the values map to the inherited
 * TryReadKeyword, and ReportInvalidValue is called when the lookup returns false.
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
    public class JustificationAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Codes run 1 to 10 and none is 0. Both, though first alphabetically, holds 10, while the
        /// rest count up from Center, 1, in keyword order.
        /// </summary>
        public const int Both = 10;
        public const int Center = 1;
        public const int Distribute = 2;
        public const int HighKashida = 3;
        public const int Left = 4;
        public const int LowKashida = 5;
        public const int MediumKashida = 6;
        public const int NumTab = 7;
        public const int Right = 8;
        public const int ThaiDistribute = 9;

        /// <summary>
        /// Pairs are code then keyword, so "both" gives 10 and "thaiDistribute" gives 9. Each
        /// parser instance builds its own map.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Both, "both",
                Center, "center",
                Distribute, "distribute",
                HighKashida, "highKashida",
                Left, "left",
                LowKashida, "lowKashida",
                MediumKashida, "mediumKashida",
                NumTab, "numTab",
                Right, "right",
                ThaiDistribute, "thaiDistribute");

        /// <summary>
        /// Internal; both tags go straight to the base constructor.
        /// </summary>
        internal JustificationAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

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
