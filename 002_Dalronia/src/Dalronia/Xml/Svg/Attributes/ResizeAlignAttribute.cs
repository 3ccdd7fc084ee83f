/*
 * Parses an attribute that accepts only "align" and "stretch". Any other text goes to the base
 * class's invalid-value report, and no default value is set here.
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
    internal class ResizeAlignAttribute : AttributeDefinition
    {
        internal ResizeAlignAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int AlignValue = 1;
        public const int StretchValue = 2;

        /// <summary>
        /// Ids 1 and 2 match AlignValue and StretchValue, so the map and the constants must be
        /// edited together.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "align",
            2, "stretch");

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            if (!TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
