/*
 * Parses a legend-entry attribute into one of five int codes, 0 to 4, in alphabetical keyword
 * order. Parse gives the values map, built by AttributeFactory.CreateAttributeMap, to the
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
    public class LegendEntryAttribute : EnumAttributeBase
    {
        /// <summary>
        /// Const values are copied into code compiled against them. As an example of the pairing,
        /// "ptInCategory" maps to PtInCategory, 2.
        /// </summary>
        public const int Category = 0;
        public const int GridLegend = 1;
        public const int PtInCategory = 2;
        public const int PtInSeries = 3;
        public const int Series = 4;

        /// <summary>
        /// Keys use the abbreviated camel case forms shown, such as "ptInSeries". Other spellings
        /// fall through to ReportInvalidValue.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                Category, "category",
                GridLegend, "gridLegend",
                PtInCategory, "ptInCategory",
                PtInSeries, "ptInSeries",
                Series, "series");

        /// <summary>
        /// Internal, so only this assembly constructs it; both tags pass unchanged to the base.
        /// </summary>
        internal LegendEntryAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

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
