/*
 * Parses a float side as one of the keywords inherit, none or start, stored as codes 0 to 2. Any
 * other text is reported as an invalid value, and unlike FontStretch no node flags are set.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    /// <summary>
    /// The set of accepted keywords is fixed by the values map, so adding a side means adding both
    /// a constant and a map entry with the same code.
    /// </summary>
    public class FloatSide : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Each constant equals the code mapped to its keyword below.
        /// </summary>
        public const int Inherit = 0;
        public const int None = 1;
        public const int Start = 2;

        // A set of values that identifies an attribute value.
        private readonly Dalronia.Collections.StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
            0, "inherit",
            1, "none",
            2, "start");

        internal FloatSide(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        { }

        // Read the float side attribute.
        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // Try to read as a value.
            if (!TryReadKeyword(context, node, values))
            {
                // The node is left without a value when the text matches none of the keywords.
                ReportInvalidValue(context, node, lineInfo, errorHandler);
                return;
            }
        }
	}
}
