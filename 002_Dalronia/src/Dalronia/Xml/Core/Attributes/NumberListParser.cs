/*
 * Reads a comma-separated run of numbers from the parse context into a list attribute and stores
 * it on the element scope, keyed by this parser, or reports an invalid value.
 */
using System.Xml;
using Dalronia.Xml.ValueParsers;
namespace Dalronia.Xml.Core.Attributes {
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
    internal class NumberListParser : StyleAttributeBase {
        internal NumberListParser(Tag tag, Tag alternateTag) : base(tag, alternateTag) {

        }

        public override void Parse(ParseContext context, ElementScope scope, IXmlLineInfo lineInfo, ErrorSink errors) {
            int pos = 0;
            context.SkipWhitespace(ref pos);
            NumberListAttribute ret = new NumberListAttribute();
            // Each pass needs the separator step to succeed before reading a number; a failed read
            // ends the loop, and the count check below decides.
            while (context.SkipSeparator(',', ref pos)) {
                double val;
                if (!context.TryReadDouble(ref pos, out val)) {
                    break;
                }
                ret.Items.Add(new NumberAttribute(val));
            }
            // The list is kept only with four or more numbers and when the trailing whitespace
            // check returns false; otherwise control falls through to the report.
            if (ret.Items.Count>3 && !context.SkipWhitespace(ref pos)) {
                scope.Attributes[this] = ret;
                return;
            }

            ReportInvalidValue(context, scope, lineInfo, errors);
        }
    }
}
