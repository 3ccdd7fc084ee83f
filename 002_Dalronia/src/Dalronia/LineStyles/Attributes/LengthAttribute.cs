/*
 * Reads a length value as a number with an optional 'f' or '%' suffix, scales it to a plain
 * number, and stores it on the node unless text remains after it.
 */
namespace Dalronia.LineStyles.Attributes
{
    using Dalronia.Xml;
    using Dalronia.Xml.ValueParsers;

    internal class LengthAttribute : AttributeBase
    {
        public LengthAttribute()
        {
        }

        internal LengthAttribute(Tag firstTag, Tag secondTag) : base(firstTag, secondTag)
        {
        }

        public override void Parse(TextScanner scanner, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
        {
            double number;
            int position = 0;
            NumberAttribute attribute = null;
            // Reading starts at the beginning of the value and moves position past the digits.
            if (scanner.TryReadNumber(ref position, out number))
            {
                if (scanner[position] == 'f')
                {
                    position++;
                    // The 'f' suffix divides by 65536, so "65536f" becomes 1.0.
                    attribute = new NumberAttribute(number / 65536.0);
                }
                else if (scanner[position] == '%')
                {
                    position++;
                    // The percent suffix gives a fraction, so "50%" becomes 0.5.
                    attribute = new NumberAttribute(number / 100.0);
                }
                else
                {
                    attribute = new NumberAttribute(number);
                }
            }
            // Any text left after the number and its suffix makes the whole value invalid, and
            // nothing is stored.
            if (scanner.HasRemaining(ref position))
            {
                this.ReportInvalidValue(scanner, node, lineInfo, context);
            }
            else
            {
                node.Attributes[this] = attribute;
            }
        }
    }
}
