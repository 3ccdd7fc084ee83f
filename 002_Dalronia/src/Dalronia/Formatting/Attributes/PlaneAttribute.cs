/*
 * Parses a plane attribute naming one of three two-letter keywords into an int code. Parse passes
 * the values map to the inherited TryReadKeyword and calls ReportInvalidValue when it returns
 * false.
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
    public class PlaneAttribute : EnumAttributeBase
    {
        public const int XY = 0;
        public const int YZ = 1;
        public const int ZX = 2;

        /// <summary>
        /// These keys are upper case: "XY" gives 0, "YZ" gives 1 and "ZX" gives 2. The map is built
        /// per instance.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                XY, "XY",
                YZ, "YZ",
                ZX, "ZX");

        internal PlaneAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A value that does not match is passed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
