/*
 * Defines the stroke-dashoffset attribute on top of the shared CSS attribute parser. Its default
 * value is the number zero, it is marked as inherited, and parsing goes through three base-class
 * steps.
 */
using System.Xml;
using Dalronia.Xml.ValueParsers;
using Dalronia.Xml.Formatting;

namespace Dalronia.Xml.Attributes
{
	using ReadSettings = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class StrokeDashoffsetProperty : AttributeDefinition
    {
        public StrokeDashoffsetProperty(Tag tag, Tag inheritedTag)
            : base(tag, inheritedTag)
        {
        }

        protected override IAttribute DefaultValue
        {
            get
            {
                return new NumberAttribute(0d);
            }
        }

        public override bool Inherited
        {
            get { return true; }
        }

        public override void Parse(ParseContext context, ReadSettings settings, IXmlLineInfo lineInfo, XmlTree errors)
        {
            // The || short-circuits, so n3EE1 runs only when n2FBB returns false. If either
            // returns true, parsing ends here and n23AB is never reached.
            if ((n2FBB(context, settings)) || (n3EE1(context, settings)))
                return;

            n23AB(context, settings, lineInfo, errors);
        }
    }
}
