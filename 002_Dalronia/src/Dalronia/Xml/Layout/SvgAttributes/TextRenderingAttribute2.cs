/*
 * The SVG text-rendering keyword attribute. Its map is built by
 * StyleKey.CreateAttributeMapFromPairs, and the keywords are in camel case, so text must match
 * exactly. Parse checks the text against that map and calls ReportInvalidValue on a mismatch. The
 * constructor sets neither InitialValue nor IsInherited.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Svg;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using KeywordValueAttribute = Dalronia.Xml.IAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    internal class TextRenderingAttribute2 : StyleAttributeBase
    {
        /// <summary>
        /// These constants mirror the numbers paired with the keywords below and must stay in step
        /// with them.
        /// </summary>
        public const int Inherit = 0x00;
        public const int Auto = 0x01;
        public const int OptimizeSpeed = 0x02;
        public const int OptimizeLegibility = 0x03;
        public const int GeometricPrecision = 0x04;

        readonly StringKeyDictionary<KeywordValueAttribute>
            values = StyleKey
            .CreateAttributeMapFromPairs
            (
                0x00, "inherit",
                0x01, "auto",
                0x02, "optimizeSpeed",
                0x03, "optimizeLegibility",
                0x04, "geometricPrecision"
            );

        internal TextRenderingAttribute2(Tag owner, Tag tag)
            : base(owner, tag)
        {
        }

        public override void Parse(ParseContext parseContext, ElementNode context, IXmlLineInfo lineInfo, ParseSettings settings)
        {
            if (!TryReadKeyword(parseContext, context, values))
            {
                ReportInvalidValue(parseContext, context, lineInfo, settings);
                return;
            }
        }
    }
}
