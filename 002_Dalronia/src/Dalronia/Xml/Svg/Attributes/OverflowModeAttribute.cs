/*
 * Parses an attribute that takes either a URI or data reference or one of two keywords, trying the
 * reference form first. A node without the attribute defaults to the map's "none" entry.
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
    internal class OverflowModeAttribute : AttributeDefinition
    {
        internal OverflowModeAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public const int InheritValue = 0;
        public const int None = 1;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none");

        /// <summary>
        /// Returns the entry stored in the keyword map itself, so an explicit "none" and the
        /// default are one and the same object.
        /// </summary>
        protected override IAttributeValue DefaultValue { get { return keywords["none"]; } }

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            // Keywords are checked only after reference parsing fails, and the error is reported
            // only if both fail.
            if (!TryReadUriOrData(s, tag) && !TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
