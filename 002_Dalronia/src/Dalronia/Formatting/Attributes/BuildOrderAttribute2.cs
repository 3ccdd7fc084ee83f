/*
 * Parses a build-order attribute into one of five int codes, 0 to 4, in alphabetical keyword
 * order. Parse passes the values map to the inherited TryReadKeyword and calls ReportInvalidValue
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
    public class BuildOrderAttribute2 : EnumAttributeBase
    {
        public const int AllAtOnce = 0;
        public const int Category = 1;
        public const int CategoryEl = 2;
        public const int Series = 3;
        public const int SeriesEl = 4;

        /// <summary>
        /// Pairs are code then keyword, so "categoryEl" yields CategoryEl, 2. The map is an
        /// instance field, built afresh for each parser.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                AllAtOnce, "allAtOnce",
                Category, "category",
                CategoryEl, "categoryEl",
                Series, "series",
                SeriesEl, "seriesEl");

        /// <summary>
        /// Internal; both tags pass straight to the base constructor.
        /// </summary>
        internal BuildOrderAttribute2(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
