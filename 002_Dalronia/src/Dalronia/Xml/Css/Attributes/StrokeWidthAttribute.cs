/*
 * Parses a stroke-width CSS value, accepting a number or the inherit keyword and reporting
 * anything else; when unset, the value defaults to the number 1, and the attribute is marked as
 * inherited.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class StrokeWidthAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public StrokeWidthAttribute(Tag sourceTag, Tag targetTag) : base(sourceTag, targetTag) { }

        protected override Dalronia.Xml.IAttribute DefaultValue
        {
            get { return new LengthValue(1d); }
        }

        public override bool Inherited
        {
            get { return true; }
        }

        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // A number is tried first, and inherit only if that fails; the invalid-value report is
            // made only when neither read succeeds.
            if (!TryReadNumber(context, node) && !TryReadInherit(context, node))
                ReportInvalidValue(context, node, lineInfo, errorHandler);
        }
    }
}
