/*
 * Defines an attribute that takes either a number or one keyword. Parsing tries the number form
 * first, then the keyword map, and reports anything else as invalid. A node without the attribute
 * falls back to a zero number.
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
    internal class AutoLengthAttribute : AttributeDefinition
    {
        internal AutoLengthAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        private Dalronia.Xml.Attributes.NumberAttribute defaultLength = new Dalronia.Xml.Attributes.NumberAttribute(0.0d);

        public const int Auto = 1;

        /// <summary>
        /// The id 1 passed here is the same value as the Auto constant, so the two must be changed
        /// together.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> keywords = AttributeFactory.CreateAttributeMap(
            1, "auto");

        protected override IAttributeValue DefaultValue { get { return defaultLength; } }

        public override void Parse(ParseInput s, Node tag, IXmlLineInfo xt, NodeStyle errors)
        {
            // The number reader runs first, and the error is reported only when both readers
            // reject the text.
            if (!TryReadNumber(s, tag) && !TryReadKeyword(s, tag, keywords))
                ReportInvalidValue(s, tag, xt, errors);
        }
    }
}
