/*
 * Parses an attribute that accepts five keywords, including "inherit" under id 0. Anything outside
 * the map is reported as an invalid value, and neither a default value nor an inheritance flag is
 * overridden here.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout;
using Dalronia.Xml.Svg.Attributes;

namespace Dalronia.Xml.Svg.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using NodeStyle = Dalronia.Xml.XmlTree;
	using Node = Dalronia.Xml.IXmlNode;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class TextRenderingAttribute2 : AttributeDefinition
    {
        internal TextRenderingAttribute2(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int InheritValue = 0;
        public const int Auto = 1;
        public const int OptimizeSpeedValue = 2;
        public const int OptimizeLegibilityValue = 3;
        public const int GeometricPrecisionValue = 4;

        /// <summary>
        /// Each id equals the constant for the same keyword, from InheritValue at 0 through
        /// GeometricPrecisionValue at 4; the map and the constants must be edited together.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "auto",
            2, "optimizeSpeed",
            3, "optimizeLegibility",
            4, "geometricPrecision");

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
