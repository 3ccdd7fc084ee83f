/*
 * Parses an attribute value that must be a whole number, reporting anything else as invalid, and
 * supplies an integer of 10 as the default.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using System.Xml;

namespace Dalronia.Xml.Layout.MathAttributes {
	using StyleAttribute = Dalronia.Xml.IAttribute;
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    public class DefaultValueAttributeParser : CssValueParser {
        /// <summary>
        /// Created once per parser and returned by every DefaultValue read.
        /// </summary>
        private readonly StyleAttribute defaultValue = new IntegerValue(10);

        internal DefaultValueAttributeParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Only whole numbers are accepted; anything else is reported as an invalid value.
            if (TryReadInteger(context, node) == false)
                ReportInvalidValue(context, node, lineInfo, tree);
        }

        protected override StyleAttribute DefaultValue {
            get { return defaultValue; }
        }
    }
}
