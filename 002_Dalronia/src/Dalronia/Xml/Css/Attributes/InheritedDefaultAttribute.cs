/*
 * Parses an inherited integer attribute that accepts an integer or the inherit keyword and
 * otherwise reports an invalid value. When the attribute is absent, its default is the integer 2.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class InheritedDefaultAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        // Default value.
        private readonly Dalronia.Xml.Attributes.IntegerAttribute defaultValue = new Dalronia.Xml.Attributes.IntegerAttribute(2);

        public InheritedDefaultAttribute(Tag primaryTag, Tag secondaryTag)
            : base(primaryTag, secondaryTag)
        { }

        // Get the Inherited boolean.
        public override bool Inherited
        {
            // This returns true for every instance.
            get { return true; }
        }

        // Get the default attribute value.
        protected override AttributeValue DefaultValue
        {
            get { return defaultValue; }
        }

        // Read the attribute.
        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // Try to read as an integer or as inherit first.
            if (!TryReadInteger(context, node) && !TryReadInherit(context, node))
            {
                // The error is reported only when the text is neither an integer nor inherit.
                ReportInvalidValue(context, node, lineInfo, errorHandler);
                return;
            }
        }
    }
}
