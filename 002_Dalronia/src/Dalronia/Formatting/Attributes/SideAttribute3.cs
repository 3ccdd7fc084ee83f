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
    /// <summary>
    /// Side keywords map to codes 0 to 3 in alphabetical order.
    /// </summary>
    public class SideAttribute3 : EnumAttributeBase
    {
        public const int Both = 0;
        public const int Largest = 1;
        public const int Left = 2;
        public const int Right = 3;

        /// <summary>
        /// Each code is paired with its exact keyword. Values outside these four go to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Both, "both",
                Largest, "largest",
                Left, "left",
                Right, "right");

        internal SideAttribute3(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A keyword that does not match is passed on to ReportInvalidValue and not ignored.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
