/*
 * Handles a style attribute whose value may be either inherit or a unitless number, trying each in
 * turn with base-class helpers. The first helper to succeed ends parsing, and anything neither
 * accepts is passed to ReportInvalidValue.
 */
namespace Dalronia.Xml.Layout.SvgAttributes {
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using Dalronia.Xml.Svg;
    using Dalronia.Xml.Svg.Elements;
    using System.Xml;

    using Tag = Dalronia.Xml.AttributeFactory;

    internal class ChoiceAttributeParser : StyleAttributeBase {

        /// <summary>
        /// Both tags go to the base class unchanged.
        /// </summary>
        internal ChoiceAttributeParser(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) {
        }

        /// <summary>
        /// Accepts inherit or a unitless number, tried in that order. Any other value is reported
        /// as unknown.
        /// </summary>
        public override void Parse(ParseContext             context, 
                                    ElementNode              node,
                                    IXmlLineInfo   lineInfo, 
                                    ParseSettings         settings) {
            if (TryReadInherit(context, node)) {
                return;
            }
            if (TryReadNumberOnly(context, node)) {
                return;
            }

            // Reached only when both reads above return false.
            ReportInvalidValue(context, node, lineInfo, settings);
        }
    }
}
